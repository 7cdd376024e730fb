/*
 * Defines the in-app purchase catalogue and the rules that turn each purchase into game state. A
 * table of IAPSkuItem entries is built lazily and shared. Lookups, shop categories and type tests
 * all read that one table. Each entry carries a purchase callback. OnPurchasedItem runs it as the
 * grant action, and the same callback, compared by delegate equality, also tells cash, ship parts,
 * ships and the full pack apart. Display text comes from a translation key named after the SKU
 * when one exists; otherwise it is built from the entry's amount or ship name. Ownership of
 * non-consumables is read back from Player rather than stored here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class IAPSku
{
    //--------------------------------------------------------------------------
    // public data

    // non consumable
    private static string prefix = "sku_spacecommander_";
    /// <summary>
    /// Every SKU id is the shared prefix plus a suffix. remove_ads has no entry in the item table,
    /// so FindItem returns null for it without logging, and IsNonConsumablePurchased answers it
    /// straight from Player.
    /// </summary>
    public static string sku_spacecommander_remove_ads  = prefix + "remove_ads";
	public static string sku_spacecommander_auto_docking = prefix + "auto_docking";
    public static string sku_spacecommander_customization = prefix + "customization";

	// consumable
	public static string sku_spacecommander_cash_1 = prefix + "cash_1";
    public static string sku_spacecommander_cash_2 = prefix + "cash_2";
    public static string sku_spacecommander_cash_3 = prefix + "cash_3";
    public static string sku_spacecommander_cash_4 = prefix + "cash_4";
    public static string sku_spacecommander_cash_5 = prefix + "cash_5";

    public static string sku_spacecommander_ship_part_1 = prefix + "ship_part_1";
    public static string sku_spacecommander_ship_part_2 = prefix + "ship_part_2";

	/// <summary>
	/// Ship SKUs are tied to ship prefabs through the IAPPlaneInfo object on their table entries,
	/// not through the number in the id.
	/// </summary>
	public static string sku_spacecommander_ship_01 = prefix + "ship_01";
    public static string sku_spacecommander_ship_02 = prefix + "ship_02";
    public static string sku_spacecommander_ship_03 = prefix + "ship_03";
    public static string sku_spacecommander_ship_04 = prefix + "ship_04";
    public static string sku_spacecommander_ship_05 = prefix + "ship_05";
    public static string sku_spacecommander_ship_06 = prefix + "ship_06";
    public static string sku_spacecommander_ship_07 = prefix + "ship_07";
	
    /// <summary>
    /// The full pack grants every ship SKU, auto docking, customization and its own gold amount at
    /// once; see PurchaseFullPack.
    /// </summary>
    public static string sku_spacecommander_full_pack = prefix + "full_pack";

	//--------------------------------------------------------------------------
    public static string GetPrefix()
    {
        return prefix;
    }
    public static int inappForGoldRatio = 2000;
    //--------------------------------------------------------------------------
    protected static IAPSkuItem[] allItemsCached = null;
    //--------------------------------------------------------------------------
    protected static void FillAllItems(List<IAPSkuItem> items)
    {
        // The list is cleared first, so the table is rebuilt from scratch even if the caller
        // passes a list that already holds entries.
        items.Clear();
        // Entry order here is the starting order of the cash and ships categories in the shop
        // window. customValInt is the gold amount for cash packs (cash_3 adds 6000), the part
        // count for ship-part packs and the bonus gold of the full pack. Ship entries carry an
        // IAPPlaneInfo with the prefab id instead. Prices are display strings; IAPSkuItem keeps
        // only the part before any slash.
        items.AddRange( new IAPSkuItem[] {	
			new IAPSkuItem(                sku_spacecommander_cash_1, true,  "0.99$", "PREMIUM_SHOP/Premium_Shop_Cash_1", IAPShopWindow.eCategory.cashAndWares, PurchaseCash, 1000),
            new IAPSkuItem(                sku_spacecommander_cash_2, true,  "1.99$", "PREMIUM_SHOP/Premium_Shop_Cash_2", IAPShopWindow.eCategory.cashAndWares, PurchaseCash, 3000),
            new IAPSkuItem(                sku_spacecommander_cash_3, true,  "2.99$", "PREMIUM_SHOP/Premium_Shop_Cash_3", IAPShopWindow.eCategory.cashAndWares, PurchaseCash, 6000),
            new IAPSkuItem(                sku_spacecommander_cash_4, true,  "4.99$", "PREMIUM_SHOP/Premium_Shop_Cash_4", IAPShopWindow.eCategory.cashAndWares, PurchaseCash, 20000),
            new IAPSkuItem(                sku_spacecommander_cash_5, true,  "7.99$", "PREMIUM_SHOP/Premium_Shop_Cash_5", IAPShopWindow.eCategory.cashAndWares, PurchaseCash, 50000),
            
            new IAPSkuItem(sku_spacecommander_ship_part_1, true,  "0.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Part_1", IAPShopWindow.eCategory.cashAndWares, PurchaseShipParts, 10),
            new IAPSkuItem(sku_spacecommander_ship_part_2, true,  "1.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Part_2", IAPShopWindow.eCategory.cashAndWares, PurchaseShipParts, 30),
			
			new IAPSkuItem(                sku_spacecommander_auto_docking, false,  "0.99$", "PREMIUM_SHOP/Premium_Shop_AutoDocking", IAPShopWindow.eCategory.bestsellers, PurchaseAutoDocking),
			new IAPSkuItem(                sku_spacecommander_customization, false,  "0.99$", "PREMIUM_SHOP/Premium_Shop_Customization", IAPShopWindow.eCategory.bestsellers, PurchaseCustomization),

		new IAPSkuItem(                sku_spacecommander_full_pack, false,  "9.99$", "PREMIUM_SHOP/Premium_Shop_Full_pack", IAPShopWindow.eCategory.planes, PurchaseFullPack, 50000),

			//                                                                                                                                         Bomber_C prefab
		new IAPSkuItem(                sku_spacecommander_ship_01, false,  "1.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Bomber_C", IAPShopWindow.eCategory.planes, PurchasePlane, new IAPPlaneInfo("Bomber_C")),
                                                                                                                                        //Fighter_E prefab
        new IAPSkuItem(                sku_spacecommander_ship_02, false,  "1.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Fighter_E", IAPShopWindow.eCategory.planes, PurchasePlane, new IAPPlaneInfo("Fighter_E")),
                                                                                                                                    //Interceptor_C prefab
        new IAPSkuItem(                sku_spacecommander_ship_03, false,  "1.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Interceptor_C", IAPShopWindow.eCategory.planes, PurchasePlane, new IAPPlaneInfo("Interceptor_C")),
                                                                                                                                        //Space_Fighter_B prefab
        new IAPSkuItem(                sku_spacecommander_ship_04, false,  "2.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Space_Fighter_B", IAPShopWindow.eCategory.planes, PurchasePlane, new IAPPlaneInfo("Space_Fighter_B")),
                                                                                                                                    //Transporter_C prefab
        new IAPSkuItem(                sku_spacecommander_ship_05, false,  "2.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Transporter_C", IAPShopWindow.eCategory.planes, PurchasePlane, new IAPPlaneInfo("Transporter_C")),
                                                                                                                                        //Space_Transporter_A prefab
        new IAPSkuItem(                sku_spacecommander_ship_06, false,  "1.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Space_Transporter_A", IAPShopWindow.eCategory.planes, PurchasePlane, new IAPPlaneInfo("Space_Transporter_A")),
                                                                                                                                        //Gunboat_C prefab
        new IAPSkuItem(                sku_spacecommander_ship_07, false,  "2.99$", "PREMIUM_SHOP/Premium_Shop_Ship_Gunboat_C", IAPShopWindow.eCategory.planes, PurchasePlane, new IAPPlaneInfo("Gunboat_C")),
        });
    }
    //--------------------------------------------------------------------------
    public static bool IsNonConsumablePurchased(string sku)
    {
        IAPSkuItem item = IAPSku.FindItem(sku);
        // remove_ads is exempt from this early return because it has no table entry; any other
        // unknown SKU is reported as not purchased.
        if (item == null && sku != sku_spacecommander_remove_ads) return false;
        if(sku == sku_spacecommander_remove_ads)
        {
            return Player.HasRemovedAds();
        }
        else if (sku == sku_spacecommander_auto_docking)
        {
            return Player.HasAutoDockingSku();
        }
        else if (sku == sku_spacecommander_customization)
        {
            return Player.HasCustomization();
        }
        else if (item.customValObj != null && item.customValObj is IAPPlaneInfo)
        {
            // A ship counts as owned once its own SKU has been recorded, which PurchasePlane does
            // and PurchaseFullPack does for every ship.
            if (Player.HavePurchasedPlaneSku(item.sku))
            {
                return true;
            }
            return false; // no owned
        }
        else if(item.purchaseItemCallback == PurchaseFullPack)
        { 
            // The full pack reads as owned either when its own SKU was recorded by
            // PurchaseFullPack or when every ship SKU in the table is owned separately, so buying
            // all seven ships one by one also makes the pack read as purchased.
            if(Player.HavePurchasedPlaneSku(sku))
            {
                return true;
            }
            IAPSkuItem[] allItems = IAPSku.GetAllItems();
            for(int i = 0; i < allItems.Length; ++i)
            { 
                if(allItems[i].customValObj != null && allItems[i].customValObj is IAPPlaneInfo)
                {
                    if(!Player.HavePurchasedPlaneSku(allItems[i].sku))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        // Consumables such as cash and ship parts also end up here, so they are logged and treated
        // as not purchased.
        Debug.LogError("IAPSku.IsNonConsumablePurchased - unknown/or consumable sku " + sku);
        return false;
    }
    //--------------------------------------------------------------------------
    public static bool IsNonConsumablePackUnprofitable(string sku)
    {
        return false;
    }
    //--------------------------------------------------------------------------
    public static string GetName(string sku)
    {
        return GetName(sku, true);
    }
    public static string GetName(string sku, bool inclCount)
    {
        // A translation keyed on the SKU, e.g. tIAPName_sku_spacecommander_cash_1, overrides every
        // generated name; only without one is the name built from the table entry.
        string trlKey = "tIAPName_" + sku;
        if (Trl.Has(trlKey))
        {
            return Trl.Get(trlKey);
        }

        IAPSkuItem item = IAPSku.FindItem(sku);
        if (item == null)
        {
            Debug.LogError(sku + " not found");
            return "";
        }

        if (item.purchaseItemCallback == PurchaseCash)
        {
            string str;
            // Amounts of 10000 or more are shown in thousands followed by a spaced " 000": 50000
            // becomes "50 000", while 6000 stays "6000". Integer division drops any remainder
            // below a thousand.
            if (item.customValInt >= 10000)
            {
                str = (item.customValInt / 1000).ToString() + " 000";
            }
            else
            {
                str = item.customValInt.ToString();
            }
            return Trl.GetFormat("tIAPName_CashFormat", str);
        }
        if (item.purchaseItemCallback == PurchaseShipParts)
        {
            return Trl.GetFormat("tIAPName_ShipPartFormat", item.customValInt.ToString());
        }
        if (item.purchaseItemCallback == PurchasePlane)
        {
            if (item.customValObj != null && item.customValObj is IAPPlaneInfo)
            {
                // Ship names may contain line breaks, which are replaced with spaces before
                // formatting.
                return Trl.GetFormat("tIAPName_ShipFormat", PlayerShip.GetName(((IAPPlaneInfo)item.customValObj).prefabID).Replace("\n", " "));
            }
        }

        // Reached for the other non-consumables (auto docking, customization, full pack) when they
        // have no name translation; the raw SKU is then used as the name.
        Debug.LogError("Unknown name for " + sku);
        return sku;
    }
    //--------------------------------------------------------------------------
    public static string GetDescription(string sku)
    {
        // Same lookup order as GetName: a tIAPDesc_ key for the SKU wins, then text built from the
        // entry, with cash amounts formatted the same way.
        string trlKey = "tIAPDesc_" + sku;
        if (Trl.Has(trlKey))
        {
            return Trl.Get(trlKey);
        }

        IAPSkuItem item = FindItem(sku);
        if (item == null)
        {
            Debug.LogError(sku + " not found");
            return "";
        }
        if (item.purchaseItemCallback == PurchaseCash)
        {
            string str;
            if (item.customValInt >= 10000)
            {
                str = (item.customValInt / 1000).ToString() + " 000";
            }
            else
            {
                str = item.customValInt.ToString();
            }
            return  Trl.GetFormat("tIAPDesc_CashFormat", str);
        }
        if (item.purchaseItemCallback == PurchaseShipParts)
        {
            // While dumpingSkus is set, the player-dependent variants are skipped and the general
            // text is produced. Otherwise ship parts show an unavailable text when the current
            // player station has no buildable modules, the same check PurchaseShipParts makes.
            if(!dumpingSkus && !DeleteOnNonPlayerStation.IsCurrentPlayerStationWithBuildableModules())
            {
                return Trl.GetFormat("tIAPDescr_ShipPartUnavailableFormat", item.customValInt.ToString());
            }
            return Trl.GetFormat("tIAPDescr_ShipPartFormat", item.customValInt.ToString());
        }
        if (item.purchaseItemCallback == PurchasePlane)
        {
            if (item.customValObj != null && item.customValObj is IAPPlaneInfo)
            {
                string shipUnlock = "tIAPDesc_ShipFormatPurchase";
                // Owned ships get the already-purchased text instead of the purchase prompt.
                if (!dumpingSkus && Player.HavePurchasedPlaneSku(item.sku))
                {
                    shipUnlock = "tIAPDesc_ShipFormatDonePurchase";
                }
                return Trl.GetFormat(shipUnlock, PlayerShip.GetName(((IAPPlaneInfo)item.customValObj).prefabID).Replace("\n", " "));
            }
        }
		
		Debug.LogError("Unknown descr for " + sku);
        return sku;
    }
    //--------------------------------------------------------------------------
    public static string GetInfo(string sku)
    {
        int discount;
        string promotedSku, promoSkuInApp;
        int promotedCount;
        DateTime promoStartDate;

        // Promotion text applies only to the one promoted SKU. Every other SKU falls through to
        // the per-SKU discount check, and otherwise gets an empty string.
        if (IAPManager.Instance().GetActiveIAPPromotion(out discount, out promotedSku, out promoSkuInApp, out promotedCount, out promoStartDate))
        {
            if (promotedSku == sku)
            {
                // Time left is counted to promoStartDate and clamped at zero. Only hours, minutes
                // and seconds are shown, so days drop out: 1 day 2 h 3 min 4 s displays as
                // "02:03:04".
                TimeSpan timeLeft = promoStartDate - System.DateTime.Now;
                if (timeLeft.TotalSeconds < 0.0)
                {
                    timeLeft = new System.TimeSpan(0);
                }
                string timeStr = (timeLeft.Hours % 24).ToString("00") + ":" + timeLeft.Minutes.ToString("00") + ":" + timeLeft.Seconds.ToString("00");

                // promoSkuInApp selects the wording. "*" means any in-app purchase. A SKU names a
                // specific purchase, whose name is looked up too. An empty string means the reward
                // is an amount.
                if (promoSkuInApp == "*")
                {
                    return Trl.GetFormat("tIAPPromoAnyInAppForItem", GetName(sku), "", timeStr);
                }
                else if (promoSkuInApp.Length > 0)
                {
                    return Trl.GetFormat("tIAPPromoInAppForItem", GetName(sku), GetName(promoSkuInApp), timeStr);
                }
                else
                {
                    IAPSkuItem item = IAPSku.FindItem(sku);
                    if (item != null && item.purchaseItemCallback == PurchaseCash && Trl.Has("tIAPPromoGoldForGold"))
                    {
                        // For a cash pack the promoted amount is shown as a whole percentage of
                        // the pack's own amount: 1500 on cash_2 (3000) gives 50. Whether this form
                        // is used depends on the translation key tested just above.
                        return Trl.GetFormat("tIAPPromoCashForCash", GetName(sku), (promotedCount * 100 / item.customValInt).ToString(), timeStr);
                    }
                    else
                    {
                        return Trl.GetFormat("tIAPPromoCashForItem", GetName(sku), promotedCount.ToString(), timeStr);
                    }
                }
            }
        }

        int discountValue;
        // Without a matching promotion, a discounted SKU shows its discount value.
        if (IAPManager.Instance().IsDiscountedSku(sku, out discountValue))
        {
            return Trl.GetFormat("tIAPBuyWithDiscountInfo", discountValue.ToString());
        }

        return "";
    }
    //--------------------------------------------------------------------------
    public static string GetMaterial(string sku)
    {
        // Unknown SKUs give an empty path; FindItem still logs them.
        IAPSkuItem skuItem = IAPSku.FindItem(sku);
        if (skuItem == null)
        {
            return "";
        }
        return skuItem.materialPath;
    }

    //--------------------------------------------------------------------------
    // purchase items
    private static void PurchaseCash(IAPSkuItem iap, bool iapBuy, bool otherAdd)
    {
        IAPManager.Log("PurchaseCash " + iap.sku);
        // Gold is added whatever the two flags are, unlike the full pack's bonus gold.
        GoldManager.Add(iap.customValInt);
    }
    private static void PurchaseShipParts(IAPSkuItem iap, bool iapBuy, bool otherAdd)
    {
        IAPManager.Log("PurchaseShipParts " + iap.sku);

        // Parts go into the ship_parts stock of the shop for the docked fleet's station when that
        // station has buildable modules. The return after a successful add skips the fallback
        // below.
        if (DeleteOnNonPlayerStation.IsCurrentPlayerStationWithBuildableModules())
        {
            Shop shop = ShopManager.AddShop(Player.GetDockFleetID());
            if (shop != null)
            {
                shop.Add(eWare.ship_parts, iap.customValInt);
                return;
            }
            else
            {
                Debug.LogError("IAP: PurchaseShipParts - no shop");
            }
        }
        else
        {
            Debug.LogError("IAP: PurchaseShipParts - !IsCurrentPlayerStationWithBuildableModules");
        }
		
		// Whenever the shop route fails, the parts are put into the player's temporary storage
		// instead.
		Player.AddTempStorageShipParts(iap.customValInt);
    }

    private static void PurchaseAutoDocking(IAPSkuItem iap, bool iapBuy, bool otherAdd)
    {
        IAPManager.Log("PurchaseAutoDocking " + iap.sku);
        Player.SetPurchasedAutoDocking();
    }

    private static void PurchaseCustomization(IAPSkuItem iap, bool iapBuy, bool otherAdd)
    {
        IAPManager.Log("PurchaseCustomization " + iap.sku);
        Player.SetPurchasedCustomization();
    }

    private static void PurchaseRemoveAds(IAPSkuItem iap, bool iapBuy, bool otherAdd)
    {
        IAPManager.Log("PurchaseRemoveAds " + iap.sku);
        Player.SetPurchasedRemovedAds();
    }

    private static void PurchasePlane(IAPSkuItem iap, bool iapBuy, bool otherAdd)
    {
        IAPManager.Log("PurchasePlane " + iap.sku);

        if (iap.customValObj != null && iap.customValObj is IAPPlaneInfo)
        {
            var pInfo = (IAPPlaneInfo)iap.customValObj;

            // Ownership is recorded on every call, but the ship itself is added only when one of
            // the two flags is set; with both false, only the record is written.
            Player.AddPurchasedPlaneSku(iap.sku);

            if (iapBuy || otherAdd)
            {
                Player.AddInAppShip(pInfo.prefabID);
            }
        }
    }

    private static void PurchaseFullPack(IAPSkuItem iap, bool iapBuy, bool otherAdd )
    {
        IAPManager.Log("PurchaseFullPack " + iap.sku);

		// The pack's own SKU is recorded so that IsNonConsumablePurchased sees the pack as owned
		// directly, without checking every ship.
		Player.AddPurchasedPlaneSku(iap.sku);

        IAPSkuItem[] allItems = IAPSku.GetAllItems();
        for (int i = 0; i < allItems.Length; ++i)
        {
            if (allItems[i].customValObj != null && allItems[i].customValObj is IAPPlaneInfo)
            {
                // Each ship goes through PurchasePlane with the same flags, so its ship-grant rule
                // applies to the pack too.
                PurchasePlane(allItems[i], iapBuy, otherAdd);
            }
        }
		Player.SetPurchasedAutoDocking();
        Player.SetPurchasedCustomization();
		
		// The bonus gold (customValInt, 50000 in the table) follows the same flag rule as the ship
		// grants.
		if (iapBuy || otherAdd)
        {
			GoldManager.Add(iap.customValInt);
		}
    }

    //--------------------------------------------------------------------------
    public static string GetPlanePrefabID(string sku)
    {
        // Returns an empty string for unknown SKUs and for entries that are not ships.
        IAPSkuItem skuItem = FindItem(sku);
        if (skuItem != null && skuItem.customValObj != null && skuItem.customValObj is IAPPlaneInfo)
        {
            return ((IAPPlaneInfo)skuItem.customValObj).prefabID;
        }
        return "";
    }
	
	//--------------------------------------------------------------------------
	public static string FindShipSkuByPrefab(string prefabID)
    {
		// Unity appends "(Clone)" to instantiated object names. It is cut off so a live ship's
		// name matches the prefab id: "Gunboat_C(Clone)" becomes "Gunboat_C".
		var pos = prefabID.IndexOf("(Clone)");
		if (pos >= 0)
		{
			prefabID = prefabID.Substring(0,pos);
		}

        foreach (IAPSkuItem iap in GetAllItems())
        {
			if (iap.customValObj != null && iap.customValObj is IAPPlaneInfo && ((IAPPlaneInfo)iap.customValObj).prefabID == prefabID)
            {
                return iap.sku;
            }
        }
        Debug.LogError("FindShipSkuByPrefab not found " + prefabID);
        return "";
    } 
    //--------------------------------------------------------------------------
    public static IAPSkuItem[] GetAllItems()
    {
        // The table is built on first use, and the same array is returned afterwards. Every caller
        // therefore shares one set of IAPSkuItem objects, and a change to an entry is seen
        // everywhere.
        if (allItemsCached == null)
        {
            List<IAPSkuItem> allItems = new List<IAPSkuItem>();
            FillAllItems(allItems);
            allItemsCached = allItems.ToArray();
        }

        return allItemsCached;
    }
    //--------------------------------------------------------------------------
    public static IAPSkuItem FindItem(string sku)
    {
        IAPSkuItem[] all = GetAllItems();
        for (int i = 0; i < all.Length; ++i)
        {
            // Matching ignores case, so a SKU given in a different casing still resolves to its
            // entry.
            if (string.Equals(all[i].sku, sku, StringComparison.OrdinalIgnoreCase))
            {
                return all[i];
            }
        }        
        // remove_ads is expected to miss, so only other misses are logged.
        if(sku != sku_spacecommander_remove_ads)
        {
            Debug.LogError("FindItem not found " + sku);
        }
        return null;
    }
    //--------------------------------------------------------------------------
    public static bool IsConsumable(string sku)
    {
	    IAPSkuItem skuItem = FindItem(sku);
		if (skuItem == null)
        {
            return false;
        }
		
		return skuItem.consumable;
    }
    //--------------------------------------------------------------------------
    public static bool IsPlanesPack(string sku)
    {
	    IAPSkuItem skuItem = FindItem(sku);
        if (skuItem == null)
        {
            return false;
        }
        // These type tests compare the callback with a purchase method. Delegates made from the
        // same static method compare equal, so the callback also serves as the entry's kind.
        if (skuItem.purchaseItemCallback == PurchaseFullPack)
        {
            return true;
        }
        return false;
    }
    //--------------------------------------------------------------------------
    public static bool IsPlane(string sku)
    {
	    IAPSkuItem skuItem = FindItem(sku);
        if (skuItem == null)
        {
            return false;
        }
        if (skuItem.purchaseItemCallback == PurchasePlane)
        {
            return true;
        }

        return false;
    }
    //--------------------------------------------------------------------------
    public static bool IsCredits(string sku)
    {
	    IAPSkuItem skuItem = FindItem(sku);
        if (skuItem == null)
        {
            return false;
        }
        if (skuItem.purchaseItemCallback == PurchaseCash)
        {
            return true;
        }

        return false;
    }
    //--------------------------------------------------------------------------
    public static bool IsShipParts(string sku)
    {
	    IAPSkuItem skuItem = FindItem(sku);
        if (skuItem == null)
        {
            return false;
        }
        if (skuItem.purchaseItemCallback == PurchaseShipParts)
        {
            return true;
        }

        return false;
    }
    //--------------------------------------------------------------------------
    public static void OnPurchasedItem(IAPSkuItem skuItem, bool iapBuy, bool otherAdd)
    {
        Debug.Log("OnPurchasedItem " + skuItem.sku);
        if (skuItem.purchaseItemCallback != null)
        {
            // Entries without a callback grant nothing, but the save below still runs.
            skuItem.purchaseItemCallback(skuItem, iapBuy, otherAdd);
        }
        // The save follows the grant immediately, so the new state is written right after the
        // purchase is applied.
        Player.SaveImmediatelyAfterImportantChange();
    }
    //--------------------------------------------------------------------------
    protected static string ReplaceHuaweiString(string str)
    {
        // Each listed character is removed wherever it occurs, then line breaks become spaces: "A
        // (B)\nC" becomes "A B C".
        string illegal = "><'\"&$()%+\\/#*,^|:;";
        for (int i = 0; i < illegal.Length; ++i)
        {
            str = str.Replace(illegal.Substring(i,1), "");
        }
        // CRLF is replaced before lone CR or LF, so a two-character line break yields one space,
        // not two.
        str = str.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
		
		return str;
    }


    public static string ReplaceAll(string original, string toBeReplaced, string newValue)
    {
        // A null or empty original, or an empty character set, returns original unchanged; a null
        // newValue means matched characters are deleted.
        if (string.IsNullOrEmpty(original) || string.IsNullOrEmpty(toBeReplaced))
        {
            return original;
        }

        if (newValue == null)
        {
            newValue = string.Empty;
        }

        var result = new StringBuilder();
        var stringToBeModified = original;
        // toBeReplaced is treated as a set of characters, not a substring: each character of
        // original found anywhere in it is replaced, so ReplaceAll("a-b_c", "-_", " ") gives "a b
        // c".
        for (var i = 0; i < stringToBeModified.Length; ++i)
        {
            var c = stringToBeModified[i];
            if (toBeReplaced.IndexOf(c) < 0)
            {
                result.Append(c);
            }
            else
            {
                result.Append(newValue);
            }
        }

        return result.ToString();
    }


    //--------------------------------------------------------------------------
    static bool dumpingSkus = false;
    protected static void DumpSkus(List<IAPSkuItem> items)
    {
        dumpingSkus = true;                 
        dumpingSkus = false;
    }
}
