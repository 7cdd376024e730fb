using System;
using CodeStage.AntiCheat.ObscuredTypes;
using SpaceCommander.GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameTests.MuiTests;

namespace GameTests
{
	// premium shop, store connection, purchase button, ads for credits, daily reward, games promotion.
	public class ShopTests
	{
		/// <summary>
		/// The manager is looked up by name and reached only through reflection and SendMessage, so
		/// a renamed class or method breaks these tests, not the build.
		/// </summary>
		static readonly Type managerType = Type.GetType("IAPManager, Assembly-CSharp");

		// A player with no purchases, docked in a base (purchases are granted in the base), and the IAP manager of the base scene.
		static Component StartShop()
		{
			BillingStandIn.Reset();
			Player.DeleteAllSaves(false);
			Player.Init();
			// Purchases are granted only while an IsDocked object exists (see
			// PurchaseOutsideBaseIsGrantedInBase).
			new GameObject("Hangar").AddComponent<IsDocked>();
			Component manager = new GameObject("IAPManager").AddComponent(managerType);
			// the store connects in the background (as Unity Gaming Services do): run frames until it tells prices
			DateTime until = DateTime.Now.AddSeconds(2);
			do EngineHost.RunFrames(1);
			while (!Platform.inappsForGold && Price(manager, IAPSku.sku_spacecommander_cash_1) == "" && DateTime.Now < until);
			return manager;
		}

		/// <summary>
		/// Returns "" until the store has sent prices.
		/// </summary>
		static string Price(Component manager, string sku) => (string)managerType.GetMethod("GetRealPriceInfo").Invoke(manager, new object[] { sku });

		static void Buy(Component manager, string sku)
		{
			manager.SendMessage("BuySku", sku);
			EngineHost.RunFrames(3);
		}

		// the shop window lists a category's items; a purchase the store approves grants exactly that item and it is saved.
		[Fact]
		public void PremiumShopListsCategoryAndGrantsApprovedPurchase()
		{
			TestWorld.Fresh();
			Component manager = StartShop();
			GameObject window = new GameObject("IAPShopWindow");
			// The window stays inactive until its template and category buttons are set, because
			// Unity runs Awake and OnEnable only when it is activated again.
			window.SetActive(false);
			GameObject list = new GameObject("List");
			list.transform.parent = window.transform;
			GameObject template = new GameObject("Item");
			template.transform.parent = list.transform;
			AddPurchaseButton(template);
			IAPShopWindow shop = window.AddComponent<IAPShopWindow>();
			shop.itemTemplate = template;
			// The assertions below expect the cashAndWares button at index 3.
			shop.categoryButtons = new GameObject[6];
			for (int i = 0; i < 6; i++) shop.categoryButtons[i] = new GameObject("Category" + i);
			window.SetActive(true);

			window.SendMessage("OnSelectCategory", (int)IAPShopWindow.eCategory.cashAndWares);
			Assert.Equal(8, list.transform.childCount);	// template + 5 credit packs + 2 ship-part packs
			Assert.True(shop.categoryButtons[3].activeSelf);	// the chosen category's button is lit
			Assert.False(shop.categoryButtons[2].activeSelf);

			BillingStandIn.ApproveNextPurchase(IAPSku.sku_spacecommander_cash_3);
			Buy(manager, IAPSku.sku_spacecommander_cash_3);
			// The cash_3 pack grants 6000 credits.
			Assert.Equal(6000, GoldManager.Get());
			Assert.False(IAPSku.IsNonConsumablePurchased(IAPSku.sku_spacecommander_customization));
			// Reloading shows that the credits were saved, not only held in memory.
			Player.Init();	// read back from the save
			Assert.Equal(6000, GoldManager.Get());
		}

