/*
 * Builds inbox messages from game state and hands them to Inbox.Add. Each method composes a title
 * with FormatTitle (a tinted sender line, then the subject). Some methods also build a body from
 * translated labels wrapped in rich-text color tags. TradingHelper compares what the player's dock
 * buys with what other stations sell, then picks one matching ware at random for AddTradeInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class InboxHelper {

	public static void AddQuest(IQuest q)
	{
		// The sender is the corporate story character while a corporate quest is active, otherwise
		// the quest's nation.
		string from = "";
		if(CorporateStory.HasActiveQuest())
			from = CorporateStory.GetCharacterName();
		else
			from = Nations.GetName(q.GetNation());
		
		string title = FormatTitle(from, q.GetTitle());

		// add to job text
		string txt = Trl.Get("tFrom") + ": <color=white>";
		if(CorporateStory.HasActiveQuest())
			txt += CorporateStory.GetCharacterName();
		else
			txt += Nations.GetName(q.GetNation());
		
		txt += "</color>\n" + Trl.Get("tSubject") + ": <color=white>" + q.GetTitle();
		txt += "</color>\n" + Trl.Get("tJobState") + ": <color=#77FF7A>" + Trl.Get("tStateActive") + "</color>";
		txt += "\n" + Trl.Get("tReward") + ": <color=#FFD33B>" + q.GetReward() + Trl.credits_letter + "</color>\n\n";
		txt += q.GetDescription();

		InboxMessage m = new InboxMessage(InboxMessage.eType.currentJob, title, txt);
		Inbox.Add(m);
		// Posting the current job removes any pending corpo message.
		Inbox.RemoveMessagesOfType(InboxMessage.eType.corpo);
	}

	public static void AddWarInfo()
	{
		// Nothing is posted unless War.Generate reports success. The integer Random.Range excludes
		// its upper bound, so the title variant is 1, 2 or 3.
		if(War.Generate() == false)
			return;

		string title = FormatTitle(Nations.GetName(War.friend), Trl.Get("tWarStartTitle_" + Random.Range(1,4)));
		InboxMessage m = new InboxMessage(InboxMessage.eType.warContract, title);
		Inbox.Add(m);
	}

	public static void AddWarContract()
	{
		string title = FormatTitle(Nations.GetName(War.friend), Trl.Get("tWarContractTitle"));
		string txt = Trl.GetFormat("tWarContract", "<color=white>"+Nations.GetName(War.friend)+"</color>", "<color=#FFBBBB>"+Nations.GetName(War.enemy)+"</color>", "<color=white>"+War.DaysRemaining()+"</color>");
		InboxMessage m = new InboxMessage(InboxMessage.eType.text, title, txt);
		Inbox.Add(m);
	}

	public static void AddCorpoQuest(string from)
	{
		// One of five title keys, numbered 1 to 5, is chosen.
		string title = FormatTitle(from, Trl.Get("tCallMe_" + Random.Range(1,6)));
		InboxMessage m = new InboxMessage(InboxMessage.eType.corpo, title);
		Inbox.Add(m);
	}

	public static void AddWarQuest()
	{
		string title = FormatTitle(Nations.GetName(War.friend), Trl.Get("tNewWarMission"));
		InboxMessage m = new InboxMessage(InboxMessage.eType.warQuest, title);
		Inbox.Add(m);
	}

	public static void AddJobs()
	{
		string title = FormatTitle(Trl.Get("tJobMarket"), Trl.Get("tNewJobsAvailabe"));
		InboxMessage m = new InboxMessage(InboxMessage.eType.jobs, title);
		Inbox.Add(m);
	}

	public static void AddAdvertising(string txt)
	{
		string title = FormatTitle(Trl.Get("tFinancialServices_" + Random.Range(1,4)), txt);
		InboxMessage m = new InboxMessage(InboxMessage.eType.ads, title);
		Inbox.Add(m);
	}

	public static void AddOfferWall(string txt)
	{
		string title = FormatTitle(Trl.Get("tFinancialServices_" + Random.Range(1,4)), txt);
		InboxMessage m = new InboxMessage(InboxMessage.eType.offerWall, title);
		Inbox.Add(m);
	}

	public static void AddShopPromotion(string sku, int discount)
	{
		string skuStr = IAPSku.GetName(sku);
		string title = FormatTitle(Nations.GetName(eNation.transport), Trl.GetFormat("tOfferTitle", skuStr , discount.ToString()));
		// The title shows the readable SKU name, while param keeps the raw SKU.
		InboxMessage m = new InboxMessage(InboxMessage.eType.shopPromotion, title, "", sku);
		Inbox.Add(m);
	}

	public static void AddShipPromotion(string ship, int discount, string where)
	{
		string from = Trl.Get("tShipDealer_" + Random.Range(1,4));
		string title = FormatTitle(from, Trl.GetFormat("tShipPromotionTitle", ship , discount.ToString(), where));

		string txt = Trl.Get("tFrom") + ": <color=white>";
		if(CorporateStory.HasActiveQuest())
			txt += CorporateStory.GetCharacterName();
		else
			txt += from;
		
		txt += "</color>\n" + Trl.Get("tSubject") + ": <color=white>" + Trl.GetFormat("tShipPromotionTitle", ship , discount.ToString(), where);
		txt += "</color>\n\n";
		txt += Trl.GetFormat("tShipPromotionDetails", ship , discount.ToString(), where);
		
		InboxMessage m = new InboxMessage(InboxMessage.eType.shipForSale, title, txt);
		Inbox.Add(m);
	}

	public static void AddReputation()
	{
		string title = FormatTitle(Trl.Get("tCitizenOffice"), Trl.Get("tReputationChanged"));
		string txt = Trl.Get("tFrom") + ": <color=white>";
		txt += "Citizen monitoring office";
		
		txt += "</color>\n" + Trl.Get("tSubject") + ": <color=white>" + Trl.Get("tReputationChanged") + "</color>\n\n";
		// Nation values 1 to 12 are checked, and nations without reputation are skipped. A
		// positive value lists the score out of 100 and the trade spread; zero or below is shown
		// in red as an enemy.
		for(int i=1; i<13; i++)
		{
			if(Nations.HasReputation((eNation)i) == false)
				continue;

			int rep = Reputation.Get((eNation)i);
			if(rep > 0)
			{
				txt += Nations.GetName((eNation)i) + "   ";
				txt += rep + "/100   ";
				txt += TransactionWindow.GetSpread((eNation)i) + "%\n";
			}
			else
			{
				txt += "<color=red>" + Nations.GetName((eNation)i) + "  ";
				txt += Trl.Get("tEnemy") + "</color>\n";
			}
		}
		
		InboxMessage m = new InboxMessage(InboxMessage.eType.reputation, title, txt);
		Inbox.Add(m);
	}

	static string FormatTitle(string from, string subject)
	{
		// For example, sender A and subject B give "<color=#77B9D6>A</color>\nB".
		return "<color=#77B9D6>" + from + "</color>" + "\n" + subject;
	}

	static string FormatTitle_old(string from, string subject)
	{
		string title = "<color=#77B9D6>" + Trl.Get("tFrom") + ": </color>";
		title += from;
		title += "\n<color=#77B9D6>" + Trl.Get("tSubject") + ": </color>" + subject;
		return title;
	}

	public static void AddTradeInfo()
	{
		string cargo;
		string to;
		// Nothing is posted when no matching deal is found.
		if(TradingHelper.FindBestDeal(out cargo, out to) == false)
			return;

		string title = FormatTitle(Trl.Get("tTradingOffice"), Trl.Get("tBestDealTitle"));
		string txt = Trl.Get("tFrom") + ": <color=white>";
		txt += Trl.Get("tTradingOffice");
		
		txt += "</color>\n" + Trl.Get("tSubject") + ": <color=white>" + Trl.Get("tBestDealTitle");
		txt += "</color>\n\n" + Trl.GetFormat("tBestDealMSG", cargo, to);
		
		// This uses the reputation type, so it replaces a pending reputation message and is
		// replaced by the next one.
		InboxMessage m = new InboxMessage(InboxMessage.eType.reputation, title, txt);
		Inbox.Add(m);
	}
}






class TradingHelper
{
	public static bool FindBestDeal(out string cargo, out string to)
	{
		// Out parameters must be assigned on every return path, so defaults are set before any
		// early return.
		cargo = "<color=white>nutriends</color>";
		to = "<color=white>Mars II</color>";

		// Each array has 15 slots, one per ware index. The e_ arrays hold the player dock's demand
		// and the p_ arrays hold each station's.
		int[] p_buy  = new int[15];
		int[] p_sell = new int[15];
		int[] e_buy  = new int[15];
		int[] e_sell = new int[15];
		FactoryManager.FillDemandArray(Player.GetDockFleetID(), ref e_buy, ref e_sell);
		
		// If the player's dock buys nothing, there is no deal.
		if(IsEmpty(ref e_buy))
		{
			return false;
		}
		
		List<FleetWare> potList = new List<FleetWare>();

		foreach(Fleet f in QuestHelper.GetAllNonPlayerStationsForTrade())
		{
			if(f.IsPlayerFleet())
				continue;

			// Stations without a name are skipped, since the name appears in the message.
			if(f.GetMyName() == "")
				continue;

			FactoryManager.FillDemandArray(f.GetID(), ref p_buy, ref p_sell);
			if(IsEmpty(ref p_sell))
				continue;

			// find trade potential
			for(int w=0; w<15; w++)
			{
				// A pair qualifies when the station sells ware w and the dock buys it. A station
				// with more matching wares adds more entries, so it is more likely to be picked.
				if(p_sell[w] > 0 && e_buy[w] > 0)
					potList.Add(new FleetWare(f, w));
			}
		}

		if(potList.Count < 1)
			return false;

		int rnd = Random.Range(0, potList.Count);
		to = "<color=white>" + potList[rnd].fleet.GetMyName() + "</color>";
		cargo = "<color=white>" + Ware.GetWareName(potList[rnd].ware) + "</color>";
		return true;
	}

	/// <summary>
	/// Returns true only when every entry is zero, so negative values count as non-empty.
	/// </summary>
	static bool IsEmpty(ref int[] arr)
	{
		foreach(int i in arr)
		{
			if(i != 0)
				return false;
		}
		return true;
	}


	/// <summary>
	/// Pairs a station with a ware index converted to eWare.
	/// </summary>
	class FleetWare
	{
		public Fleet fleet;
		public eWare ware;

		public FleetWare(Fleet f, int w)
		{
			fleet = f;
			ware = (eWare)w;
		}
	}
}
