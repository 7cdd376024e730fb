/*
 * Fills the fleet info panel. Setup picks which fleet to show, cycling through fleets that share a
 * map position on repeated calls. Print then builds rich-text lines for name, nation, ship count,
 * wormhole, quest, docking and shop details, plus a separate demand/production block, and
 * PrintDistance appends the distance to the player. A screenshot preparation reruns the same
 * sequence, and each run ends by sending TextChanged to the text object.
 */
using System.Collections.Generic;
using UnityEngine;

public class FleetWindow : MonoBehaviour
{
	public bool showJumpButton = true;
	public TextMesh text;
	public TextMesh textDemand;
	public GameObject jumpButton;
	public GameObject loadSceneButton;

	public Color colorProduction = Color.white;

	public Color colorShipyard = Color.green;

	public Color colorName = Color.white;

	public Color colorDocking = Color.green;

	public Color colorQuest = new Color(0.8f, 2f / 3f, 2f / 15f);

	private Fleet fleet;

	private int demandMaxLines;

	private Fleet lastFleet;

	public void Setup(Fleet f)
	{
		fleet = FindFleetInOrder(f);
		Print();
		PrintDistance();
		text.gameObject.SendMessage("TextChanged");
	}

	private void OnPrepareScreenshot()
	{
		Print();
		PrintDistance();
		text.gameObject.SendMessage("TextChanged");
	}

	public void Print()
	{
		// The demand text's line count at its first use becomes the fixed maximum for the demand
		// block.
		if (demandMaxLines == 0)
		{
			demandMaxLines = CountLines(textDemand.text);
		}
		JumpManager.SetFleet(fleet);
		jumpButton.SetActive(value: false);
		// Jump is offered only when enabled and the fleet is more than 1 unit from the player;
		// quest rules below can hide it again.
		jumpButton.SetActive(showJumpButton && (fleet.GetPosition() - Player.spacePosition).magnitude > 1f);
		textDemand.transform.parent.gameObject.SetActive(value: false);
		SpaceMap.GetCurrentStarSystem().GetLocation(fleet.GetSpaceLocationID());
		text.text = "";
		// Temporary fleets show only a wormhole description or the empty-location text, with no
		// nation or demand details.
		if (FleetManager.IsTmpFleet(fleet))
		{
			if (!WormholeDescription(newLine: false))
			{
				text.text = Trl.Get("tEmptySpaceLocation");
			}
			return;
		}
		if (fleet.GetFleetType() == eFleetType.unknown)
		{
			text.text = Trl.Get("tUnknownSignal");
			return;
		}
		if (fleet.GetMyName() != "")
		{
			text.text = "<color=" + ColorTypeConverter.ToRGBHex(colorName) + "><b>" + Trl.Get(fleet.GetMyName()) + "</b></color>\n";
		}
		else
		{
			text.text = "";
		}
		text.text += Nations.GetName(fleet.GetNation());
		if (CanShowShipsNumber(fleet))
		{
			text.text = text.text + "\n" + Trl.Get("tShips") + ": " + fleet.GetSize();
		}
		// At a wormhole location, its description replaces the demand, quest and docking sections.
		if (WormholeDescription(newLine: true))
		{
			return;
		}
		string demandText = GetDemandProductionText(fleet);
		// Shortens overlong demand text by deleting one newline of a "\n\n" pair per pass until it
		// fits or no pair remains; e.g. a 9-line text with a limit of 8 loses its first blank
		// line.
		while (CountLines(demandText) > demandMaxLines)
		{
			int blankLinesIndex = demandText.IndexOf("\n\n");
			if (blankLinesIndex < 0)
			{
				break;
			}
			demandText = demandText.Substring(0, blankLinesIndex) + demandText.Substring(blankLinesIndex + 1);
		}
		textDemand.text = demandText;
		textDemand.transform.parent.gameObject.SetActive(textDemand.text != "");
		if (Quest.IsQuestActive())
		{
			if (!Quest.GetCurrentQuest().CanJumpToFleet(fleet))
			{
				jumpButton.SetActive(value: false);
			}
			if (Quest.GetCurrentQuest().IsFleetObjective(fleet))
			{
				text.text = text.text + "\n<color=" + ColorTypeConverter.ToRGBHex(colorQuest) + ">" + Quest.GetCurrentQuest().GetQuestLog() + "</color>";
			}
		}
		if (DockingPermission.CanDockAtFleet(fleet))
		{
			text.text = text.text + "\n<color=" + ColorTypeConverter.ToRGBHex(colorDocking) + ">" + Trl.Get("tCanDock") + "</color>";
			if (StationsForSell.Contains(fleet.GetID()) && !fleet.IsPlayerFleet())
			{
				text.text = text.text + "\n<color=#FFD33B>" + Trl.Get("tCanBuy") + "</color>";
			}
			ShipShop shipShop = ShopManager.GetShipShop(fleet.GetID());
			// A price note appears only for shops that have ships and a price percent other than
			// 100.
			if (shipShop != null && shipShop.GetShipsNum() > 0 && shipShop.GetShipPricePercent() != 100)
			{
				text.text = text.text + "\n" + Trl.GetFormat("tShipsShopPrices", $"{shipShop.GetShipPricePercent()}");
			}
		}
	}

	private void PrintDistance()
	{
		// Space distance is scaled by 0.05 and truncated; e.g. a gap of 390 shows as 19.
		int distance = (int)((fleet.GetPosition() - Player.spacePosition).magnitude * 0.05f);
		text.text = text.text + "\n\n" + Trl.Get("tDistance") + ": " + distance;
	}