		// each kind of item grants its own thing: customization, a premium ship, the full pack (all ships, credits, customization).
		[Fact]
		public void ApprovedPurchasesGrantCustomizationShipAndFullPack()
		{
			TestWorld.Fresh();
			Component manager = StartShop();
			BillingStandIn.ApproveNextPurchase(IAPSku.sku_spacecommander_customization);
			Buy(manager, IAPSku.sku_spacecommander_customization);
			Assert.True(Player.HasCustomization());
			Assert.False(IAPSku.IsNonConsumablePurchased(IAPSku.sku_spacecommander_ship_02));

			BillingStandIn.ApproveNextPurchase(IAPSku.sku_spacecommander_ship_02);
			Buy(manager, IAPSku.sku_spacecommander_ship_02);
			Assert.True(IAPSku.IsNonConsumablePurchased(IAPSku.sku_spacecommander_ship_02));
			Assert.False(IAPSku.IsNonConsumablePurchased(IAPSku.sku_spacecommander_full_pack));
			// A premium ship brings no credits.
			Assert.Equal(0, GoldManager.Get());

			BillingStandIn.ApproveNextPurchase(IAPSku.sku_spacecommander_full_pack);
			Buy(manager, IAPSku.sku_spacecommander_full_pack);
			Assert.True(IAPSku.IsNonConsumablePurchased(IAPSku.sku_spacecommander_full_pack));
			Assert.True(IAPSku.IsNonConsumablePurchased(IAPSku.sku_spacecommander_ship_07));
			// The full pack brings 50000 credits and includes ship_07 as well as ship_02.
			Assert.Equal(50000, GoldManager.Get());
		}

		// the store answers unpaid: prices come from it, a purchase fails and grants nothing, a restore finds nothing owned.
		[Fact]
		public void UnpaidStoreGrantsNothingAndRestoreFindsNothing()
		{
			TestWorld.Fresh();
			Component manager = StartShop();

			// Neither purchase is approved, so both fail.
			Buy(manager, IAPSku.sku_spacecommander_customization);
			Buy(manager, IAPSku.sku_spacecommander_cash_1);
			Assert.False(Player.HasCustomization());
			Assert.Equal(0, GoldManager.Get());

			manager.SendMessage("OnManualRestore");
			EngineHost.RunFrames(3);
			Assert.False(Player.HasCustomization());
			Assert.False(IAPSku.IsNonConsumablePurchased(IAPSku.sku_spacecommander_ship_01));
			Assert.Equal(0, GoldManager.Get());
		}

		// An unknown item is refused before anything is asked of the store.
		[Fact]
		public void UnknownSkuIsNotBought()
		{
			TestWorld.Fresh();
			Component manager = StartShop();
			BillingStandIn.ApproveNextPurchase("sku_spacecommander_cash_9");
			Buy(manager, "sku_spacecommander_cash_9");
			// An empty sku is refused as well.
			Buy(manager, "");
			Assert.Equal(0, GoldManager.Get());
			Assert.False(IAPSku.IsNonConsumablePurchased("sku_spacecommander_cash_9"));
		}

		// Outside the base an approved purchase waits and is granted on the next base visit.
		[Fact]
		public void PurchaseOutsideBaseIsGrantedInBase()
		{
			TestWorld.Fresh();
			Component manager = StartShop();
			// DestroyImmediate removes the docked marker within this frame, before Buy runs.
			UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<IsDocked>().gameObject);
			BillingStandIn.ApproveNextPurchase(IAPSku.sku_spacecommander_cash_1);
			Buy(manager, IAPSku.sku_spacecommander_cash_1);
			Assert.Equal(0, GoldManager.Get());

			new GameObject("Hangar").AddComponent<IsDocked>();
			// Two frames let the base check find the waiting purchase.
			EngineHost.RunFrames(2);
			Assert.Equal(1000, GoldManager.Get());
		}

		// In-game-credits mode (Platform.inappsForGold): items are paid with credits (USD price x 2000, rounded to hundreds), refused when short.
		[Fact]
		public void InappsForGoldPaysWithCreditsAndRefusesWhenShort()
		{
			TestWorld.Fresh();
			// The flag is set before StartShop, so the shop starts in credits mode. The finally
			// block resets it even when an assertion throws.
			Platform.inappsForGold = true;
			try
			{
				Component manager = StartShop();
				GoldManager.Add(3000);
				// With only 3000 credits the purchase is refused and nothing is taken.
				Buy(manager, IAPSku.sku_spacecommander_cash_2);	// costs 4000
				Assert.Equal(3000, GoldManager.Get());

				GoldManager.Add(2000);
				Buy(manager, IAPSku.sku_spacecommander_cash_2);
				// 5000 held, minus the 4000 price, plus the 3000 the cash_2 pack grants, leaves
				// 4000.
				Assert.Equal(5000 - 4000 + 3000, GoldManager.Get());
			}
			finally
			{
				Platform.inappsForGold = false;
			}
		}

