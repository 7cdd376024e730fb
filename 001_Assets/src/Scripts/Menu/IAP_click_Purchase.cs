/*
 * Drives one in-app purchase button for the product code in sku. On enable or SetSku, Init fills
 * the name, description, info and price TextMeshes from IAPSku, loads the icon material, and
 * applies the purchased or unprofitable visuals. When an IAPManager exists but has not finished
 * initializing, Init only sets flags, and Update finishes the work on the first frame after
 * initialization ends. A click calls BuySku with CallbackAfterPurchase, which notifies the
 * configured objects, refreshes the description and visuals, and forwards the code to whichever
 * shop window is active.
 */
using System;
using UnityEngine;


public class IAP_click_Purchase : MonoBehaviour
{
	[HideInInspector]
	public string sku = "";


	/// <summary>
	/// Init returns at once when sku equals this placeholder, leaving every text as it was; the
	/// default empty sku does not match and is processed normally.
	/// </summary>
	public static string editorEmptySku = "[none]";


	[Tooltip("obiekt z ikonką - jesli inny niz obiekt do ktorego jest podpięty button")]
	public GameObject iconObject;

	[Tooltip("button purchase")]
	public GameObject purchaseButton;

	[Tooltip("item do wyświetlenia ceny")]
	public TextMesh setPriceText;  // color may be changed

	[Tooltip("item do wyświetlenia nazwy")]
	public TextMesh setNameText;

	[Tooltip("item do wyświetlenia opisu")]
	public TextMesh setDescriptionTextLong;

	[Tooltip("item do wyświetlenia info")]
	public TextMesh setInfoTextShort;

	[Tooltip("Czy ustawić tekst purchased na itemie ceny")]
	public bool setPurchasedTextOnPrice;

	[Tooltip("Obiekty na których zostanie wywołany callback po zakupie")]
	public GameObject[] callbackAfterPurchaseObjects;

	[Tooltip("Non-consumable - obiekty do zdisablowania")]
	public GameObject[] disableClickObjects;

	[Tooltip("Non-consumable - zmiana materiału na zakupionym")]
	public Material setMaterialIfPurchased;

	[Tooltip("Non-consumable - chowamy te obiekty gdy jest kupiony")]
	public GameObject[] hideObjectsIfPurchased;

	[Tooltip("Non-consumable - pokazujemy te obiekty gdy jest kupiony")]
	public GameObject[] showObjectsIfPurchased;

	[Tooltip("Non-consumable - pokazujemy te obiekty gdy paczka jest nieopłacalna")]
	public GameObject[] showObjectsIfUnprofitable;

	[Tooltip("Funkcja wywołana po zakupie (parametr sku)")]
	public string callbackAfterPurchaseFunction = "";

	[Tooltip("Non-consumable - czy efekt clika ma być zablokowany na zakupionym")]
	public bool disableClickIfPurchased = true;

	/// <summary>
	/// NonSerialized, so the following fields are not saved with the scene and only take effect
	/// when code sets them before Init runs.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public string nameTextFormat = "";  // eg. "Name: {0}"

	/// <summary>
	/// If it starts with 't' it goes through Trl.GetFormat, otherwise String.Format, with the price
	/// info as {0}; for example "{0} each" with "2pln" gives "2pln each".
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public string priceTextFormat = "";  // eg. "2pln" or "2pln/item"

	/// <summary>
	/// Shown on the price text instead of the purchased label when disablePurchaseConsumable is set
	/// and setPurchasedTextOnPrice is on.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public string disableConsumablePriceText = "";  // eg. "Used"

	/// <summary>
	/// Makes UpdatePurchasedNonConsumable treat a consumable as already purchased, applying the
	/// same disable, hide and show steps.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public bool disablePurchaseConsumable = false;

	/// <summary>
	/// Restored whenever the price shows a normal, free or purchased text, because a discounted
	/// price is tinted with the info text color.
	/// </summary>
	Color priceTextColor;
	bool isConsumable = false;

