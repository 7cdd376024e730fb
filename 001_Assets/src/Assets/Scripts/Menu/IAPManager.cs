/*
 * Coordinates in-app purchases as a scene singleton. At Start it creates an IAPListener store
 * bridge, unless Platform.inappsForGold is set, in which case gold pays for items and there is no
 * listener. Purchases, restores, cloud grants, promo codes and free bonus credits all pass through
 * OnPurchasedItem. That method records owned non-consumables and, when the player is outside the
 * base, queues the SKU in currRestoreItems; Update later drains that queue once the player is back
 * in base. Promotions and discounts are parsed from GameConfig values when a base scene loads or
 * the config is downloaded. A single info window shows all messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// Only the first instance to wake is kept; later copies destroy themselves in Awake. Store
/// callbacks arrive through the public OnIAP* methods, and every grant is gated on
/// Player.IsInBase().
/// </summary>
class IAPManager : MonoBehaviour
{
    public GameObject infoWindow = null;
    public TextMesh infoWindowText = null;
    public GameObject infoWindowButtonClose = null;
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy only when the destroyed object is that same
    /// instance.
    /// </summary>
    protected static IAPManager instance = null;
    /// <summary>
    /// Stays null when gold pays for items. Methods here treat null as "no store": initialization
    /// counts as finished, and prices and restores return early.
    /// </summary>
    protected IAPListener iapListener = null;

    /// <summary>
    /// SKUs waiting to be granted. They come from restore callbacks and from purchases made outside
    /// the base, and StepRestorePurchasedItems grants and clears them.
    /// </summary>
    protected List<string> currRestoreItems = new List<string>();
    /// <summary>
    /// Duplicate-free list of non-consumable SKUs known to be owned this session. OnLevelLoaded
    /// copies it back into currRestoreItems on platforms without manual restore.
    /// </summary>
    protected List<string> restorePurchasedItems = new List<string>();
    /// <summary>
    /// True between StartYielded and the Update frame that sees the listener initialized or absent.
    /// </summary>
    protected bool waitingForInitialize = false;
    protected bool restored = false;
    /// <summary>
    /// Set by OnIAPRestoreFinished so that the next Update shows the restored-items summary.
    /// </summary>
    protected bool showRestoredInfo = false;
    /// <summary>
    /// Allows one purchase at a time. BuySkuYielded sets it and OnIAPPurchaseResult clears it.
    /// </summary>
    protected bool requestingPurchase = false;
    protected Action<string> purchaseCallback = null;
    /// <summary>
    /// When true, purchaseCallback waits for OnClosePurchasingInfo; otherwise OnPurchasedItem calls
    /// it right after a successful buy.
    /// </summary>
    protected bool purchaseCallbackAfterCloseInfo = false;
    protected string purchasingSku = "";
    /// <summary>
    /// Set when the promotion's promo SKU is bought. Update then hands out the promotion reward
    /// once the info window is closed.
    /// </summary>
    protected bool addFreeBonusItem = false;
    /// <summary>
    /// Number of "any item" credits. Each BuySku call spends one credit and grants the chosen SKU
    /// without charging.
    /// </summary>
    protected int addNextFreeBonusItemsCnt = 0;
    protected bool haveIAPPromotion = false;
    /// <summary>
    /// Holds -1 when the config entry's id is "*"; such promotions are not marked as used per
    /// player.
    /// </summary>
    protected int iapPromotionId = 0;
    protected string iapPromotionPromoSku = "";
    protected string iapPromotionRewardSku = "";
    protected int iapPromotionRewardGold = 0;
    protected DateTime iapPromotionEndTime;
    /// <summary>
    /// These two flags stop a second cloud or promo coroutine from starting while one is still
    /// running.
    /// </summary>
    private bool checkingAddItemsFromCloud = false;
    private bool checkingAddItemsFromPromo = false;

    /// <summary>
    /// One active discount parsed from an IAPDiscountItem config entry; endTime is rechecked each
    /// time the discount is queried.
    /// </summary>
    protected struct DiscountedIAPItem
    {
        public string sku;
        public int discountPercent;
        public DateTime endTime;

        public DiscountedIAPItem(string _sku, int _discountPercent, DateTime _endTime)
        {
            sku = _sku;
            discountPercent = _discountPercent;
            endTime = _endTime;
        }
    };

    protected List<DiscountedIAPItem> discountedIAPItems = new List<DiscountedIAPItem>();

    //___________________________________________________________________________

    public static IAPManager Instance()
    {
        return instance;
    }

    public static void Log(string str)
    {
    }

    //___________________________________________________________________________

    void Awake()
    {
        // The handler is subscribed before the singleton check, so a duplicate also subscribes;
        // its own OnDestroy removes it again.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelLoaded;

        if (instance == null)
        {
            //first time
            instance = this;
        }
        else
        {
            // Destroys the parent when there is one, so the duplicate's whole container goes, not
            // just this component.
            if (transform.parent)
                Destroy(transform.parent.gameObject);
            else
                Destroy(gameObject);

            return;
        }
    }

    //___________________________________________________________________________	

    void OnDestroy()
    {
        // Undoes both subscriptions so a destroyed manager gets no more scene or config events.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelLoaded;

        GameConfig.UnregisterConfigValuesDownloadedCallback(OnGameConfigUpdated);

        if (instance == this)
            instance = null;
    }

    //___________________________________________________________________________

    void OnApplicationQuit()
    {

    }

    //___________________________________________________________________________

    IEnumerator StartYielded()
    {
        // Runs from Start. It configures SteamWWWRequest, waits two frames, creates and inits the
        // listener for real-money platforms, subscribes to config downloads and hides the info
        // window.
        Log("IAP: Start");

        //init SteamWWWRequest
        SteamWWWRequest.gameName = CloudSave_Game.gameID;
        SteamWWWRequest.gameVersion = CloudSave_Game.gameVersion;
        // Uses the translated ISO 639-1 code when a "tISO6391_<code>" key exists; otherwise it
        // falls back to the current language code in lower case.
        SteamWWWRequest.languageCode = Trl.Has("tISO6391_" + Trl.GetCurrentLanguageCode()) ? Trl.Get("tISO6391_" + Trl.GetCurrentLanguageCode()) : Trl.GetCurrentLanguageCode().ToLower();
        SteamWWWRequest.getSkuDescriptionFunc = GetSteamItemDescription;
        SteamWWWRequest.getSkuCategoryFunc = GetSteamItemCategory;

        // Set before the yields, so IsInitializationFinished reports false from here until Update
        // clears the flag.
        waitingForInitialize = true;

        yield return null;
        yield return null;

        // No listener is created in gold mode, which makes Update treat initialization as finished
        // immediately.
        if (!Platform.inappsForGold)
        {
            iapListener = new IAPListener();
            iapListener.Init();
        }

        GameConfig.RegisterConfigValuesDownloadedCallback(OnGameConfigUpdated);

        HideInfoWindow();
    }

    void Start()
    {
        StartCoroutine(StartYielded());
    }

    //___________________________________________________________________________

    void OnLevelLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Promotions and discounts are re-parsed only in base, and pending cloud and promo grants
        // are attempted there. On platforms without manual restore, all known non-consumables are
        // queued again whenever the queue is empty, so IAPSku.OnPurchasedItem re-applies them on
        // each base load.
        if (IsCurrentSceneBase())
        {
            haveIAPPromotion = InitActiveIAPPromotion(out iapPromotionId, out iapPromotionPromoSku, out iapPromotionRewardSku, out iapPromotionRewardGold, out iapPromotionEndTime);
            InitActiveDiscountedItems(discountedIAPItems);

            CheckAddItemsFromCloud();
            CheckAddItemsFromPromo();

            if (!IsManualRestore() && restorePurchasedItems.Count > 0 && currRestoreItems.Count == 0)
                currRestoreItems.AddRange(restorePurchasedItems);
        }
    }

    //___________________________________________________________________________

    void Update()
    {
        // The listener is pumped every frame before its initialization state is read below.
        if (iapListener != null)
            iapListener.Update();

        if (waitingForInitialize)
        {
            // Equivalent to "no listener, or listener initialized". Initialization that fails
            // still ends the wait, but skips the owned-item pass.
            if ((iapListener != null && iapListener.IsInitialized()) || iapListener == null)
            {
                waitingForInitialize = false;

                if (iapListener != null && iapListener.IsInitializedSuccess())
                {
                    // Owned non-consumables go through OnIAPRestored into both lists. They are
                    // actually granted by StepRestorePurchasedItems later in the same Update when
                    // the player is in base.
                    string[] itemsSkuArr = iapListener.GetOwnedNonConsumables();
                    for (int i = 0; i < itemsSkuArr.Length; i++)
                        OnIAPRestored(itemsSkuArr[i], false);

                    UpdateIAPItemsPrices();
                }

                if (iapListener == null || iapListener.IsInitialized())
                    CheckAddItemsFromCloud();
            }
        }

        // One-shot flag: the summary is shown once per finished restore, or a "no items" message
        // when nothing was queued.
        if (showRestoredInfo)
        {
            showRestoredInfo = false;
            if (currRestoreItems.Count > 0)
            {
                ShowRestoredItemsInfo(currRestoreItems);
            }
            else
            {
                ShowInfoWindow(Trl.Get("tIAPManualRestoreMsgNoItems"), true);
            }
        }

        // Draining waits for initialization to end, for no purchase to be pending and for the base
        // scene. Items bought elsewhere stay queued until then.
        if (!waitingForInitialize && currRestoreItems.Count > 0 && !requestingPurchase && IsCurrentSceneBase())
        {
            StepRestorePurchasedItems();
        }

        if (addFreeBonusItem)
        {
            // The reward waits until the window is hidden or missing, so the purchased message is
            // not overwritten.
            if ((!infoWindow || !infoWindow.activeSelf))
            {
                addFreeBonusItem = false;
                if (haveIAPPromotion)
                {
                    // Marking the id as used makes InitActiveIAPPromotion skip this promotion from
                    // then on. Ids of -1 are never marked.
                    if (iapPromotionId >= 0)
                        Player.SetUsedFreeBonusItem(iapPromotionId);

                    // A "*" reward grants no item now; it adds one credit that the next BuySku
                    // spends on whatever SKU the player picks.
                    if (iapPromotionRewardSku == "*")
                    {
                        Log("IAP: Adding next free bonus item id=" + iapPromotionId);

                        addNextFreeBonusItemsCnt++;
                        ShowInfoWindow(Trl.Get("tIAPInfoGetBonusAnyItemNow"), true);
                    }
                    else
                    if (iapPromotionRewardSku.Length > 0)
                    {
                        Log("IAP: Adding free bonus item id=" + iapPromotionId + " sku=" + iapPromotionRewardSku);

                        OnPurchasedItem(iapPromotionRewardSku, false, true);

                        ShowInfoWindow(Trl.GetFormat("tIAPReceivedFreeBonusItem", IAPSku.GetName(iapPromotionRewardSku)), true);
                    }
                    else
                    if (iapPromotionRewardGold > 0)
                    {
                        GoldManager.Add(iapPromotionRewardGold);
                        DevLog.Log("Game: iapPromotionRewardGold->Save");
                        Player.Save();

                        ShowInfoWindow(Trl.GetFormat("tIAPPromoReceivedCash", iapPromotionRewardGold.ToString()), true);
                    }

                    // The promotion is cleared after one reward. It comes back only when a base
                    // scene load or a config download parses it again.
                    haveIAPPromotion = false;
                    iapPromotionId = 0;
                    iapPromotionPromoSku = "";
                    iapPromotionRewardSku = "";
                    iapPromotionRewardGold = 0;

                    // Refreshes prices because the discount or free-credit state shown on buttons
                    // may have changed.
                    UpdateIAPItemsPrices();
                }
            }
        }
    }

    void UpdateIAPItemsPrices()
    {
        // Only buttons that are active in the hierarchy get UpdatePrice.
        IAP_click_Purchase[] itemsArr = FindObjectsOfType(typeof(IAP_click_Purchase)) as IAP_click_Purchase[];
        foreach (IAP_click_Purchase item in itemsArr)
        {
            if (item.gameObject.activeInHierarchy)
                item.UpdatePrice();
        }
    }

    public bool GetActiveIAPPromotion()
    {
        return haveIAPPromotion;
    }

    /// <summary>
    /// Returns the cached promotion as parsed by InitActiveIAPPromotion; the out values are
    /// meaningful only when it returns true.
    /// </summary>
    public bool GetActiveIAPPromotion(out int id, out string promo_sku, out string reward_sku, out int rewardGold, out DateTime endTime)
    {
        id = iapPromotionId;
        promo_sku = iapPromotionPromoSku;
        reward_sku = iapPromotionRewardSku;
        rewardGold = iapPromotionRewardGold;
        endTime = iapPromotionEndTime;

        return haveIAPPromotion;
    }

    /// <summary>
    /// Each IAPPromotion value is "id promoSku reward begin end", split on single spaces. Times use
    /// "_" in place of "T" and get a "Z" appended when missing. The first entry that is inside its
    /// time window and passes the usage and ownership checks wins. Example: "3 promo_sku 500
    /// &lt;begin&gt; &lt;end&gt;" gives id 3 and rewardGold 500 with an empty reward SKU. With "*"
    /// in the id and reward fields, the result is id -1 and reward SKU "*".
    /// </summary>
    bool InitActiveIAPPromotion(out int id, out string promo_sku, out string reward_sku, out int rewardGold, out DateTime endTime)
    {
        id = 0;
        promo_sku = "";
        reward_sku = "";
        rewardGold = 0;
        endTime = DateTime.Now;

        if (Platform.inappsForGold)
            return false;

        string[] configValsArr = GameConfig.GetConfigValues("IAPPromotion");
        for (int i = 0; i < configValsArr.Length; i++)
        {
            // Fewer than five fields are logged and skipped. Repeated spaces produce empty fields
            // that still count toward the five.
            string[] itemArr = configValsArr[i].Split(' ');
            if (itemArr.Length < 5)
            {
                Debug.LogError("Invalid IAPPromotion=" + configValsArr[i]);
                continue;
            }
            try
            {
                string beginTimeStr = itemArr[3].Replace("_", "T");

                // An empty time field throws when its last character is read here. The catch below
                // logs it and moves on to the next entry.
                if (beginTimeStr[beginTimeStr.Length-1] != 'Z')
                    beginTimeStr += "Z";

                // With the trailing "Z" the string is read as UTC and returned as local time, so
                // the comparison with DateTime.Now below is in local time.
                DateTime beginTime = DateTime.Parse(beginTimeStr);

                string endTimeStr = itemArr[4].Replace("_", "T");

                if (endTimeStr[endTimeStr.Length - 1] != 'Z')
                    endTimeStr += "Z";

                DateTime _endTime = DateTime.Parse(endTimeStr);

                if (DateTime.Now > beginTime && DateTime.Now < _endTime)
                {
                    // An id that is not "*" and not an integer ends the whole search with false,
                    // even if later entries would match.
                    if (itemArr[0] == "*")
                        id = -1;
                    else
                    {
                        //first part must be id
                        if (!Int32.TryParse(itemArr[0], out id))
                            return false;
                    }

                    //second part - promo sku
                    promo_sku = itemArr[1];

                    //third part - real sku, or rewardGold if not a valid sku
                    if (!Int32.TryParse(itemArr[2], out rewardGold))
                        reward_sku = itemArr[2];

                    endTime = _endTime;

                    // Each id is granted once per player; Player tracks which ids were already
                    // used.
                    if (id >= 0 && Player.HaveUsedFreeBonusItem(id))
                        continue;

                    IAPSkuItem promo_sku_item = IAPSku.FindItem(promo_sku);
                    // The promo SKU must be known and must not be a non-consumable the player
                    // already owns, or buying it again could not trigger the reward.
                    if (promo_sku_item == null || (!promo_sku_item.consumable && IAPSku.IsNonConsumablePurchased(promo_sku)))
                        continue;

                    // A reward SKU must pass the same checks; gold rewards and "*" rewards skip
                    // this test.
                    if (reward_sku.Length > 0 && reward_sku != "*")
                    {
                        IAPSkuItem reward_sku_item = IAPSku.FindItem(reward_sku);
                        if (reward_sku_item == null || (!reward_sku_item.consumable && IAPSku.IsNonConsumablePurchased(reward_sku)))
                            continue;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception " + e);
            }
        }

        return false;
    }

    /// <summary>
    /// Used by the cloud grant for "*" entries: it adds one free-choice credit and refreshes
    /// buttons so they can show it.
    /// </summary>
    void AddFreeBonusItemFromOtherSource()
    {
        addNextFreeBonusItemsCnt++;
        UpdateIAPItemsPrices();
    }

    public bool IsNextPurchaseFreeBonusItem()
    {
        if (addNextFreeBonusItemsCnt > 0)
            return true;

        return false;
    }

    /// <summary>
    /// Rebuilds the list from IAPDiscountItem values of the form "sku percent begin end", with
    /// times in the same format as promotions. Unknown SKUs and non-integer percents are logged and
    /// skipped. Only entries inside their time window are kept. No try/catch surrounds
    /// DateTime.Parse here, so a time it rejects throws out of the method and keeps the entries
    /// added so far. Returns whether any discount is active.
    /// </summary>
    bool InitActiveDiscountedItems(List<DiscountedIAPItem> items)
    {
        items.Clear();

        if (Platform.inappsForGold)
            return false;

        string[] configValsArr = GameConfig.GetConfigValues("IAPDiscountItem");
        for (int i = 0; i < configValsArr.Length; i++)
        {
            string[] itemArr = configValsArr[i].Split(' ');
            if (itemArr.Length < 4)
                continue;

            string _sku = itemArr[0];
            if (IAPSku.FindItem(_sku) == null)
            {
                Debug.LogError("Invalid sku " + _sku);
                continue;
            }
            int discountPercent;
            if (!Int32.TryParse(itemArr[1], out discountPercent))
            {
                Debug.LogError("Invalid discountPercent " + itemArr[1]);
                continue;
            }

            string beginTimeStr = itemArr[2].Replace("_", "T");
            if (beginTimeStr[beginTimeStr.Length-1] != 'Z')
                    beginTimeStr += "Z";

            DateTime beginTime = DateTime.Parse(beginTimeStr);

            string endTimeStr = itemArr[3].Replace("_", "T");
            if (endTimeStr[endTimeStr.Length-1] != 'Z')
                    endTimeStr += "Z";

            DateTime endTime = DateTime.Parse(endTimeStr);

            if (DateTime.Now > beginTime && DateTime.Now < endTime)
                items.Add(new DiscountedIAPItem(_sku, discountPercent, endTime));
        }

        return items.Count > 0;
    }

    /// <summary>
    /// Only the first entry with a matching SKU is considered. The break stops the search even when
    /// that entry is expired or the item is already owned.
    /// </summary>
    public bool IsDiscountedSku(string sku, out int percent)
    {
        percent = 0;

        if (Platform.inappsForGold)
            return false;

        for (int i = 0; i < discountedIAPItems.Count; i++)
        {
            if (discountedIAPItems[i].sku == sku)
            {
                // A discount applies to consumables, and to non-consumables only while they are
                // not owned.
                if (IAPSku.IsConsumable(discountedIAPItems[i].sku) || !IAPSku.IsNonConsumablePurchased(discountedIAPItems[i].sku))
                {
                    if (DateTime.Now < discountedIAPItems[i].endTime)
                    {
                        percent = discountedIAPItems[i].discountPercent;
                        return true;
                    }
                }
                break;
            }
        }

        return false;
    }

    public bool IsDiscountedSku(string sku)
    {
        int percent;
        return IsDiscountedSku(sku, out percent);
    }

    /// <summary>
    /// Returns the first list entry that still applies, in config order, with the same ownership
    /// and expiry checks as IsDiscountedSku.
    /// </summary>
    public bool GetFirstAvailableDiscountedSku(out string sku, out int discountPercent)
    {
        sku = "";
        discountPercent = 0;

        if (Platform.inappsForGold)
            return false;

        for (int i = 0; i < discountedIAPItems.Count; i++)
        {
            if (IAPSku.IsConsumable(discountedIAPItems[i].sku) || !IAPSku.IsNonConsumablePurchased(discountedIAPItems[i].sku))
            {
                if (DateTime.Now < discountedIAPItems[i].endTime)
                {
                    sku = discountedIAPItems[i].sku;
                    discountPercent = discountedIAPItems[i].discountPercent;
                    return true;
                }
            }
        }

        return false;
    }

    public string GetFirstAvailableDiscountedSku()
    {
        string sku;
        int discountPercent;

        if (GetFirstAvailableDiscountedSku(out sku, out discountPercent))
            return sku;

        return "";
    }

    /// <summary>
    /// These platforms restore only when the player asks. Others re-queue known items on each base
    /// load, see OnLevelLoaded.
    /// </summary>
    bool IsManualRestore()
    {
        if (Platform.iOS || Platform.steam || Platform.macOsStandalone)
            return true;

        return false;
    }

    string GetSteamItemDescription(string sku)
    {
        return IAPSku.GetName(sku);
    }

    string GetSteamItemCategory(string sku)
    {
        return "items";
    }

    /// <summary>
    /// Setting restored hides the manual-restore button even before the store finishes.
    /// </summary>
    public void OnManualRestore()
    {
        RestoreItems();
        restored = true;
    }

    public bool CanShowManualRestoreButton()
    {
        // The button is offered once, after successful initialization, on manual-restore
        // platforms.
        if (!waitingForInitialize && !restored && iapListener != null && iapListener.IsInitializedSuccess() && IsManualRestore())
            return true;

        return false;
    }

    public bool IsInitializationFinished()
    {
        if (!waitingForInitialize)
            return true;

        return false;
    }

    public bool IsInitializationFinishedValid()
    {
        // Gold mode counts as valid once the wait is over; the store path also needs a successful
        // listener init.
        if (IsInitializationFinished() && (iapListener == null || iapListener.IsInitializedSuccess()))
            return true;

        return false;
    }

    bool IsRequestingPurchase()
    {
        return requestingPurchase;
    }

    //SKU is product name from list on google/apple shop
    public void BuySku(string sku)
    {
        BuySku(sku, null, false);
    }

    /// <summary>
    /// Returns at once; the purchase runs as a coroutine and its result arrives later through
    /// OnIAPPurchaseResult.
    /// </summary>
    public void BuySku(string sku, Action<string> _purchaseCallback, bool callbackAfterClosePurchaseInfo = false)
    {
        StartCoroutine(BuySkuYielded(sku, _purchaseCallback, callbackAfterClosePurchaseInfo));
    }

    /// <summary>
    /// Order matters. Calls made while a purchase is pending, or for unknown SKUs, are dropped. A
    /// frame passes, then the Steam overlay is checked. Free credits are spent before the
    /// initialization check, so they work even if the store failed. Only then is the purchase state
    /// stored. Gold mode pays and reports in the same call; otherwise a non-closable "purchasing"
    /// window is shown and the listener is asked to buy.
    /// </summary>
    IEnumerator BuySkuYielded(string sku, Action<string> _purchaseCallback, bool callbackAfterClosePurchaseInfo)
    {
        if (requestingPurchase)
            yield break;

        if (IAPSku.FindItem(sku) == null)
            yield break;

        yield return null;

        if (SteamManager.Initialized && !Steamworks.SteamUtils.IsOverlayEnabled())
        {
            ShowSteamOverlayDisabledInfo();
            yield break;
        }

        if (addNextFreeBonusItemsCnt > 0)
        {
            // The credit is spent and the item granted as a bonus; requestingPurchase is never set
            // on this path.
            addNextFreeBonusItemsCnt--;
            Log("IAP -> addNextFreeBonusItemsCnt " + sku);
            OnPurchasedItem(sku, false, true);
            ShowInfoWindow(Trl.GetFormat("tIAPInfoChosenBonusAnyItem", IAPSku.GetName(sku)), true);
            UpdateIAPItemsPrices();
            yield break;
        }

        if (!Platform.inappsForGold && !IsInitializationFinishedValid())
        {
            ShowInfoWindow(Trl.Get("tIAPNotInitializedProperly"), true);
            yield break;
        }

        Log("IAP: Buy " + sku);

        requestingPurchase = true;
        purchaseCallback = _purchaseCallback;
        purchaseCallbackAfterCloseInfo = callbackAfterClosePurchaseInfo;

        purchasingSku = sku;

        if (Platform.inappsForGold)
        {
            // The cost comes from GetInAppsForGoldUnitsPrice, so it includes any active discount
            // and the rounding there.
            Int32 goldCost = GetInAppsForGoldUnitsPrice(sku);

            Boolean succeeded = false;

            // Payment is attempted only when the balance covers the cost; otherwise the result is
            // reported as a failure.
            if (GoldManager.Get() >= goldCost)
            {
                succeeded = true;

                GoldManager.TryToPay(goldCost);
            }

            OnIAPPurchaseResult(sku, succeeded);

            yield break;
        }

        ShowPurchasingInfo(sku);

        if (iapListener == null)
            yield break;

        iapListener.PurchaseSku(sku);
    }

    /// <summary>
    /// Does nothing when the window or the UI camera is missing. The window is moved to the camera
    /// position, 0.3 units further along world z, so it appears in front of the view.
    /// </summary>
    void ShowInfoWindow(string text, bool closeButton)
    {
        if (infoWindow && MUI_Input.GetCamera())
        {
            infoWindowText.text = text;
            infoWindow.SetActive(true);

            infoWindow.gameObject.transform.position = MUI_Input.GetCamera().gameObject.transform.position;

            Vector3 position = infoWindow.gameObject.transform.position;
            position.z += 0.3f;
            infoWindow.gameObject.transform.position = position;

            infoWindowButtonClose.SetActive(closeButton);

            // Lets any component on the text object react to the new text; no receiver is
            // required.
            infoWindowText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        }
    }

    public bool IsShowingInfoWindow()
    {
        if (infoWindow && infoWindow.activeSelf)
            return true;

        return false;
    }

    void ShowPurchasingInfo(string sku)
    {
        ShowInfoWindow(Trl.GetFormat("tIAPurchasingInfo", IAPSku.GetName(sku)), false);
    }

    void ShowPurchasedInfo(string sku)
    {
        ShowInfoWindow(Trl.GetFormat("tIAPurchasedInfo", IAPSku.GetName(sku)), true);
    }

    void ShowSteamOverlayDisabledInfo()
    {
        ShowInfoWindow(Trl.Get("tIAPSteamOverlayDisabledCannotPurchaseInfo"), true);
    }

    void ShowRestoringPurchasesInfo()
    {
        ShowInfoWindow(Trl.Get("tIAPRestoringPurchasesInfo"), false);
    }

    /// <summary>
    /// Calls the deferred callback once with the SKU being bought, then clears it so it cannot fire
    /// again.
    /// </summary>
    void OnClosePurchasingInfo()
    {
        if (purchaseCallback != null && purchaseCallbackAfterCloseInfo)
        {
            purchaseCallback(purchasingSku);
            purchaseCallback = null;
            purchaseCallbackAfterCloseInfo = false;
        }
    }

    void HideInfoWindow()
    {
        if (infoWindow)
            infoWindow.SetActive(false);
    }

    void ShowRestoredItemsInfo(List<string> restoredItems)
    {
        StartCoroutine(ShowRestoredItemsInfoYielded(restoredItems));
    }

    /// <summary>
    /// Copies the list first, so the caller's list can be cleared while paging. Names are shown
    /// four per page with "..." when more remain. Between pages it polls every 0.05 seconds until
    /// the player closes the window. Example: nine SKUs give pages of 4, 4 and 1, and the last page
    /// is shown without waiting.
    /// </summary>
    IEnumerator ShowRestoredItemsInfoYielded(List<string> restoredItems)
    {
        List<string> items = new List<string>();
        for (int i = 0; i < restoredItems.Count; i++)
            items.Add(restoredItems[i]);

        while (items.Count > 0)
        {
            string str = Trl.Get("tIAPManualRestoreMsgRestoredItems");
            for (int i = 0; (items.Count > 0 && i<4); i++)
            {
                str += "\n   " + IAPSku.GetName(items[0]);
                items.RemoveAt(0);
            }
            if (items.Count > 0)
                str += "\n   ...";

            ShowInfoWindow(str, true);

            if (items.Count <= 0)
                break;

            while (infoWindow.activeSelf)
            {
                DateTime nextWait = DateTime.Now.AddSeconds(0.05f);
                while (DateTime.Now < nextWait)
                    yield return null;
            }
        }
    }

    /// <summary>
    /// iapBuy marks a real store or gold purchase, and otherAdd marks a grant from bonus credits,
    /// cloud or promo codes. Restores pass false for both.
    /// </summary>
    void OnPurchasedItem(string sku, bool iapBuy, bool otherAdd)
    {
        Log("IAP: OnPurchasedItem " + sku);

        IAPSkuItem skuItem = IAPSku.FindItem(sku);
        if (skuItem != null)
        {
            if (iapBuy)
            {
                // Logged before the base check, so a purchase made outside base is logged once.
                // Its later grant from the queue passes iapBuy false.
                Player.AddInAppPurchaseLog(sku);
            }

            if (!skuItem.consumable)
            {
                //add sku to restore purchased items
                int i = 0;
                // Linear search keeps restorePurchasedItems free of duplicates.
                for (; i < restorePurchasedItems.Count; i++)
                {
                    if (restorePurchasedItems[i] == sku)
                        break;
                }
                if (i >= restorePurchasedItems.Count)
                    restorePurchasedItems.Add(sku);
            }

            // Outside base the grant is deferred. This early return also skips the callback, the
            // purchased message and the promotion check below.
            if (!IsCurrentSceneBase())
            {
                Log("IAP: OnPurchasedItem " + sku + " -> !InBase -> add to currRestoreItems");
                //other scene -> add to current items for restore
                currRestoreItems.Add(sku);
                return;
            }

            IAPSku.OnPurchasedItem(skuItem, iapBuy, otherAdd);
        }
        else
        {
            Debug.LogError("OnPurchasedItem - not found sku");
        }

        if (iapBuy)
        {
            if (purchaseCallback != null && !purchaseCallbackAfterCloseInfo)
            {
                purchaseCallback(sku);
                purchaseCallback = null;
                purchaseCallbackAfterCloseInfo = false;
            }

            ShowPurchasedInfo(sku);

            // Buying the promoted SKU arms the reward that Update hands out after the window
            // closes.
            if (haveIAPPromotion && sku == iapPromotionPromoSku)
            {
                addFreeBonusItem = true;
            }
        }
        else
            purchaseCallback = null;
    }

    /// <summary>
    /// Update calls this only in base, so OnPurchasedItem applies each SKU directly and does not
    /// append to the list being iterated. Unknown SKUs are dropped when the list is cleared.
    /// </summary>
    void StepRestorePurchasedItems()
    {
        if (currRestoreItems.Count == 0)
            return;

        for (int i = 0; i < currRestoreItems.Count; i++)
        {
            string sku = currRestoreItems[i];
            if (IAPSku.FindItem(sku) != null)
            {
                Log("IAP: StepRestorePurchasedItems -> purchasing " + sku);
                OnPurchasedItem(sku, false, false);
            }
        }
        currRestoreItems.Clear();
    }

    /// <summary>
    /// Grants a known SKU as an external addition; unknown SKUs are only logged.
    /// </summary>
    public void AddSkuFromOtherSource(string sku)
    {
        Log("IAP: AddSkuFromOtherSource " + sku);
        IAPSkuItem skuItem = IAPSku.FindItem(sku);
        if (skuItem == null)
        {
            Log("IAP: AddSkuFromOtherSource - not found " + sku);
            return;
        }
        OnPurchasedItem(skuItem.sku, false, true);
    }

    void CheckAddItemsFromCloud()
    {
        StartCoroutine(CheckAddItemsFromCloudYielded());
    }

    bool IsCurrentSceneBase()
    {
        return Player.IsInBase();
    }

    /// <summary>
    /// add_sku_items is a semicolon-separated SKU list; an optional "(prize)" prefix is removed
    /// ignoring case, and "*" means one free-choice credit. Example: "(prize)pack_a; *" grants
    /// pack_a and one credit. The coroutine waits 3 seconds, then until no fade, message box,
    /// dialogue or base window is open, and it re-checks the base scene before granting anything.
    /// </summary>
    IEnumerator CheckAddItemsFromCloudYielded()
    {
        if (checkingAddItemsFromCloud)
            yield break;

        if (CloudSave_UserSession.add_sku_items.Length == 0)
            yield break;
        if (iapListener != null && !iapListener.IsInitialized())
            yield break;
        if (!IsCurrentSceneBase())
            yield break;

        checkingAddItemsFromCloud = true;

        yield return new WaitForSeconds(3.0f);

        while (Fade.IsFadingIn() || MessageBox.IsOpen() || Dialogue.IsVisible() || BaseMenu.IsOpenedAnyBaseWindow())
        {
            yield return new WaitForSeconds(0.5f);
        }

        if (!IsCurrentSceneBase())
        {
            checkingAddItemsFromCloud = false;
            yield break;
        }

        int i;

        string[] itemsSkuArr = CloudSave_UserSession.add_sku_items.Split(";"[0]);
        string str = "";
        bool gotAny = false;
        bool hasDevParts = false;
        for (i = 0; i < itemsSkuArr.Length; i++)
        {
            itemsSkuArr[i] = itemsSkuArr[i].Trim();

            if (itemsSkuArr[i].StartsWith("(prize)", StringComparison.InvariantCultureIgnoreCase))
                itemsSkuArr[i] = itemsSkuArr[i].Substring("(prize)".Length);

            // When any ship-parts SKU is present and the current station has no buildable modules,
            // nothing is granted. The string is kept, so a later call can retry.
            if (IAPSku.IsShipParts(itemsSkuArr[i]) && !DeleteOnNonPlayerStation.IsCurrentPlayerStationWithBuildableModules())
            {
                hasDevParts = true;
                break;
            }

        }

        // Clears the busy flag when giving up; otherwise it stays set until the grant finishes.
        checkingAddItemsFromCloud = !hasDevParts;
        if (hasDevParts)
            yield break;

        // The entries are trimmed and stripped again here because the first loop may have stopped
        // early.
        for (i = 0; i < itemsSkuArr.Length; i++)
        {
            itemsSkuArr[i] = itemsSkuArr[i].Trim();

            if (itemsSkuArr[i].StartsWith("(prize)", StringComparison.InvariantCultureIgnoreCase))
                itemsSkuArr[i] = itemsSkuArr[i].Substring("(prize)".Length);

            str += "\n";

            if (itemsSkuArr[i] == "*")
            {
                str += Trl.Get("tCloudAnyPremiumItemName");
                gotAny = true;

                AddFreeBonusItemFromOtherSource();
            }
            else
            {
                AddSkuFromOtherSource(itemsSkuArr[i]);
                str += IAPSku.GetName(itemsSkuArr[i]);
            }
        }
        // The header is prepended after all names are collected, one name per line.
        str = Trl.Get("tInfoRestoredSkuItemsFromCloud") + str;
        if (gotAny)
        {
            str += "\n";
            str += Trl.Get("tCloudConsumeAnyPremiumItemMessage");
        }

        // Both the local string and the server copy are cleared, so the same items are not granted
        // again on the next base load.
        CloudSave_UserSession.add_sku_items = "";

        ServerWWW.ResetAddSkuItems();

        ShowInfoWindow(str, true);

        checkingAddItemsFromCloud = false;
    }

    void CheckAddItemsFromPromo()
    {
        StartCoroutine(CheckAddItemsFromPromoYielded());
    }

    /// <summary>
    /// Entries are walked from the end, so RemovePromoSku(i) does not shift entries not yet
    /// visited. Unknown SKUs are removed without a grant.
    /// </summary>
    IEnumerator CheckAddItemsFromPromoYielded()
    {
        if (checkingAddItemsFromPromo)
            yield break;

        if (Player.GetAddPromoSku().Count == 0)
            yield break;
        if (iapListener != null && !iapListener.IsInitialized())
            yield break;
        if (!IsCurrentSceneBase())
            yield break;

        checkingAddItemsFromPromo = true;

        for (int i = Player.GetAddPromoSku().Count - 1; i >= 0; i--)
        {
            IAPSkuItem skuItem = IAPSku.FindItem(Player.GetAddPromoSku()[i]);
            if (skuItem == null)
            {
                Player.RemovePromoSku(i);
                continue;
            }

            AddSkuFromOtherSource(skuItem.sku);
            Player.RemovePromoSku(i);
            Debug.Log("used promo code " + skuItem.sku);
        }

        checkingAddItemsFromPromo = false;
    }

    /// <summary>
    /// Same re-parse as on base load. Outside base the cached promotion stays until the next base
    /// scene.
    /// </summary>
    void OnGameConfigUpdated()
    {
        if (IsCurrentSceneBase())
        {
            haveIAPPromotion = InitActiveIAPPromotion(out iapPromotionId, out iapPromotionPromoSku, out iapPromotionRewardSku, out iapPromotionRewardGold, out iapPromotionEndTime);
            InitActiveDiscountedItems(discountedIAPItems);
        }
    }

    /// <summary>
    /// An unknown SKU costs exactly the ratio. Otherwise the discounted price times the ratio is
    /// rounded to hundreds, going up only when the remainder is at least 10. With a ratio of 100:
    /// 4.99 gives about 499, which becomes 500, and 2.05 gives about 205, which becomes 200.
    /// </summary>
    public int GetInAppsForGoldUnitsPrice(string sku)
    {
        IAPSkuItem info = IAPSku.FindItem(sku);
        int iprice = IAPSku.inappForGoldRatio;
        if (info != null)
        {
            iprice = (int)(GetEditorPrice(sku) * IAPSku.inappForGoldRatio);

            //round to hundreds
            iprice = (((((iprice) + 90) / 100)) * 100);
        }
        return iprice;
    }

    //SKU is product name from list on google/apple shop
    public float GetEditorPrice(string sku)
    {
        // Reads the catalog price after removing "$", using the invariant culture. Text that does
        // not parse counts as 1.0. An active discount is applied and the result cut down to cents:
        // 4.99 at 25% gives 3.7425, which becomes 3.74.
        if (IAPSku.FindItem(sku) == null)
            return 0.0f;

        IAPSkuItem skuItem = IAPSku.FindItem(sku);
        string priceStr = skuItem.price.Replace("$", "");
        float price;

        if (!float.TryParse(priceStr, NumberStyles.Any, CultureInfo.InvariantCulture, out price))
            price = 1.0f;  //1$ by default

        int discountPercent;
        if (IsDiscountedSku(sku, out discountPercent))
        {
            price = price * (100 - discountPercent) / 100f;
            price = ((int)(price * 100)) / 100f;
        }

        return price;
    }

    //SKU is product name from list on google/apple shop
    //Returns price string
    public string GetRealPriceInfo(string sku)
    {
        // Gold mode shows the credit cost followed by the currency letter. Otherwise it shows the
        // store's localized price text, or "" when there is no listener or no price.
        if (Platform.inappsForGold)
            return GetInAppsForGoldUnitsPrice(sku) + Trl.credits_letter;

        if (iapListener == null)
            return "";

        string price = iapListener.GetRealPrice(sku);
        if (price == null)
            price = "";
        return price;
    }

    /// <summary>
    /// The "restoring" window cannot be closed and is shown only on manual-restore platforms.
    /// OnIAPRestoreFinished hides it.
    /// </summary>
    void RestoreItems()
    {
        Log("IAP: RestoreItems");
        if (iapListener == null)
            return;

        if (IsManualRestore())
            ShowRestoringPurchasesInfo();

        iapListener.RestorePurchases();
    }

    //-------- iap callbacks --------

    public void OnIAPRestoreFinished()
    {
        // Restored items have already been queued through OnIAPRestored; on manual-restore
        // platforms the summary is shown on the next Update.
        Log("IAP: OnIAPRestoreFinished");
        restored = true;
        if (IsManualRestore())
        {
            HideInfoWindow();
            showRestoredInfo = true;
        }
    }

    /// <summary>
    /// Adds the SKU to both lists, skipping duplicates. The actual grant happens later in
    /// StepRestorePurchasedItems, once in base.
    /// </summary>
    public void OnIAPRestored(string sku, bool fromPurchase)
    {
        Log("IAP: OnIAPRestored: " + sku + " (from purchase: " + fromPurchase + ")");

        int i;
        if (restorePurchasedItems != null)
        {
            i = 0;
            for (; i < restorePurchasedItems.Count; i++)
            {
                if (restorePurchasedItems[i] == sku)
                    break;
            }
            if (i >= restorePurchasedItems.Count)
                restorePurchasedItems.Add(sku);
        }

        if (currRestoreItems != null)
        {
            i = 0;
            for (; i < currRestoreItems.Count; i++)
            {
                if (currRestoreItems[i] == sku)
                    break;
            }
            if (i >= currRestoreItems.Count)
                currRestoreItems.Add(sku);
        }
    }

    /// <summary>
    /// Success grants through OnPurchasedItem as a real buy. Failure hides the purchasing window
    /// and drops the callback. Either way the purchase lock is released, so BuySku works again.
    /// </summary>
    public void OnIAPPurchaseResult(string sku, bool succeeded)
    {
        Log("IAP: OnIAPPurchaseResult: " + sku + " succeeded: " + succeeded);

        if (succeeded)
        {
            OnPurchasedItem(sku, true, false);
        }
        else
        {
            HideInfoWindow();

            purchaseCallback = null;
        }

        requestingPurchase = false;
    }
}