		static IAP_click_Purchase AddPurchaseButton(GameObject item)
		{
			// The component's fields are filled while the object is inactive, so its Awake and
			// OnEnable see them. The object's earlier active state is then put back.
			bool active = item.activeSelf;
			item.SetActive(false);
			IAP_click_Purchase button = item.AddComponent<IAP_click_Purchase>();
			button.sku = IAP_click_Purchase.editorEmptySku;
			button.showObjectsIfUnprofitable = new GameObject[0];
			button.hideObjectsIfPurchased = new GameObject[0];
			// One object, so tests can check that it is shown once the item is owned.
			button.showObjectsIfPurchased = new GameObject[] { new GameObject("Owned") };
			button.disableClickObjects = new GameObject[0];
			button.callbackAfterPurchaseObjects = new GameObject[0];
			button.setNameText = new GameObject("Name").AddComponent<TextMesh>();
			button.setPriceText = new GameObject("Price").AddComponent<TextMesh>();
			button.setPurchasedTextOnPrice = true;
			item.SetActive(active);
			return button;
		}

		// the purchase button shows name and store price, its click buys, an owned item is marked as purchased.
		[Fact]
		public void PurchaseButtonShowsPriceBuysAndMarksOwned()
		{
			TestWorld.Fresh();
			StartShop();
			GameObject item = new GameObject("Item");
			IAP_click_Purchase button = AddPurchaseButton(item);
			button.SetSku(IAPSku.sku_spacecommander_customization);
			// One frame lets the button read the store price.
			EngineHost.RunFrames(1);
			Assert.Equal("$0.99", button.setPriceText.text);
			Assert.False(button.showObjectsIfPurchased[0].activeSelf);

			BillingStandIn.ApproveNextPurchase(IAPSku.sku_spacecommander_customization);
			item.SendMessage("Click");
			EngineHost.RunFrames(3);
			Assert.True(Player.HasCustomization());
			Assert.True(button.showObjectsIfPurchased[0].activeSelf);
			Assert.Equal("Purchased", button.setPriceText.text);
		}

		// IAP UI is hidden when the build does not use in-app purchases.
		[Fact]
		public void InAppUiHiddenWhenNotUsingInApps()
		{
			TestWorld.Fresh();
			// useIAP is false before the component is added, and no frame runs before the assert,
			// so hiding must happen when the component starts.
			Platform.useIAP = false;
			try
			{
				GameObject shown = new GameObject("Buy");
				shown.AddComponent<ShowWhenUsingInApps>();
				Assert.False(shown.activeSelf);
			}
			finally
			{
				Platform.useIAP = true;
			}
		}

		// no ad is available: the rewarded video opens the fallback window and grants no credits.
		[Fact]
		public void RewardedVideoWithoutAdGrantsNothing()
		{
			TestWorld.Fresh();
			Player.DeleteAllSaves(false);
			Player.Init();
			GameObject holder = new GameObject("RewardedVideo");
			RewardedVideo video = holder.AddComponent<RewardedVideo>();
			video.windowToShowAfterWideo = new GameObject("Inbox");
			video.windowToShowAfterWideo.SetActive(false);
			// The credits offered per video must lie between 80 and 140.
			Assert.InRange(RewardedVideo.GetCredits(), 80, 140);

			RewardedVideo.ShowAds();
			EngineHost.RunFrames(2);
			Assert.False(RewardedVideo.IsReady());
			Assert.True(video.windowToShowAfterWideo.activeSelf);
			Assert.Equal(0, GoldManager.Get());
		}

