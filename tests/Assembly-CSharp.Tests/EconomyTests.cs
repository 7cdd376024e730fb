using UnityEngine;
using Xunit;

namespace GameTests
{
	public class EconomyTests
	{
		static GameObject Obj(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.parent = parent;
			return go;
		}

		static TextMesh Text(string name, Transform parent = null)
		{
			return Obj(name, parent).AddComponent<TextMesh>();
		}

		/// <summary>
		/// The tag prefab's parent is where the list's tags end up; the buying test presses a tag
		/// found there.
		/// </summary>
		static WarehouseList List(string name, TransactionWindow tw)
		{
			WarehouseList l = Obj(name).AddComponent<WarehouseList>();
			l.shopNameText = Text("name");
			l.shopSpace = Text("space");
			l.nextButton = Obj("next");
			l.prevButton = Obj("prev");
			GameObject tag = Obj("WareTag", Obj("tags").transform);
			WareTag wt = tag.AddComponent<WareTag>();
			wt.numText = Text("num", tag.transform);
			wt.wareIcon = Obj("icon", tag.transform).AddComponent<MeshRenderer>();
			wt.transactionWindow = tw;
			l.tagPrefab = tag;
			return l;
		}

		// the base's cargo screen: station shop above, the docked ship's hold below, the transaction panel
		static WarehouseWindow CargoScreen()
		{
			// Kept inactive until both lists and the panel are linked both ways, so the windows
			// start fully wired.
			GameObject go = Obj("WarehouseWindow");
			go.SetActive(false);
			TransactionWindow tw = Obj("TransactionWindow", go.transform).AddComponent<TransactionWindow>();
			tw.wareName = Text("wareName");
			tw.wareState = Text("wareState");
			tw.buttonText = Text("text", Obj("button").transform);
			tw.priceText = Text("price");
			tw.upArrow = Obj("up");
			tw.downArrow = Obj("down");
			WarehouseWindow w = go.AddComponent<WarehouseWindow>();
			w.transactionWindow = tw;
			tw.warehouseWindow = w;
			w.shopUp = List("ShopUp", tw);
			w.shopDown = List("ShopDown", tw);
			w.nextPrevButtons = Obj("nextPrev");
			go.SetActive(true);
			return w;
		}

		// the ware a pressed tag opened in the transaction panel
		static eWare Opened(TransactionWindow tw)
		{
			// Finds the ware by its shown name. Returns eWare.num when nothing matches, whose name
			// is empty.
			for (eWare w = 0; w < eWare.num; w++)
				if (Ware.GetWareName(w) == tw.wareName.text)
					return w;
			return eWare.num;
		}

		// the cargo screen shows the station's stock beside the hold; buying moves one unit at (100 + spread) % of the price
		[Fact]
		public void BuyingAWareMovesOneUnitForTheSpreadPrice()
		{
			EconomyWorld.Build(1000);
			// With reputation 55 the spread is (105 − 55) / 5 = 10 %.
			Reputation.Set(eNation.neutral, 55);
			Player.PassTime(1);
			WarehouseWindow w = CargoScreen();
			Shop shop = ShopManager.GetShop(EconomyWorld.Home);
			w.shopUp.tagPrefab.transform.parent.GetComponentInChildren<WareTag>().SendMessage("Press");
			eWare ware = Opened(w.transactionWindow);
			int stock = shop.GetNum(ware);
			// Integer steps as the game does them: a base price of 19 gives 19 × 110 / 100 = 20.
			int price = Ware.GetPrice(ware, stock) * (100 + (105 - 55) / 5) / 100;
			Assert.Equal(price + Trl.credits_letter, w.transactionWindow.priceText.text);
			w.transactionWindow.SendMessage("DoTransaction");
			Assert.Equal(1000 - price, GoldManager.Get());
			Assert.Equal(stock - 1, shop.GetNum(ware));
			Assert.Equal(1, EconomyWorld.Cargo(ware));
		}
	
