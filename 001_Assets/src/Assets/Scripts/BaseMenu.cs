/*
 * Runs the base menu: a singleton counts open base windows and keeps the menu paused and hidden
 * while a full-screen ad is up. Once a second it grants credits stored under an obscured
 * preference key, provided no fade, dialogue, message box or base window is showing. Start
 * subscribes to the ad event only if an ad is visible or requested, waits four frames, then shows
 * the store promo and steps LogicManager. The Condition_ methods fill a
 * ShowWhenScriptConditionResult for tutorial and in-app purchase checks.
 */
using UnityEngine;
using System.Collections;

public class BaseMenu : MonoBehaviour 
{
	public static BaseMenu instance;
	
	public GameObject menuWindow;
	public IAPShopWindow iapShopWindow;
	public GameObject inboxWindow;
	public GameObject buttonPremiumStorePromo;
	public GameObject buttonMenuLeaderboard;
	public GameObject pausedMessage;
	
	GameObject location;

	public MUI_click_ShowHideObjects allWIndowsHide;
	
	int openedBaseWindowsCounter = 0;
	public static bool hangarView = false;
	
	public void Awake()
	{
		instance = this;
		
		if (buttonMenuLeaderboard != null)
		{
			// The leaderboard button shows only for standard or downloaded social campaigns that
			// set useLeaderboard; a null campaign hides it.
			if (Campaign.Current != null && ((Campaign.Current.type == Campaign.Type.Standard) || (Player.IsTypeDownloadedSocialCampaignId(Campaign.Current.saveID))))
			{
				if (Campaign.Current.useLeaderboard)
					buttonMenuLeaderboard.SetActive(true);
				else
					buttonMenuLeaderboard.SetActive(false);
			}
			else
				buttonMenuLeaderboard.SetActive(false);
		}
	}

	protected bool adsFullScreeenEventRegistered;

	public IEnumerator Start()
	{
		// Initialize dependencies on other components

		if (AdsManager.IsFullScreenAdVisible())
		{
			// An ad already on screen pauses the menu at once instead of waiting for a show event.
			AdsManager.onShowFullScreenEvent += OnShowFullScreenEvent;
			adsFullScreeenEventRegistered = true;
			OnShowFullScreenEvent(true);
		}
		else if (AdsManager.IsFullScreenAdRequested())
		{
			AdsManager.onShowFullScreenEvent += OnShowFullScreenEvent;
			adsFullScreeenEventRegistered = true;
		}

		yield return null;
		yield return null;
		yield return null;
		yield return null;
		
		// premiumStoreOpened is static, so once the store has been opened the promo stays hidden
		// in later loads of this scene.
		if (buttonPremiumStorePromo != null && !premiumStoreOpened)
		{
			if (IAPManager.Instance() != null && IAPManager.Instance().GetActiveIAPPromotion())
				buttonPremiumStorePromo.SetActive(true);
		}

		LogicManager.StepLogic();
	}

	void OnDestroy()
	{
		if (adsFullScreeenEventRegistered)
		{
			adsFullScreeenEventRegistered = false;
			AdsManager.onShowFullScreenEvent -= OnShowFullScreenEvent;
		}
	}

	float checkOfferWallTime = 0;
	void Update()
	{
		// Time.time is scaled, so this check does not advance while an ad holds the time scale at
		// 0.
		if (Time.time - checkOfferWallTime > 1.0f)
		{
			checkOfferWallTime = Time.time;

			if (!Fade.IsFadingIn() && !MessageBox.IsOpen() && !Dialogue.IsVisible() && !IsOpenedAnyBaseWindow() && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IronSrcOfferWallValue"))
			{
				int credits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("IronSrcOfferWallValue");
				// The key is deleted and saved right after crediting, so each stored value is paid
				// once.
				GoldManager.Add(credits);
				Player.SaveImmediatelyAfterImportantChange();

				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey("IronSrcOfferWallValue");
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

				Dialogue.Show(Trl.GetFormat("tOfferWallRewardedInfo", credits.ToString()), null);
			}
		}
	}

	void OnShowFullScreenEvent(bool show)
	{
		if (show)
		{
			AdsManager.Log("BaseMenu - OnShowFullScreenEvent -> pause");
			PauseManager.SetTimeScale(0);
			if (menuWindow != null)
				menuWindow.SetActive(false);

			if (pausedMessage != null)
				pausedMessage.SetActive(true);
		}
		else
		{
			AdsManager.Log("BaseMenu - OnShowFullScreenEvent -> unpause");
			PauseManager.SetTimeScale(1f);
			if (menuWindow != null)
				menuWindow.SetActive(true);

			if (pausedMessage != null)
				pausedMessage.SetActive(false);

			// The handler removes itself one frame later rather than inside its own event call.
			StartCoroutine(UnregisterAdsFullScreenEvent());
		}
	}

	IEnumerator UnregisterAdsFullScreenEvent()
	{
		yield return null;

		AdsManager.onShowFullScreenEvent -= OnShowFullScreenEvent;
		adsFullScreeenEventRegistered = false;
	}

	void UnPause()
	{
		PauseManager.SetTimeScale(1f);
	}


	static bool premiumStoreOpened = false;

	public void OnOpenedPremiumStore()
	{
		if (buttonPremiumStorePromo != null)
		{
			premiumStoreOpened = true;
			buttonPremiumStorePromo.SetActive(false);
		}
	}
	
	public static void IncreaseOpenedBaseWindows()
	{
		if (instance)
		{
			instance.openedBaseWindowsCounter++;
		}
	}

	public static void DecreaseOpenedBaseWindows()
	{
		// Extra decreases are ignored, so the count never drops below zero.
		if (instance && instance.openedBaseWindowsCounter > 0)
		{
			instance.openedBaseWindowsCounter--;
		}
	}

	public static bool IsOpenedAnyBaseWindow()
	{
		if (instance && instance.openedBaseWindowsCounter > 0)
		{
			return true;
		}

		return false;
	}

	public void Condition_IsTutorialFinished(ShowWhenScriptConditionResult result)
	{
		if (Tutorial.IsFinished())
			result.ret = true;
		else
			result.ret = false;
	}

	public void Condition_IsInappsForGold(ShowWhenScriptConditionResult result)
	{
		result.ret = Platform.inappsForGold;
	}

	public void Condition_IsInappsForMoney(ShowWhenScriptConditionResult result)
	{
		result.ret = !Platform.inappsForGold;
	}
}