		// the rewarded interstitial's window as MUI_click_LoadScene_Fade asks for it on return to base, started
		internal static ShowRewardedInterstitialAd StartRewardedInterstitial()
		{
			GameObject holder = new GameObject("RI");
			holder.SetActive(false);
			ShowRewardedInterstitialAd ad = holder.AddComponent<ShowRewardedInterstitialAd>();
			ad.wnd = new GameObject("Window");
			ad.wnd.SetActive(false);
			ad.textReward = new GameObject("Reward").AddComponent<TextMesh>();
			ad.textCountdown = new GameObject("Countdown").AddComponent<TextMesh>();
			ad.buttonSkip = new GameObject("Skip");
			ad.buttonClose = new GameObject("Close");
			// This asks for the window in the same way as a return to base does. Two frames then
			// open it and start the countdown.
			ShowRewardedInterstitialAd.show = true;
			holder.SetActive(true);
			EngineHost.RunFrames(2);
			return ad;
		}

		// the rewarded interstitial on return to base counts down, then finds no ad: the window closes, no credits.
		[Fact]
		public void RewardedInterstitialWithoutAdClosesWithoutCredits()
		{
			TestWorld.Fresh();
			Player.DeleteAllSaves(false);
			Player.Init();
			ShowRewardedInterstitialAd ad = StartRewardedInterstitial();
			Assert.True(ad.wnd.activeSelf);
			Assert.Equal("The ad starts in 6", ad.textCountdown.text);

			// 420 frames, well past a countdown that starts at 6.
			EngineHost.RunFrames(60 * 7);
			Assert.False(ad.wnd.activeSelf);
			Assert.Equal(0, GoldManager.Get());
		}

		static DailyReward StartDailyReward(eTutorial required)
		{
			GameObject holder = new GameObject("DailyReward");
			holder.SetActive(false);
			DailyReward reward = holder.AddComponent<DailyReward>();
			reward.requiredTutorial = required;
			reward.buttonActive = new GameObject("DailyButton");
			reward.buttonClaimReward = new GameObject("Claim");
			reward.currentDayTexts = new TextMesh[0];
			holder.SetActive(true);
			EngineHost.RunFrames(1);
			return reward;
		}

		/// <summary>
		/// Only the day is stored, at midnight, in the sortable "s" format (yyyy-MM-ddTHH:mm:ss).
		/// </summary>
		static void SetLastRewardDay(DateTime day) => ObscuredPrefs.SetString("DailyRewardDate", day.Date.ToString("s"));

		// after the tutorial, a day after the last reward the claim gives 5 credits, saved; then not again the same day.
		[Fact]
		public void DailyRewardClaimedOnceADay()
		{
			TestWorld.Fresh();
			Player.DeleteAllSaves(false);
			Player.Init();
			Tutorial.SetStep(eTutorial.go_for_it);
			// The last reward was yesterday, so one is due now.
			SetLastRewardDay(DateTime.Now.AddDays(-1));
			DailyReward reward = StartDailyReward(eTutorial.go_for_it);
			Assert.True(reward.buttonClaimReward.activeSelf);

			reward.gameObject.SendMessage("OnClaimDailyReward");
			reward.gameObject.SendMessage("OnCloseDailyRewardWindow");
			Assert.Equal(DailyReward.GetInitialReward(), GoldManager.Get());
			// Closing the window hides the daily button until a later day.
			Assert.False(reward.buttonActive.activeSelf);
			Player.Init();
			// After the reload the credits are still 5, so the claim was saved.
			Assert.Equal(5, GoldManager.Get());
		}