	/// <summary>
	/// Set by Init while IAPManager is still initializing; Update clears each one and runs the
	/// matching step once initialization has finished.
	/// </summary>
	bool initUpdatePurchasedNonConsumable = false;
	bool initSetPriceText = false;
	/// <summary>
	/// Zero means no refresh; otherwise it is the time of the next once-per-second refresh of the
	/// info text.
	/// </summary>
	float updateInfoTextNextTime = 0f;


	void Awake()
	{
		// Hidden at start; only UpdatePurchasedNonConsumable shows them, and only for an
		// unpurchased, unprofitable non-consumable.
		for (int i = 0; i < showObjectsIfUnprofitable.Length; i++)
			if (showObjectsIfUnprofitable[i])
				showObjectsIfUnprofitable[i].SetActive(false);

		// Awake runs before OnEnable, so this captures the scene's color before any discount tint
		// is applied.
		if (setPriceText != null)
			priceTextColor = setPriceText.color;
	}


	void OnEnable()
	{
		Init();
	}


	public void SetSku(string _sku)
	{
		sku = _sku;
		// An inactive object is initialized later by OnEnable instead.
		if (gameObject.activeInHierarchy)
			Init();
	}


	void Update()
	{
		if (initUpdatePurchasedNonConsumable && IAPManager.Instance() && IAPManager.Instance().IsInitializationFinished())
		{
			initUpdatePurchasedNonConsumable = false;
			UpdatePurchasedNonConsumable();
		}

		if (initSetPriceText && IAPManager.Instance() && IAPManager.Instance().IsInitializationFinished())
		{
			initSetPriceText = false;
			InitPriceText();
		}

		// Example: Init at Time.time 10 schedules 11; the first frame after 11 refreshes the text
		// and schedules about 12, and so on from then on.
		if (updateInfoTextNextTime > 0f && updateInfoTextNextTime < Time.time)
		{
			updateInfoTextNextTime = Time.time + 1f;
			TextMesh textMesh = setInfoTextShort;
			if (textMesh != null)
			{
				textMesh.text = IAPSku.GetInfo(sku);
				textMesh.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
			}
		}
	}


	void Init()
	{
		if (sku == editorEmptySku)
			return;

		isConsumable = IAPSku.IsConsumable(sku);

		// Cleared so a stale price is not shown while the price is deferred.
		if (setPriceText != null)
			setPriceText.text = "";

		TextMesh setDescriptionTextLongM = setDescriptionTextLong;
		TextMesh setInfoTextShortM = setInfoTextShort;

		if (setNameText != null)
		{
			setNameText.gameObject.SetActive(true);

			if (nameTextFormat.Length > 0)
				setNameText.text = Trl.GetFormat(nameTextFormat, IAPSku.GetName(sku));
			else
				setNameText.text = IAPSku.GetName(sku);

			setNameText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}

		if (setDescriptionTextLongM != null)
		{
			setDescriptionTextLongM.gameObject.SetActive(true);
			setDescriptionTextLongM.text = IAPSku.GetDescription(sku);
			setDescriptionTextLongM.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}

		if (setInfoTextShortM != null)
		{
			setInfoTextShortM.gameObject.SetActive(true);
			setInfoTextShortM.text = IAPSku.GetInfo(sku);
			setInfoTextShortM.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

			// The periodic refresh starts only when the info text was non-empty at Init.
			if (setInfoTextShortM.text.Length > 0)
				updateInfoTextNextTime = Time.time + 1f;
		}

		// For ship-part products, the button and icon are disabled when the current station has no
		// buildable modules.
		if (purchaseButton != null &&  IAPSku.IsShipParts(sku) &&
		    ! DeleteOnNonPlayerStation.IsCurrentPlayerStationWithBuildableModules())
		{
			purchaseButton.SendMessage("SetEnabled", false, SendMessageOptions.DontRequireReceiver);

			if (iconObject != null)
				iconObject.SendMessage("SetEnabled", false, SendMessageOptions.DontRequireReceiver);
}

		if (iconObject != null)
			iconObject.GetComponent<Renderer>().material = Resources.Load(IAPSku.GetMaterial(sku)) as Material;


		initUpdatePurchasedNonConsumable = false;

		if (!isConsumable || disablePurchaseConsumable)
		{
			// Only an unpurchased non-consumable waiting on initialization is deferred; returning
			// here also skips the price, since InitPriceText, run later from Update, calls
			// UpdatePurchasedNonConsumable itself. Without an IAPManager nothing is deferred.
			if (!isConsumable && !IAPSku.IsNonConsumablePurchased(sku) && IAPManager.Instance() && !IAPManager.Instance().IsInitializationFinished())
			{
				initUpdatePurchasedNonConsumable = true;
				initSetPriceText = true;
				return;
			}

			UpdatePurchasedNonConsumable();
		}


		initSetPriceText = false;

		if (setPriceText != null)
		{
			if (IAPManager.Instance() && ! IAPManager.Instance().IsInitializationFinished())
			{
				initSetPriceText = true;
				return;
			}

			InitPriceText();
		}
	}


