/*
 * Drives the premium shop window. For the selected category it builds a list of SKUs, moves
 * discounted and promoted ones to the front, drops SKUs missing from the catalogue, and clones a
 * template once per SKU to make the rows. Bestsellers come from a semicolon-separated config
 * value; the other categories come from each catalogue entry's uiCategory. Rows are rebuilt from
 * scratch whenever a category is selected, including each time the window is enabled. Purchase
 * callbacks refresh the owned state of the rows already shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class IAPShopWindow : MonoBehaviour
{
    //--------------------------------------------------------------------------
    // data defined in editor
    public GameObject itemTemplate;
    public float itemsOffsetY; 
    public GameObject[] categoryButtons;
    public GameObject anchorTop;
    public GameObject anchorBottom;

    //--------------------------------------------------------------------------
    // private fields
    private eCategory currentCategory = eCategory.bestsellers;
    private List<string> currentSku = new List<string>();
    private List<GameObject> currentItems = new List<GameObject>();
    private string[] bestsellersItems;

    //--------------------------------------------------------------------------
    // enums
    public enum eCategory
    {
        none = 0,
        bestsellers,
		cashAndWares,
		planes
    }
    
    private void Awake()
    {
        // The bestsellers list is read once, on wake; any SKUs in it that are missing from the
        // catalogue are filtered out later in OnSelectCategory.
        bestsellersItems = GameConfig.GetConfigValue("BestsellersSkus").Split(';');
        if (Platform.inappsForGold)
        {
            currentCategory = eCategory.bestsellers;
        }

        // The template itself stays hidden; only its clones are shown.
        itemTemplate.SetActive(false);
    }

    void Start() 
    {
    }

    //--------------------------------------------------------------------------    
    private void OnEnable()
    {
        // Enabling the window rebuilds the rows for the last selected category, so ownership,
        // discounts and promotions are read again.
        OnSelectCategory((int)currentCategory);
        if (BaseMenu.instance != null)
        {
            BaseMenu.instance.OnOpenedPremiumStore();
        }
    }

    private void Update()
    {
    }

    //--------------------------------------------------------------------------
    private static Color selectorColorWithController = new Color(0f, 200f / 256, 0f, 256f/256);

    //--------------------------------------------------------------------------
    public void CallbackAfterPurchase(string sku)
    {
        // The full pack also grants auto docking and customization, so those rows, if currently
        // shown, refresh their owned state.
        if (sku == IAPSku.sku_spacecommander_full_pack)
        {
            for (int i = 0; i < currentItems.Count; ++i)
            {
                var iapPurchaseCurrent = currentItems[i].GetComponent<IAP_click_Purchase>();
                if (iapPurchaseCurrent != null && iapPurchaseCurrent.sku == IAPSku.sku_spacecommander_auto_docking)
                {
                    iapPurchaseCurrent.UpdatePurchasedNonConsumable();
                }

                if (iapPurchaseCurrent != null && iapPurchaseCurrent.sku == IAPSku.sku_spacecommander_customization)
                {
                    iapPurchaseCurrent.UpdatePurchasedNonConsumable();
                }
            }
        }
    }
    //--------------------------------------------------------------------------
    private void OnSelectCategory(int num)
    {
        // Without an IAPManager instance nothing is rebuilt and the previous rows remain.
        if(IAPManager.Instance() == null)
        {
            return;
        }

        currentCategory = (eCategory)num;

        int i;
        for (i = 0; i < categoryButtons.Length; ++i)
        {
            // Buttons come in pairs, one pair per category, with pair index = category - 1. Each
            // pair shows its even button normally and its odd button when that category is
            // selected. For cashAndWares (2), button 3 is shown instead of 2, while buttons 0 and
            // 4 stay on.
            categoryButtons[i].SetActive(i % 2 == ((((int)currentCategory - 1) == (i / 2)) ? 1 : 0));
        }

        var csw = this.gameObject.GetComponent<ControllerSelectionWindow>();
        if (csw != null)
        {
            // Controller navigation starts on the selected category's highlighted (odd) button.
            csw.defaultFirstSelected = categoryButtons[(((int)currentCategory - 1) * 2) + 1];
        }

        ClearCurrentItems();

        IAPSkuItem[] allItems = IAPSku.GetAllItems();
        DateTime promoStartDate;
        int discount;
        string promotedSku, promoSkuInApp;
        int promotedCount;
        Vector3 itemPos;

        switch (currentCategory)
        {
            case eCategory.bestsellers:
                if (currentCategory == eCategory.bestsellers)
                {                    
                    currentSku.AddRange(bestsellersItems);
                }

                break;
            case eCategory.cashAndWares:
            case eCategory.planes:
                for (i = 0; i < allItems.Length; ++i)
                {
                    if (allItems[i].uiCategory == currentCategory)
                    {
                        currentSku.Add(allItems[i].sku);
                    }
                }                
            break;            
        }

        if (currentCategory == eCategory.bestsellers)
        {
            // move discounted to the top
            string discountedSku = IAPManager.Instance().GetFirstAvailableDiscountedSku();

			// In bestsellers, only the first available discounted SKU is moved to the top, and
			// only if it is already in the list.
			if(discountedSku.Length > 0)
            {
                for (i = 0; i < currentSku.Count; ++i)
                {
                    if (currentSku[i] == discountedSku)
                        break;
                }
                if (i < currentSku.Count)
                {
                    currentSku.RemoveAt(i);
                    currentSku.Insert(0, discountedSku);
                }
            }
        }
        else
        {
            // In the other categories every discounted SKU moves forward and keeps its relative
            // order; baseIndex counts how many have been placed. [a, B, c, D] with B and D
            // discounted becomes [B, D, a, c].
            int baseIndex = 0;
            for (i = 0; i < currentSku.Count; ++i)
            {
                string s = currentSku[i];
                if (IAPManager.Instance().IsDiscountedSku(s))
                {
                    currentSku.RemoveAt(i);
                    currentSku.Insert(baseIndex, s);
                    ++baseIndex;
                }
            }
        }

        // The active promotion is handled last, so its SKU ends up above any discounted ones.
        if (IAPManager.Instance().GetActiveIAPPromotion(out discount, out promotedSku, out promoSkuInApp, out promotedCount, out promoStartDate))
        {
            for (i = 0; i < currentSku.Count; ++i)
            {
                if (currentSku[i] == promotedSku)
                    break;
            }
            if (i < currentSku.Count)
            {
                currentSku.RemoveAt(i);
                currentSku.Insert(0, promotedSku);
            }
        }

        // Iterating backwards keeps indexes valid while SKUs that are not in the catalogue are
        // removed.
        for (i = currentSku.Count - 1; i >= 0; --i)
        {
            if (IAPSku.FindItem(currentSku[i]) == null)
            {
                currentSku.RemoveAt(i);
            }
        }

        // Rows start at the template's position, and each one is offset by itemsOffsetY scaled by
        // MUI_data.scale.
        itemPos = itemTemplate.transform.position;
        for (i = 0; i < currentSku.Count; ++i)
        {
            var item = CreateItem(currentSku[i], itemPos, false);
            currentItems.Add(item);
            itemPos.y += itemsOffsetY * MUI_data.scale;
        }

        UpdateScroll();
    }
    //--------------------------------------------------------------------------
    private void ClearCurrentItems()
    {
        currentSku.Clear();
        for (int i = 0; i < currentItems.Count; ++i )
        {
            if (currentItems[i] != null)
            {
                // Rows are hidden before Destroy because Unity removes destroyed objects only at
                // the end of the frame.
                currentItems[i].SetActive(false);
                Destroy(currentItems[i]);
            }
        }
        currentItems.Clear();

        MUI_ClippedScroll root = GetComponentInChildren<MUI_ClippedScroll>();
        if (root != null)
        {
            root.AutoAdjustToContents(true);
        }
    }

    //--------------------------------------------------------------------------
    private void UpdateScroll()
    {        
        MUI_ClippedScroll root = GetComponentInChildren<MUI_ClippedScroll>();
        if (root != null)
        {
            root.AutoAdjustToContents(true);
        }
    }
    private void OnScrollDown()
    {
        this.StartCoroutine(ScrollDownDelayed());
    }
    private IEnumerator ScrollDownDelayed()
    {
        // Waits one frame, so the scroll happens after the changes made in the current frame.
        yield return null;
        MUI_ClippedScroll root = GetComponentInChildren<MUI_ClippedScroll>();
        if (root != null)
        {
            root.ScrollToBottom();
        }
    }
    //--------------------------------------------------------------------------
    private GameObject CreateItem(string sku, Vector3 itemPos, bool packPreview)
    {
        IAPSkuItem skuItem = IAPSku.FindItem(sku);
        GameObject newItem = Instantiate(itemTemplate, itemPos, itemTemplate.transform.rotation);
        IAP_click_Purchase iap = newItem.GetComponent<IAP_click_Purchase>();
        if (iap == null)
        {
            // The purchase component may sit on the row root or on a child object.
            iap = newItem.GetComponentInChildren<IAP_click_Purchase>();
        }
        if (iap != null)
        {
            iap.SetSku(sku);
        }

        newItem.transform.parent = itemTemplate.transform.parent;
        newItem.name = iap.sku;
        newItem.SetActive(true);

        // Assigning transform.parent keeps the world scale, so the template's local scale is
        // copied back onto the row.
        newItem.transform.localScale = itemTemplate.transform.localScale;
        return newItem;
    }
    //--------------------------------------------------------------------------
    private void OnClickClose()
    {
        this.gameObject.SetActive(false);
    }

    private void OnPurchasedItem(IAP_click_Purchase purchase)
    {
        // In the ships category one purchase can change several rows (the full pack marks every
        // ship as owned), so every row refreshes its owned state.
        if (this.currentCategory == eCategory.planes)
        {
            for (var i = 0; i < this.currentItems.Count; ++i)
            {
                purchase = this.currentItems[i].GetComponent<IAP_click_Purchase>();
                if (purchase != null)
                {
                    purchase.UpdatePurchasedNonConsumable();
                }
            }
        }
    }
}