		// Before the tutorial step there is no reward; the first run only records the day; missions grow a pending reward by 2.
		[Fact]
		public void DailyRewardRulesTutorialFirstRunAndMissions()
		{
			TestWorld.Fresh();
			Player.DeleteAllSaves(false);
			Player.Init();
			Tutorial.SetStep(eTutorial.start);
			// Three days have passed, but the required tutorial step is not yet reached, so there
			// is no reward.
			SetLastRewardDay(DateTime.Now.AddDays(-3));
			DailyReward early = StartDailyReward(eTutorial.go_for_it);
			Assert.False(early.buttonActive.activeSelf);
			UnityEngine.Object.DestroyImmediate(early.gameObject);

			Tutorial.SetStep(eTutorial.go_for_it);
			// With no saved day the screen acts as on a first run: it only records today.
			ObscuredPrefs.DeleteKey("DailyRewardDate");
			DailyReward first = StartDailyReward(eTutorial.go_for_it);
			Assert.False(first.buttonClaimReward.activeSelf);
			Assert.True(ObscuredPrefs.HasKey("DailyRewardDate"));
			UnityEngine.Object.DestroyImmediate(first.gameObject);

			SetLastRewardDay(DateTime.Now.AddDays(-1));
			DailyReward reward = StartDailyReward(eTutorial.go_for_it);
			// Each finished mission adds 2 to the pending reward, so two missions make 5 + 4 = 9.
			DailyReward.FinishedMission();
			DailyReward.FinishedMission();
			reward.gameObject.SendMessage("OnClaimDailyReward");
			Assert.Equal(5 + 2 * 2, GoldManager.Get());
		}

		// A pending sum saved on the same day of an earlier year is not today's sum (DailyReward.cs:132).
		[Fact]
		public void DailyRewardIgnoresSumSavedAYearAgo()
		{
			TestWorld.Fresh();
			Player.DeleteAllSaves(false);
			Player.Init();
			Tutorial.SetStep(eTutorial.go_for_it);
			StartDailyReward(eTutorial.start + 100);	// not yet available: clears the pending sum
			SetLastRewardDay(DateTime.Now.AddDays(-2));
			// The pending sum of 99 carries last year's date, so only the base 5 may be paid.
			ObscuredPrefs.SetString("DailyReward_CurrDate", DateTime.Now.AddYears(-1).ToString("s"));
			ObscuredPrefs.SetInt("DailyReward_CurrSum", 99);
			DailyReward reward = StartDailyReward(eTutorial.go_for_it);
			reward.gameObject.SendMessage("OnClaimDailyReward");
			Assert.Equal(5, GoldManager.Get());
		}
	
		// The game reads its config and the promo list once a run: these let a test start them again.
		class ConfigRestart : GameConfig
		{
			/// <summary>
			/// These classes are derived only to reach the protected static state.
			/// </summary>
			public static void Forget() => isInitialized = false;
		}

		class PromoRestart : GamesPromoConfig
		{
			public static void Forget()
			{
				// The list and any pending request are cleared too, so Init downloads again
				// instead of reusing them.
				initialized = false;
				games = null;
				configRequest = null;
			}
		}

		static GamesPromoListScreen StartPromoList()
		{
			GameObject root = new GameObject("GamesPromo");
			// The root stays inactive until every reference is set at the end.
			root.SetActive(false);
			GamesPromoListScreen screen = root.AddComponent<GamesPromoListScreen>();
			screen.scroller = Child(root, "Scroller");
			screen.initializingInfo = Child(root, "Initializing");
			screen.itemPrefab = Child(screen.scroller, "Item");
			screen.itemPrefabNextPos = Child(screen.scroller, "Next");
			screen.itemPrefabNextPos.transform.position = new Vector3(0, -1, 0);
			GamesPromoItem item = screen.itemPrefab.AddComponent<GamesPromoItem>();
			item.icon = Child(screen.itemPrefab, "Icon");
			item.icon.AddComponent<MeshRenderer>();
			item.bkgNormal = Child(screen.itemPrefab, "Bkg");
			item.bkgNewGame = Child(screen.itemPrefab, "BkgNew");
			item.newLabel = Child(screen.itemPrefab, "New");
			item.title = Child(screen.itemPrefab, "Title").AddComponent<TextMesh>();
			item.info = Child(screen.itemPrefab, "Info").AddComponent<TextMesh>();
			item.buttonMore = Child(screen.itemPrefab, "More");
			item.buttonLink = Child(screen.itemPrefab, "Link");
			item.buttonInstall = Child(screen.itemPrefab, "Install");
			// Each item button calls its named function on the screen's root object.
			foreach ((GameObject button, string function) in new[] { (item.buttonMore, "OnClickMoreInfo"), (item.buttonLink, "OnClickLink"), (item.buttonInstall, "OnClickInstall") })
			{
				MUI_click_CallFunction_Int call = button.AddComponent<MUI_click_CallFunction_Int>();
				call.objectToCall = root;
				call.functionToCall = function;
			}
			screen.newsletterCheckbox = Child(root, "Newsletter").AddComponent<CloudSave_Checkbox>();
			screen.newsletterCheckboxDisabled = Child(root, "NewsletterOff");
			GameObject details = new GameObject("GameDetails");
			details.SetActive(false);
			screen.gameScreen = details.AddComponent<GamePromoScreen>();
			screen.gameScreen.title = Child(details, "Title").AddComponent<TextMesh>();
			screen.gameScreen.descr = Child(details, "Descr").AddComponent<TextMesh>();
			screen.gameScreen.icon = Child(details, "Icon");
			screen.gameScreen.icon.AddComponent<MeshRenderer>();
			screen.gameScreen.screenshot = Child(details, "Screenshot");
			screen.gameScreen.screenshot.AddComponent<MeshRenderer>();
			root.SetActive(true);
			return screen;
		}