	void InitPriceText()
	{
		if (setPriceText == null)
			return;

		if (IAPManager.Instance())
		{
			// The free-bonus label takes the place of the price.
			if (IAPManager.Instance().IsNextPurchaseFreeBonusItem())
			{
				setPriceText.text = Trl.Get("tIAPNextFreeItemLabel");
				setPriceText.color = priceTextColor;
			}
			else
			{
				string realPriceInfo = IAPManager.Instance().GetRealPriceInfo(sku);

				if (priceTextFormat.Length > 0)
				{
					if (priceTextFormat[0] == 't')
						setPriceText.text = Trl.GetFormat(priceTextFormat, realPriceInfo);
					else
						setPriceText.text = String.Format(priceTextFormat, realPriceInfo);
				}
				else
					setPriceText.text = realPriceInfo;

				// Discounted products borrow the info text's color, and only when an info text is
				// assigned.
				if (IAPManager.Instance().IsDiscountedSku(sku) && setInfoTextShort != null)
					setPriceText.color = setInfoTextShort.color;
				else
					setPriceText.color = priceTextColor;
			}

			setPriceText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}

		// Runs last so the purchased label can overwrite the price when setPurchasedTextOnPrice is
		// on.
		UpdatePurchasedNonConsumable();
	}


	public void UpdatePrice()
	{
		Init();
	}


	void Click()
	{
		OnClick();  // for uGUI
	}


	void OnClick()
	{
		if (IAPManager.Instance())
		{
			// Consumables can always be bought again; a purchased non-consumable ignores clicks.
			// Nothing happens without an IAPManager.
			if (isConsumable || ! IAPSku.IsNonConsumablePurchased(sku))
				IAPManager.Instance().BuySku(sku, CallbackAfterPurchase);
		}
	}


	void OnInfoUnprofitable()
	{
		string messageInfo;
		IAPSkuItem item = IAPSku.FindItem(sku);

		// A negative customValInt selects the all-nations message key, any other value the
		// single-nation key.
		if (item != null && item.customValInt < 0)
			messageInfo = "tIAPUnprofitable_planes_pack_all_nations";
		else
			messageInfo = "tIAPUnprofitable_planes_pack_nation";

		MessageBox.Show(Trl.Get(messageInfo));
	}


