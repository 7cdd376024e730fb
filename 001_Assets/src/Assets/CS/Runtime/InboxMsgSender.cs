/*
 * When the scene starts, adds inbox entries that depend on the game state: war information or a
 * war contract, jobs and trade information when docked at a station that is not the player's, a
 * shop discount, a rewarded-video offer, an offer wall and the current quest. Each entry is added
 * only when its own condition holds.
 */
using UnityEngine;

public class InboxMsgSender : MonoBehaviour
{
    void Start()
    {
        // War information appears while war is enabled but not running. A contract appears only
        // while a war is in progress.
        if(War.IsEnabled() && !(War.InProgress()))
            InboxHelper.AddWarInfo();
        else if (War.InProgress())
            InboxHelper.AddWarContract();

        if (DockedAtNonPlayerStation())
        {
            if (Quest.IsEnabled()) InboxHelper.AddJobs();
            InboxHelper.AddTradeInfo();
        }

        string q;
        int i;
        // The first discounted SKU and its integer value are given back through out parameters,
        // and are used only when the call returns true.
        if (IAPManager.Instance() != null && IAPManager.Instance().GetFirstAvailableDiscountedSku(out q, out i))
            InboxHelper.AddShopPromotion(q, i);

        if (RewardedVideo.IsReady())
            InboxHelper.AddAdvertising(Trl.GetFormat("tWatchAddFor", RewardedVideo.GetCredits().ToString()));

        if (AdsManager.IsIronSourceOfferWallAvailable())
            InboxHelper.AddOfferWall(Trl.Get("tOfferWallInboxTitle"));

        if (Quest.IsQuestActive())
            InboxHelper.AddQuest(Quest.GetCurrentQuest());
    }

    /// <summary>
    /// This is true only for a fleet that has a nation, is not the player's, and is of type
    /// station_A, station_B or station_G.
    /// </summary>
    private bool DockedAtNonPlayerStation()
    {
        Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
        if(fleet == null)
            return false;

        if(fleet.GetNation() == eNation._NONE || fleet.IsPlayerFleet())
            return false;

        eFleetType ftype = fleet.GetFleetType();

        return ftype==eFleetType.station_A || ftype==eFleetType.station_B || ftype==eFleetType.station_G;
    }
}
