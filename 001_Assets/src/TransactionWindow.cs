/*
 * Trades a chosen ware one unit at a time between the two stores WarehouseWindow shows. Setup
 * stores the pair, and SetupWare picks the direction by which side the ware came from.
 * SetupButtons then decides between move, sell and buy, and sets the price and the advice text.
 * DoTransaction pays or credits, moves one unit and refreshes both lists. Awake loads the demand
 * array and the price spread from the docked fleet, and every fifth unit traded adds reputation
 * with that fleet's nation.
 */
using UnityEngine;

public class TransactionWindow : MonoBehaviour
{

	public WarehouseWindow warehouseWindow;

	public TextMesh wareName;
	public TextMesh wareState;

	public TextMesh buttonText;
	public TextMesh priceText;

	public GameObject upArrow;
	public GameObject downArrow;


    eWare wareID;

	ShopData shop1 = null;
	ShopData shop2 = null;
	ShopData shopFrom;
	ShopData shopTo;

	/// <summary>
	/// These defaults are used when Awake cannot find the docked fleet.
	/// </summary>
	int spread = 10;
	eNation nation = eNation.transport;
	int sPrice; 
	int bPrice;

	int[] demand;
	int[] production;

	/// <summary>
	/// Counts units traded since the last reputation award; it resets at 5.
	/// </summary>
	int totalTradedAmount;


    public void Awake() {

		if (demand == null)
		{
			demand = new int[(int)eWare.num];
		}
		if (production == null)
		{
			production = new int[(int)eWare.num];
		}

		// Fills per-ware production and demand for the docked fleet. SetupButtons reads demand for
		// wares that need it to sell.
		FactoryManager.FillDemandArray(Player.GetDockFleetID(), ref production, ref demand);

		totalTradedAmount = 0;

		Fleet f = FleetManager.GetFleetByID(Player.GetDockFleetID());
		if (f == null)
		{
			return;
		}

		nation = f.GetNation();
		spread = GetSpread(nation);

	}


    public void Setup(ShopData shop1, ShopData shop2) {
		this.shop1 = shop1;
		this.shop2 = shop2;
		Hide();
    }


	public void SetupWare(eWare wareID, ShopData shop)
	{
		// Both sides must exist; with only one store the action button stays hidden.
		if (shop1 == null || shop2 == null) {
			buttonText.transform.parent.gameObject.SetActive(false);
			return;
		}

		this.wareID = wareID;
		wareName.text = Ware.GetWareName(wareID);

		buttonText.transform.parent.gameObject.SetActive(true);

		// from is the side the ware was clicked on. up is true when moving from the lower list to
		// the upper.
		if (shop == shop1) {
			SetupButtons(shop1, shop2, false);
		}
		else {
			SetupButtons(shop2, shop1, true);
		}
	}


