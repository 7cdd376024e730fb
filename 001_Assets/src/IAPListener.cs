/*
 * Connects the game's purchase flow to Unity IAP on a Steam purchasing module. Init starts Unity
 * Gaming Services asynchronously. Update, which the owner must keep calling, then configures the
 * store with every SKU from IAPSku and initializes Unity Purchasing with this object as listener.
 * Store callbacks set the initialized flags, and purchasingSku and restoringTransactions decide
 * whether ProcessPurchase reports a result to IAPManager as a purchase or as a restore. SKU names
 * go through sku_game2iap and sku_iap2game, which differ only when Platform.udp is set.
 */
using System;
using System.Collections.Generic;

using Unity.Services.Core;
using Unity.Services.Core.Environments;
using UnityEngine;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Cmn;

class IAPListener : IStoreListener
{
    // Store controller with OnInitialized
    private IStoreController controller;
    // Platform specific store extensions with OnInitialized
    private IExtensionProvider extensions;
    // So we can check if Steam is lit up
    private ISteamIAPExtension steamExtensions;
    //-1 = disabled
    //0 = Initializing
    //1 = Finished
    private int gamingServicesInitializeState;
    // Check if the IStoreListener initialization is complete
    private bool initialized;
    // Check if the IStoreListener has initialized succesfully
    private bool initializedSuccess;
    // In flight purchase indicates if SKU is being transacted
    private bool purchasingSku;
    // Is in the middle of restoring transactions (IAPManager => OnIAPRestoreFinished)
    private bool restoringTransactions;
    // gaming services environment name
    private const string k_Environment = "production";

    public void Init()
    {
        IAPManager.Log("IAP: Listener Init start");
        gamingServicesInitializeState = 0; //Initializing

        // The catch only sees exceptions thrown while starting the call; a faulted task still runs
        // the continuation.
        try
        {
            IAPManager.Log("IAP: Listener UnityServices.InitializeAsync");
            // ContinueWith runs whether the task succeeds or faults, so the state reaches 1 either
            // way and purchasing setup is never blocked by Gaming Services.
            UnityServices.InitializeAsync(new InitializationOptions()
				.SetEnvironmentName(k_Environment)).ContinueWith(task => {gamingServices_onSuccess();} );
        }
        catch (Exception ex)
        {
            gamingServices_onError(ex.Message);
        }
    }

    private void gamingServices_onSuccess()
    {
        IAPManager.Log("IAP: Listener gamingServices_onSuccess");
        // This write may happen on a worker thread; Update reads it later to move setup back onto
        // its own caller.
        gamingServicesInitializeState = 1;
    }

    private void gamingServices_onError(string message)
    {
        IAPManager.Log("IAP: Listener gamingServices_onError: " + message);
        // Error also counts as finished, so the store listener still initializes without Gaming
        // Services.
        gamingServicesInitializeState = 1;
    }

    public void Update()
    {
        // The state goes to -1 before InitListener runs, so setup happens exactly once even though
        // Update keeps being called.
        if (gamingServicesInitializeState == 1) 
        {
            gamingServicesInitializeState = -1;
            InitListener();
        }
    }

    void InitListener()
    {
        IAPManager.Log("IAP: Listener InitListener");
        // Products are registered under store ids, so every SKU passes through sku_game2iap here.
        var builder = ConfigurationBuilder.Instance(SteamPurchasingModule.Instance());

        // Add SKUs
        IAPSkuItem[] skuItems = IAPSku.GetAllItems();
        for (int i = 0; i < skuItems.Length; i++)
            AddSku(builder, skuItems[i].sku, skuItems[i].consumable);

        IAPManager.Log("IAP: Listener Init, added items count " + skuItems.Length.ToString());

        // Initialization finishes later in OnInitialized or OnInitializeFailed; until then
        // IsInitialized stays false.
        UnityPurchasing.Initialize(this, builder);
    }

    static protected string sku_game2iap(string sku)
    {
        // On UDP, underscores are stripped, e.g. "gold_pack_1" becomes "goldpack1"; elsewhere the
        // id is unchanged.
        if (Platform.udp)
            return sku.Replace("_", "");

        return sku;
    }

    static protected string sku_iap2game(string sku)
    {
        if (Platform.udp)
        {
            // Reverses the underscore removal by searching the known SKUs for one that maps to the
            // store id; the first match wins if two SKUs differ only by underscores.
            var skuItems = IAPSku.GetAllItems();
            for (int i = 0; i < skuItems.Length; i++)
            {
                if (sku_game2iap(skuItems[i].sku) == sku)
                    return skuItems[i].sku;
            }
            // An unknown id is logged and passed through unchanged instead of failing.
            Debug.LogError("not found sku " + sku);
            return sku;
        }

        return sku;
    }