		// the promo list comes from the config server (address in the game config), is cached, and lists the other games;
		// a game's link opens its page, "more" opens its details.
		[Fact]
		public void GamesPromoListDownloadedCachedAndLinksOpen()
		{
			TestWorld.Fresh();
			using GameServer server = TestServer.Start();
			AntiCheat.Initialize();
			// the config as last downloaded from the config server
			ObscuredPrefs.SetString(GameConfig.configFile, "GameID=SpaceCommander\nConfigVersion=9.0.0\nGamesPromoFile="
				+ server.BaseUrl + "SpaceCommander/Linux/GamesPromo.txt\nGamesPromoVer=7");
			// Both caches are forgotten before Init, so the config written above and a fresh
			// download are used.
			ConfigRestart.Forget();
			PromoRestart.Forget();
			GamesPromoConfig.Init(Trl.GetCurrentLanguageCode, ServerWWW.SetNewsletterSettingVoid, GameConfig.GetConfigValue, GameConfig.GetConfigKeysAndValuesStartingWith);

			GamesPromoListScreen screen = StartPromoList();
			EngineHost.RunFrames(1);
			// The first frame shows the initializing info, until the download answers.
			Assert.True(screen.initializingInfo.activeSelf);
			TestServer.RunUntil(() => screen.scroller.activeSelf);
			Assert.Equal(new[] { "StarTraders2", "OrbitMiner" }, GamesPromoConfig.GetGames().ConvertAll(g => g.ID));	// not this game
			Assert.Equal("StarTraders2", GamesPromoConfig.GetNewGameID());
			// The cache key carries the list version: GamesPromoVer=7 gives GamesPromoConfig_7.
			Assert.Contains("Title_EN=Orbit Miner", PlayerPrefs.GetString("GamesPromoConfig_7"));
			GamesPromoItem[] items = screen.scroller.GetComponentsInChildren<GamesPromoItem>();
			Assert.Equal(2, items.Length);
			Assert.Equal("Star Traders 2", items[0].title.text);
			Assert.True(items[0].bkgNewGame.activeSelf);
			Assert.True(items[0].buttonInstall.activeSelf);	// a Windows PC build links to the game's Steam page

			items[1].buttonLink.SendMessage("Click");
			// Orbit Miner has no description, so its link opens the page directly.
			Assert.Equal(new[] { "https://games.example/orbitminer" }, EngineHost.OpenedURLs.ToArray());
			items[0].buttonLink.SendMessage("Click");	// has a description: details instead of the page
			TestServer.RunUntil(() => screen.gameScreen.gameObject.activeSelf, 3);
			Assert.Equal("Build a trading empire across a living galaxy.", screen.gameScreen.descr.text);
			// Opening the details opened no further URL.
			Assert.Single(EngineHost.OpenedURLs);
		}
	}
}