		// rules: a buy the player cannot pay is refused; a ware without demand sells for 1; every 5 trades +1 reputation
		[Fact]
		public void TradeRulesRefusalNoDemandAndReputation()
		{
			// No gold, so the oxygen buy must be refused.
			EconomyWorld.Build(0);
			Player.PassTime(1);
			EconomyWorld.LoadCargo(eWare.metal_ores, 6);
			WarehouseWindow w = CargoScreen();
			TransactionWindow tw = w.transactionWindow;
			Shop shop = ShopManager.GetShop(EconomyWorld.Home);
			shop.Set(eWare.oxygen, 10);
			w.SendMessage("UpdateShops");
			// Entry 0 is the side oxygen is bought from; entry 1, used below, takes the hold's
			// ores.
			tw.SetupWare(eWare.oxygen, Shops(w)[0]);
			tw.SendMessage("DoTransaction");
			Assert.Equal(0, GoldManager.Get());
			Assert.Equal(10, shop.GetNum(eWare.oxygen));
			Assert.True(GoldManager.PaymentFailed());

			// metal ores need a station that uses them: the home farm station does not
			int rep = Reputation.Get(eNation.neutral);
			// The ore has no demand here, so each of the 5 sales brings 1 credit: 5 gold, 6 − 5 =
			// 1 ore left, and one reputation step.
			for (int i = 0; i < 5; i++)
			{
				tw.SetupWare(eWare.metal_ores, Shops(w)[1]);
				tw.SendMessage("DoTransaction");
			}
			Assert.Equal(5, GoldManager.Get());
			Assert.Equal(1, EconomyWorld.Cargo(eWare.metal_ores));
			Assert.Equal(rep + 1, Reputation.Get(eNation.neutral));
		}

		/// <summary>
		/// Reads the private field "shops" by name, so renaming it breaks this only at run time.
		/// </summary>
		static System.Collections.Generic.List<ShopData> Shops(WarehouseWindow w)
		{
			return (System.Collections.Generic.List<ShopData>)typeof(WarehouseWindow).GetField("shops",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(w);
		}

		// the player's station runs its modules every 12 game hours: a farm turns 2 water into nutrients, a habitat eats oxygen and nutrients for 50 credits
		[Fact]
		public void OwnStationProducesEvery12Hours()
		{
			EconomyWorld.Build(0);
			EconomyWorld.Station("ST_OWN", "L5", eNation.player, "Own", eShip.station_A_capital, eShip.station_A_farm, eShip.station_A_habitat, eShip.station_A_landing_hangar);
			Shop shop = ShopManager.AddShop("ST_OWN");
			shop.Set(eWare.water, 4);
			shop.Set(eWare.oxygen, 1);
			// The fuel stays at 5: the hangar uses and makes nothing.
			shop.Set(eWare.nuclear_fuel, 5);
			// the first hour runs once: farm −2 water +1 nutrients, habitat −1 oxygen −1 nutrients +50 credits
			Player.PassTime(1);
			Assert.Equal(2, shop.GetNum(eWare.water));
			Assert.Equal(50, GoldManager.Get());
			// Hours 2 to 11 bring no run, so the water stays at 2.
			Player.PassTime(10);
			Assert.Equal(2, shop.GetNum(eWare.water));
			// hour 24: two runs; the farm once more, the habitat has no oxygen, the hangar makes nothing
			Player.PassTime(13);
			Assert.Equal(0, shop.GetNum(eWare.water));
			Assert.Equal(1, shop.GetNum(eWare.nutrients));
			Assert.Equal(50, GoldManager.Get());
			Assert.Equal(5, shop.GetNum(eWare.nuclear_fuel));

			int[] production = new int[15], demand = new int[15];
			FactoryManager.FillDemandArray("ST_OWN", ref production, ref demand);
			Assert.Equal(2, demand[(int)eWare.water]);
			Assert.Equal(0, production[(int)eWare.nutrients]);
		}

		// the farm takes its two inputs from one stock of water: one unit is not enough, the stock never goes negative
		[Fact]
		public void FarmWithOneWaterDoesNotRun()
		{
			EconomyWorld.Build(0);
			EconomyWorld.Station("ST_OWN", "L5", eNation.player, "Own", eShip.station_A_capital, eShip.station_A_farm, eShip.station_A_landing_hangar);
			Shop shop = ShopManager.AddShop("ST_OWN");
			shop.Set(eWare.water, 1);
			Player.PassTime(1);
			Assert.Equal(1, shop.GetNum(eWare.water));
			Assert.Equal(0, shop.GetNum(eWare.nutrients));
		}

		// prices: 1.3× the base price when the stock is empty, down to 0.7× when plenty, never under 4
		[Fact]
		public void WarePriceFollowsStock()
		{
			TestWorld.Fresh();
			Assert.Equal(19, Ware.GetPrice(eWare.oxygen, 0));
			Assert.Equal(15, Ware.GetPrice(eWare.oxygen, 10));
			Assert.Equal(10, Ware.GetPrice(eWare.oxygen, 1000));
			Assert.Equal(231, Ware.GetPrice(eWare.ship_parts, 25));
			Assert.Equal(string.Empty, Ware.GetWareName(eWare.num));
		}
	}
}
