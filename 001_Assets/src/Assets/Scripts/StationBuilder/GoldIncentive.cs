using UnityEngine;

// Sends the player to the premium shop of the base menu when something is short.
public static class GoldIncentive
{
	public static bool IsPremiumShopAvailable()
	{
		return Platform.useIAP && IAPManager.Instance() != null
			&& BaseMenu.instance != null && BaseMenu.instance.iapShopWindow != null;
	}

	public static void OpenPremiumShop(bool showWares)
	{
		if (!IsPremiumShopAvailable())
			return;

		IAPShopWindow shop = BaseMenu.instance.iapShopWindow;
		shop.gameObject.SetActive(true);
		if (showWares)
			shop.SendMessage("OnSelectCategory", (int)IAPShopWindow.eCategory.cashAndWares);
	}
}