	/// <summary>
	/// The sku parameter hides the field, so the description below uses the product the purchase
	/// reported.
	/// </summary>
	void CallbackAfterPurchase(string sku)
	{
		// Each object receives this component as the message argument, so the receiver can read
		// its sku.
		if (callbackAfterPurchaseObjects.Length > 0 && callbackAfterPurchaseFunction.Length > 0)
			for (int i = 0; i < callbackAfterPurchaseObjects.Length; i++)
				callbackAfterPurchaseObjects[i].SendMessage(callbackAfterPurchaseFunction, this, SendMessageOptions.DontRequireReceiver);

		TextMesh setDescriptionTextLongM = setDescriptionTextLong;
		if (setDescriptionTextLongM != null)
		{
			setDescriptionTextLongM.text = IAPSku.GetDescription(sku);
			setDescriptionTextLongM.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}

		UpdatePurchasedNonConsumable();

		// At most one shop window is told: the base menu's if it is active, otherwise the
		// mission's.
		if (BaseMenu.instance != null && BaseMenu.instance.iapShopWindow != null && BaseMenu.instance.iapShopWindow.gameObject.activeSelf)
			BaseMenu.instance.iapShopWindow.CallbackAfterPurchase(sku);
		else if (Mission.instance != null && Mission.instance.iapShopWindow != null && Mission.instance.iapShopWindow.gameObject.activeSelf)
			Mission.instance.iapShopWindow.CallbackAfterPurchase(sku);
	}


	/// <summary>
	/// The purchased state is disablePurchaseConsumable for a consumable and the IAPSku purchase
	/// record for a non-consumable; unprofitability is checked only for unpurchased
	/// non-consumables.
	/// </summary>
	public void UpdatePurchasedNonConsumable()
	{
		bool purchased = false;
		bool unprofitable = false;

		if (! isConsumable)
		{
			if (IAPSku.IsNonConsumablePurchased(sku))
				purchased = true;
			else
				unprofitable = IAPSku.IsNonConsumablePackUnprofitable(sku);
		}

		if (isConsumable ? disablePurchaseConsumable : purchased)
		{
			if (disableClickIfPurchased)
				for (int i = 0; i < disableClickObjects.Length; i++)
					if (disableClickObjects[i])
						disableClickObjects[i].SendMessage("Disable", SendMessageOptions.DontRequireReceiver);

			if (setMaterialIfPurchased)
			{
				// The purchased material goes onto the icon if one is set, otherwise onto this
				// object's own renderer.
				if (iconObject != null)
					iconObject.GetComponent<Renderer>().material = setMaterialIfPurchased;
				else
					GetComponent<Renderer>().material = setMaterialIfPurchased;
			}

			for (int i = 0; i < showObjectsIfUnprofitable.Length; i++)
				if (showObjectsIfUnprofitable[i])
					showObjectsIfUnprofitable[i].SetActive(false);

			for (int i = 0; i < hideObjectsIfPurchased.Length; i++)
				if (hideObjectsIfPurchased[i])
					hideObjectsIfPurchased[i].SetActive(false);

			for (int i = 0; i < showObjectsIfPurchased.Length; i++)
				if (showObjectsIfPurchased[i])
					showObjectsIfPurchased[i].SetActive(true);

			if (setPurchasedTextOnPrice && setPriceText != null)
			{
				if (disablePurchaseConsumable)
					setPriceText.text = disableConsumablePriceText;
				else
					setPriceText.text = Trl.Get("tIAPPurchasedLabel");

				setPriceText.color = priceTextColor;
				setPriceText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			for (int i = 0; i < hideObjectsIfPurchased.Length; i++)
				if (hideObjectsIfPurchased[i])
					hideObjectsIfPurchased[i].SetActive(true);

			for (int i = 0; i < showObjectsIfPurchased.Length; i++)
				if (showObjectsIfPurchased[i])
					showObjectsIfPurchased[i].SetActive(false);

			// Unprofitable objects are only switched on here; when not unprofitable they keep
			// whatever state they had.
			if (unprofitable)
			{
				for (int i = 0; i < showObjectsIfUnprofitable.Length; i++)
					if (showObjectsIfUnprofitable[i])
						showObjectsIfUnprofitable[i].SetActive(true);
			}
		}
	}
}