	void SetupButtons(ShopData from, ShopData to, bool up) {

		shopTo = to;
		shopFrom = from;
		sPrice = 0;
		bPrice = 0;
		upArrow.SetActive(false);
		downArrow.SetActive(false);

		int stockAmount = 10;
		bool bad = false;
		bool otherworldlyTooLow = false;
		// Ship or player base to ship or base is a free move, to the cargo shop is a sale, and
		// from the cargo shop is a purchase.
		if (from.IsShipOrPlayerBase())
		{
			if (to.IsShipOrPlayerBase()) {
				buttonText.text = Trl.Get("tMove_CTA");

				upArrow.SetActive(up);
				downArrow.SetActive(!up);
			}
			else
			{
				buttonText.text = Trl.Get("tSell_CTA");
				stockAmount = Mathf.Max(0, to.shop.GetNum(wareID));
				sPrice = Ware.GetPrice(wareID, stockAmount);

				// A ware that needs demand sells for 1 credit when the base has none, and the
				// advice warns against the sale.
				if (Ware.NeedDemandToSell(wareID) && demand[(int)wareID] < 1)
				{
					sPrice = 1;
					bad = true;
				}
				

			}
		}
		else
		{
			buttonText.text = Trl.Get("tBuy_CTA");
			stockAmount = Mathf.Max(0, from.shop.GetNum(wareID));
			sPrice = Ware.GetPrice(wareID, stockAmount);
	
			// Buying charges the stock price plus spread, with integer division. Spread 10 on 57
			// gives 110*57/100 = 62. sPrice is zeroed so DoTransaction only charges.
			bPrice = GetBuyPrice(sPrice);
			sPrice = 0;

			if (Ware.NeedDemandToSell(wareID) && demand[(int)wareID] < 1)
			{
				otherworldlyTooLow = true;
			}
		}

		// The advice checks conditions in this order: no demand on a sale, then high stock (over
		// 15, over 12) for buying, then no demand on a buy, then low stock (under 6, under 9) for
		// selling. Moves keep the default 10 and show nothing.
		if (bad)
		{
			wareState.text = "<color=#ffff99ff>" + Trl.Get("tNoDenamdDontSell") + "</color> ";
		}
		else
		if (stockAmount > 15) {
			
			wareState.text = "<color=#55ff99ff>" + Trl.Get("tTimeToBuyNow") + "</color> ";
		}
		else if (stockAmount > 12) {
			
			wareState.text = "<color=#55ff99bb>" + Trl.Get("tTimeToBuy") + "</color> ";
		}
		else
		if (otherworldlyTooLow)
		{
			wareState.text = "<color=#ffff99ff>" + Trl.Get("tNoDenamdDontSell") + "</color> ";
		}
		else if (stockAmount < 6) {
			
			wareState.text = "<color=#55ff99ff>" + Trl.Get("tTimeToSellNow") + "</color> ";
		
		}
		else if (stockAmount < 9) {
			
			wareState.text = "<color=#55ff99bb>" + Trl.Get("tTimeToSell") + "</color> ";
		
		}
		else {
			wareState.text = "";
		}

		buttonText.transform.parent.gameObject.SetActive(true);
		// Moves leave both prices at 0, so the price label hides.
		priceText.gameObject.SetActive(sPrice + bPrice > 0);
		if (sPrice > 0)
		{
			priceText.text = sPrice.ToString() + Trl.credits_letter;
		}
		else
		if (bPrice > 0)
		{
			priceText.text = bPrice.ToString() + Trl.credits_letter;
		}


		// CONTROLLER 
		ControllerSelectionWindow csw = gameObject.GetComponentInParent<ControllerSelectionWindow>();
		if (csw != null)
		{
			csw.SelectObject(buttonText.transform.parent.gameObject);
		}
	}

	int GetBuyPrice(int sPrice)
	{
		return (100 + spread) * sPrice / 100;
	}

	public static int GetSpread(eNation nation)
	{
		int rep = Reputation.Get(nation);
		// Spread falls as reputation rises and with the lowerSpread skill, and never goes below 0.
		// Reputation 55 with skill 2 gives (105-55)/5-2 = 8.
		return Mathf.Max(0, (105 - rep) / 5 - Skills.GetValue(eSkill.lowerSpread));
	}


    // BUTTONS 

    public void Hide() {
		wareName.text = "";
		wareState.text = "";
		buttonText.transform.parent.gameObject.SetActive(false);
    }


    void DoTransaction()
    {
		// A target with exactly zero free space blocks the trade.
		if (shopTo.GetFreeSpace() == 0)
		{
			Dialogue.Show("tD_NoSpaceToLoadCargo",null);
			Hide();
			return;
		}

		if (bPrice > 0)
		{
			GoldManager.TryToPay(bPrice);

			// If payment failed, it returns before moving the ware.
			if (GoldManager.PaymentFailed())
			{
				return;
			}
		}
		else if(sPrice > 0)
		{
			GoldManager.Add(sPrice);
		}

		// Moves one unit. ShopData.Add also rewrites a ship's cargo save string.
		shopFrom.Add(wareID, -1);
		shopTo.Add(wareID, 1);

		totalTradedAmount++;
		if (totalTradedAmount >= 5)
		{
			// totalTradedAmount is exactly 5 here, so reputation grows by 1 for every five units.
			Reputation.Add(nation, totalTradedAmount / 5);
			totalTradedAmount = 0;

			Skills.AddExperienceNotFromBattle();
		}

		// UpdateShops calls Setup, which hides this window, so the ware has to be set up again
		// below.
		warehouseWindow.UpdateShops();

		// When the source runs out the window stays hidden; otherwise the same ware is offered for
		// another unit.
		if (shopFrom.shop.GetNum(wareID) < 1)
		{
			return;
		}

		SetupWare(wareID, shopFrom);
	}
}