    protected void AddSku(ConfigurationBuilder builder, string sku, bool consumable)
    {
        builder.AddProduct
        (
			sku_game2iap(sku),
            consumable ? ProductType.Consumable : ProductType.NonConsumable
        );
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        IAPManager.Log("IAP: Listener OnInitialized");

        this.controller = controller;
        this.extensions = extensions;

        if (extensions != null)
            steamExtensions = extensions.GetExtension<ISteamIAPExtension>();

        initialized = true;
        // A callback with a null controller still counts as finished but not successful.
        initializedSuccess = (this.controller != null);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        IAPManager.Log("IAP: Listener OnInitializeFailed " + error.ToString());

        initialized = true;
        initializedSuccess = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error, string message)
    {
        IAPManager.Log("IAP: Listener OnInitializeFailed " + error.ToString() + " " + ((message != null) ? message : "message=null"));

        initialized = true;
        initializedSuccess = false;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (e == null || e.purchasedProduct == null || e.purchasedProduct.definition == null || e.purchasedProduct.definition.id == null)
        {
            IAPManager.Log("IAP: Listener ProcessPurchase null e");
            // Returning Complete lets the store close a transaction it cannot identify.
            return PurchaseProcessingResult.Complete;
        }

        // Since one time consumable purchases are forbidden by google/apple, it is considered enough that the purchases are finished.
        // the game logic shoul grant the effect of the consumable indepedently from the api, and possibly save the fact that a given consumable
        // has been purchased once
        bool valid = true;

        // Every path returns Complete, so no purchase is left pending with the store.
        PurchaseProcessingResult result = PurchaseProcessingResult.Complete;

        IAPManager.Log("IAP: Listener ProcessPurchase " + e.purchasedProduct.definition.id);

        // With no purchase of ours in flight, or during a restore, the transaction is reported as
        // restored. If IAPManager is missing, nothing is reported.
        if (restoringTransactions || !purchasingSku)
        {
            if (valid && IAPManager.Instance())
            {
                IAPManager.Instance().OnIAPRestored(sku_iap2game(e.purchasedProduct.definition.id), true);
                return result;
            }
        }
        else
        {
            // Cleared before reporting so a later unsolicited transaction is treated as a restore.
            purchasingSku = false;
            if (IAPManager.Instance())
                IAPManager.Instance().OnIAPPurchaseResult(sku_iap2game(e.purchasedProduct.definition.id), valid);
        }

        return result;
    }

    private void OnDeferred(Product item)
    {
        IAPManager.Log("IAP: Listener Purchase deferred: " + item.definition.id);
        // A deferred purchase is reported as a successful result; purchasingSku is left as it is.
        if (IAPManager.Instance())
            IAPManager.Instance().OnIAPPurchaseResult(sku_iap2game(item.definition.id), true);
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        IAPManager.Log("IAP: Listener OnPurchaseFailed " + i.definition.id + " " + p.ToString());

        // Failures are reported only for a purchase started by PurchaseSku; other failures are
        // just logged.
        if (purchasingSku)
        {
            purchasingSku = false;
            if (IAPManager.Instance())
                IAPManager.Instance().OnIAPPurchaseResult(sku_iap2game(i.definition.id), false);
        }
    }

    public bool IsInitialized()
    {
        return initialized;
    }

    public bool IsInitializedSuccess()
    {
        return initializedSuccess;
    }

    public void PurchaseSku(string sku)
    {
        IAPManager.Log("IAP: Listener PurchaseSku " + sku);

        // The request is dropped silently before successful initialization, with no result sent to
        // IAPManager.
        if (!initializedSuccess || controller == null)
            return;

        // Set before InitiatePurchase so callbacks that fire during the call already see a
        // purchase in flight.
        purchasingSku = true;
        controller.InitiatePurchase(sku_game2iap(sku));
    }

    public string GetRealPrice(string sku)
    {
        if (!IsInitializedSuccess())
        {
            IAPManager.Log("IAP: Listener GetRealPrice " + sku + " -> !IsInitializedSuccess");
            // An empty string means no price is available, both here and when the SKU is not
            // found.
            return "";
        }

        if (controller == null || controller.products == null || controller.products.all == null)
            return "";

        // Product ids in the controller are store ids, so the game SKU is translated before
        // comparing.
        sku = sku_game2iap(sku);

        foreach (Product item in controller.products.all)
        {
			if (item != null && item.definition != null && item.definition.id != null && item.metadata != null && item.metadata.localizedPriceString != null)
			{
				if (sku == item.definition.id)
				{
					IAPManager.Log("IAP: Listener GetRealPrice " + sku + " -> item=" + item.metadata.localizedPriceString);					
					return item.metadata.localizedPriceString;
				}
			}
		}

		IAPManager.Log("IAP: Listener GetRealPrice " + sku + " -> not found");
		return "";
	}

	public string[] GetOwnedNonConsumables()
	{
		if (!IsInitializedSuccess())
		{
			IAPManager.Log("IAP: Listener GetOwnedProducts -> !IsInitializedSuccess");			
			return new string[0];
		}

		if (controller == null || controller.products == null || controller.products.all == null)
			return new string[0];

		List<string> items = new List<string>();

        string items_log = "";

        foreach (Product item in controller.products.all)
		{
			// A non-consumable counts as owned when it has a non-empty transaction id; consumables
			// are never listed.
			if (item != null && item.definition != null && item.definition.id != null && item.definition.type == ProductType.NonConsumable)
				if (item.transactionID != null && item.transactionID.Length > 0)
				{
                    // The log records store ids, while the returned array holds game SKUs.
                    items_log += " " + item.definition.id;
                    items.Add(sku_iap2game(item.definition.id));
				}
		}

        IAPManager.Log("IAP: GetOwnedNonConsumables " + items.Count.ToString() + " items: " + items_log);

        return items.ToArray();
    }

    public void RestorePurchases()
    {
        IAPManager.Log("IAP: Listener RestorePurchases");

        // A restore already running is not started again; its callback reports the single finish.
        if (restoringTransactions)
            return;

        // For Steam
        if (steamExtensions != null)
        {
            restoringTransactions = true;
            steamExtensions.RestoreTransactions(OnTransactionsRestored);
            return;
        }
    }

    private void OnTransactionsRestored(bool success)
    {
        // The success value is only logged; IAPManager hears that the restore finished either way.
        IAPManager.Log("IAP: Listener OnTransactionsRestored " + success.ToString());

        // Restored products arrive through ProcessPurchase while the flag is set; clearing it ends
        // that routing.
        if (restoringTransactions)
        {
            restoringTransactions = false;
            if (IAPManager.Instance())
                IAPManager.Instance().OnIAPRestoreFinished();
        }
    }
}
