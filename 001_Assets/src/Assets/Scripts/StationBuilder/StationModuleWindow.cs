/*
 * Describes one station module type and buys it from the docked fleet's shop. Setup fills the
 * name, production and usage text and the price, and Build charges ship parts from the dock shop,
 * adds one module to the docked fleet, saves, and reloads the base scene once the confirmation
 * dialogue closes. When parts are short it shows either a plain notice or an offer to open the
 * premium shop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StationModuleWindow : MonoBehaviour
{
	public TextMesh mName;
	public TextMesh descr;
	public TextMesh priceText;
	private eFactory factory;
	private eShip ship;
	private int price;

	void Setup(eShip ship)
	{
		this.ship = ship;
		factory = FactoryManager.GetFactoryFromShip( ship );
		// Reads StationOverviewWindow's static counts, so that window must have counted modules
		// before this runs.
		int count = StationOverviewWindow.GetModuleCount(factory);
		mName.text = FactoryManager.GetFactoryName( factory );
		descr.text = "";
		eWare ware = FactoryManager.GetFactoryMaterial( factory, 2 );
		// The output is material slot 3 times the built count, e.g. 2 per module with 3 built
		// shows "6x ware / 12h".
		int amount = (int)FactoryManager.GetFactoryMaterial( factory, 3 ) * count;
		bool leaveEmptyRows = false;
		string per = "12h";
		if (ware != eWare.num)
		{
			descr.text = "<color=#77FF7A>" + Trl.Get("tCurrentProduction") + ":</color>\n "
				+ amount.ToString() + "x " + Ware.GetWareName( ware ) 
				+ " / " + per + "\n";
			leaveEmptyRows = true;
		}

		// A habitat overwrites any ware line with a credit income line.
		if (factory == eFactory.habitat)
		{
			descr.text = "<color=#77FF7A>" + Trl.Get("tCurrentProduction") + ":</color>\n "
				+ "<color=#FFD33B>" + amount.ToString() + Trl.credits_letter + "</color> / " + per + "\n";
			leaveEmptyRows = true;
		}

		// Usage lines scale by the module count alone; the second input is only listed when the
		// first exists.
		amount = count;
		ware = FactoryManager.GetFactoryMaterial( factory, 0 );
		if (ware != eWare.num)
		{
			descr.text += "<color=#F14747>" + Trl.Get("tComponentUsage") + ":</color>\n "
				+ amount.ToString() + "x " + Ware.GetWareName( ware ) 
				+ " / " + 
				per + "\n";
			ware = FactoryManager.GetFactoryMaterial( factory, 1 );
			if (ware != eWare.num)
			{
				descr.text +=  " "
					+ amount.ToString() + "x " + Ware.GetWareName( ware ) 
					+ " / " + 
					per + "\n";
			}
			leaveEmptyRows = true;
		}

		if(leaveEmptyRows)
			descr.text +="\n";

		descr.text += FactoryManager.GetFactoryDescription( factory );

		// Without a price label the price is not read, so Build keeps whatever price was last set.
		if (priceText == null)
			return;
		price = FactoryManager.GetModulePrice(factory);
		priceText.text = price.ToString();
	}

	void Build()
	{
		Shop shop = ShopManager.GetShop( Player.GetDockFleetID() );

		if (shop == null )
			return;

		if (shop.GetNum( eWare.ship_parts ) < price )
		{
			if (GoldIncentive.IsPremiumShopAvailable())
			{
				StartCoroutine( ShowDialogShop() );
			}
			else
			{
				Dialogue.Show( "tNotEnoughParts", null );
			}
			return;
		}

		// Parts are taken before the ship is added and the game is saved, so the purchase is
		// stored as one change.
		shop.Add(eWare.ship_parts, -price);
		Fleet f = FleetManager.GetFleetByID( Player.GetDockFleetID() );
		f.AddShips( ship, 1, 0 );
		DevLog.Log("Game: Build module->Save");
		Player.Save();

		StartCoroutine( BuildFinished() );
	}


	IEnumerator BuildFinished()
	{
		Dialogue.Show("tD_ModuleConstructed", null);

		while (Dialogue.IsVisible())
		{
			yield return null;
		}

		SceneManager.LoadScene("base");
	}

	/// <summary>
	/// Waits for the yes/no dialogue to close, then opens the premium shop only on yes.
	/// </summary>
	IEnumerator ShowDialogShop()
	{
		Dialogue.ShowYesNo( Trl.Get( "tNotEnoughParts" ) + "\n\n" + Trl.Get( "tD_tWannaBuySomeParts" ), "", "", null);
		while (Dialogue.IsVisible())
		{
			yield return null;
		}
		
		if (Dialogue.result)
		{
			GoldIncentive.OpenPremiumShop(true);
		}
	}
}