	private int CountLines(string text)
	{
		int lineCount = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\n')
			{
				lineCount++;
			}
		}
		// Newlines plus one, so an empty string counts as one line.
		lineCount++;
		return lineCount;
	}

	private bool CanShowShipsNumber(Fleet fleet)
	{
		eFleetType fleetType = fleet.GetFleetType();
		if (fleetType == eFleetType.civilShip)
		{
			return true;
		}
		// Civil ships always qualify; other types qualify only when ordered before smallStation in
		// eFleetType.
		return fleetType < eFleetType.smallStation;
	}

	private bool WormholeDescription(bool newLine)
	{
		SpaceLocation spaceLocation = SpaceMap.GetCurrentStarSystem().GetLocation(fleet.GetSpaceLocationID());
		if (spaceLocation != null && spaceLocation.icon == eSpaceLocationIcon.wormhole)
		{
			Wormhole wormhole = SpaceMap.GetWormhole(SpaceMap.GetCurrentStarSystem().id, spaceLocation.GetSpacePosition());
			string systemID = "";
			systemID = ((wormhole.system_A_ID == SpaceMap.GetCurrentStarSystem().id) ? wormhole.system_B_ID : wormhole.system_A_ID);
			if (newLine)
			{
				text.text += "\n";
			}
			// The destination system's name appears only after this wormhole has been jumped
			// through.
			if (JumpedWormholes.Has(wormhole))
			{
				text.text = text.text + Trl.Get("tWormholeTo") + "\n" + SpaceMap.GetStarSystem(systemID).GetMyName();
			}
			else
			{
				text.text += Trl.Get("tUnknownWormhole");
			}
			JumpGate jumpGate = JumpGates.Get(fleet.GetID());
			// An unfinished jump gate adds a construction note, plus a dock line when docking
			// isn't blocked.
			if (jumpGate != null && jumpGate.GetPercent() < 100)
			{
				text.text = text.text + "\n\n" + Trl.Get("tJumpGateUnderConstruction");
				if (!DockingPermission.IsBlocked(fleet))
				{
					text.text = text.text + "<color=" + ColorTypeConverter.ToRGBHex(colorDocking) + ">";
					text.text = text.text + "\n" + Trl.Get("tCanDock") + "</color>";
				}
			}
			return true;
		}
		return false;
	}

	private string GetDemandProductionText(Fleet fleet)
	{
		// Enemy fleets show no demand or production.
		if (fleet.IsEnemy())
		{
			return "";
		}
		int[] production = new int[(int)eWare.num];
		int[] demand = new int[(int)eWare.num];
		FactoryManager.FillDemandArray(fleet.GetID(), ref production, ref demand);
		int totalDemand = 0;
		int totalProduction = 0;
		string text = "";
		for (int i = 0; i < (int)eWare.num; i++)
		{
			totalDemand += demand[i];
			totalProduction += production[i];
		}
		if (totalDemand > 0)
		{
			text = text + "<b>" + Trl.Get("tDemand") + ":</b>\n";
			for (int j = 0; j < (int)eWare.num; j++)
			{
				if (demand[j] > 0)
				{
					// A quantity of 1 prints only the ware name; larger quantities append " xN",
					// e.g. " x3".
					text = text + " " + Ware.GetWareName((eWare)j) + ((demand[j] > 1) ? (" x" + demand[j]) : "") + "\n";
				}
			}
			if (totalProduction > 0)
			{
				// A blank line separates demand from production; Print may remove it when space is
				// short.
				text += "\n";
			}
		}
		if (totalProduction > 0)
		{
			text = text + "<color=" + ColorTypeConverter.ToRGBHex(colorProduction) + "><b>" + Trl.Get("tProduction") + ":</b>";
			for (int k = 0; k < (int)eWare.num; k++)
			{
				if (production[k] > 0)
				{
					text = text + "\n " + Ware.GetWareName((eWare)k) + ((production[k] > 1) ? (" x" + production[k]) : "");
				}
			}
			text += "</color>\n";
		}
		if (fleet.HasShipyard())
		{
			text = text + "\n<color=" + ColorTypeConverter.ToRGBHex(colorShipyard) + ">" + Trl.Get("tHasShipyard") + "</color>";
		}
		return text;
	}

	private Fleet FindFleetInOrder(Fleet f)
	{
		if (lastFleet == null)
		{
			lastFleet = f;
			return f;
		}
		List<Fleet> allFleetsAtPosition = FleetManager.GetAllFleetsAtPosition(f.GetPosition());
		if (allFleetsAtPosition == null || allFleetsAtPosition.Count < 2)
		{
			lastFleet = f;
			return f;
		}
		// When the last shown fleet is among those at this position, the next one is returned,
		// wrapping from the last to index 0; e.g. with three fleets and the last shown at index 2,
		// index 0 is returned.
		int lastFleetIndex = -1;
		for (int i = 0; i < allFleetsAtPosition.Count; i++)
		{
			if (allFleetsAtPosition[i] == lastFleet)
			{
				lastFleetIndex = i;
				break;
			}
		}
		if (lastFleetIndex == -1)
		{
			lastFleet = f;
			return f;
		}
		if (lastFleetIndex >= allFleetsAtPosition.Count - 1)
		{
			lastFleet = allFleetsAtPosition[0];
			return allFleetsAtPosition[0];
		}
		lastFleet = allFleetsAtPosition[lastFleetIndex + 1];
		return allFleetsAtPosition[lastFleetIndex + 1];
	}
}
