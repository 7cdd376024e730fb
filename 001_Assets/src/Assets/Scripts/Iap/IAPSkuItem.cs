/*
 * Holds one catalogue entry: its SKU, whether it is consumable, its price text, image path and
 * shop category, the callback that grants it, and one optional payload. The four constructors
 * differ only in which payload field they set. Each one trims the given price with
 * GetPlatformPrice and keeps the full string in priceOrg.
 */
using UnityEngine;
using System;

public class IAPSkuItem
{
    public string sku = "";
    public bool consumable = false;
    public IAPShopWindow.eCategory uiCategory = IAPShopWindow.eCategory.bestsellers;// category for UI
    public Action<IAPSkuItem, bool, bool> purchaseItemCallback;// parameters: IAPSkuItem, iap, other - function for purchased - giving prizes, etc.
    public int customValInt = 0; // used for amount ship parts gold to add etc
    /// <summary>
    /// Ship entries keep an IAPPlaneInfo here, and callers check it with is before casting; null
    /// means there is no object payload.
    /// </summary>
    public object customValObj = null;
    public string price = "";
    /// <summary>
    /// The price string exactly as passed in, including anything after a slash.
    /// </summary>
    public string priceOrg = "";
    public string materialPath = "";
    public string customValStr = "";

    /// <summary>
    /// Returns the text before the first slash, or the whole string when there is none: "1.99$/x"
    /// gives "1.99$".
    /// </summary>
    private static string GetPlatformPrice(string _price)
    {
		int idx = _price.IndexOf("/");
		if (idx < 0)
		{
			return _price;
		}
        return _price.Substring(0, idx);
    }

    public IAPSkuItem(string _sku,
					 bool _consumable, 
					 string _price,  // price, the part before "/" is used
                     string _materialPath, 
					 IAPShopWindow.eCategory _uiCategory, 
					 Action<IAPSkuItem, bool, bool> _purchaseItemCallback) 
    {
        sku = _sku;
        consumable = _consumable;
        priceOrg = _price;
        price = GetPlatformPrice(_price);
        materialPath = _materialPath;
        uiCategory = _uiCategory;
        purchaseItemCallback = _purchaseItemCallback;
        // Payload fields not set by this constructor are reset, so they never keep values from a
        // different entry kind.
        customValInt = 0;
        customValStr = "";
        customValObj = null;
    }

    public IAPSkuItem(string _sku, 
					 bool _consumable, 
					 string _price, 
                     string _materialPath, 
					 IAPShopWindow.eCategory _uiCategory, 
					 Action<IAPSkuItem, bool, bool> _purchaseItemCallback,
                     int _customValInt)
    {
        sku = _sku;
        consumable = _consumable;
        priceOrg = _price;
        price = GetPlatformPrice(_price);
        materialPath = _materialPath;
        uiCategory = _uiCategory;
        purchaseItemCallback = _purchaseItemCallback;
        customValInt = _customValInt;
        customValStr = "";
        customValObj = null;
    }

    public IAPSkuItem(string _sku, 
					 bool _consumable,
					 string _price,  
                     string _materialPath, 
					 IAPShopWindow.eCategory _uiCategory, 
					 Action<IAPSkuItem, bool, bool> _purchaseItemCallback,
                     string _customValStr)
    {
        sku = _sku;
        consumable = _consumable;
        priceOrg = _price;
        price = GetPlatformPrice(_price);
        materialPath = _materialPath;
        uiCategory = _uiCategory;
        purchaseItemCallback = _purchaseItemCallback;
        customValInt = 0;
        customValStr = _customValStr;
        customValObj = null;
    }
    public IAPSkuItem(string _sku,
                     bool _consumable,
					 string _price,
                     string _materialPath,
					 IAPShopWindow.eCategory _uiCategory,
					 Action<IAPSkuItem, bool, bool> _purchaseItemCallback,
					 object _customValObj)
    {
        sku = _sku;
        consumable = _consumable;
        priceOrg = _price;
        price = GetPlatformPrice(_price);
        materialPath = _materialPath;
        uiCategory = _uiCategory;
        purchaseItemCallback = _purchaseItemCallback;
        customValInt = 0;
        customValStr = "";
        customValObj = _customValObj;
    }
}
