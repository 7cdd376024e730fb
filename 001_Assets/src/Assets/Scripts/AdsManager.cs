using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// Ads facade over the ad network (AdNetwork): ads are shown only when the network has one loaded; rewarded ads grant their reward when watched to the end.
public static class AdsManager
{
	public static bool testMode = false;	// shows ads even when they were removed by a purchase

	public static event Action<bool> onShowFullScreenEvent;	// raised when a full-screen ad opens (true) and closes (false)

	static bool fullScreenRequested;

	public static void Log(string text)
	{
		Debug.Log("Ads: " + text);
	}

	/// <summary>
	/// A remove-ads purchase blocks full-screen and rewarded interstitial ads; rewarded videos
	/// ignore it.
	/// </summary>
	static bool AdsAllowed()
	{
		return testMode || !Player.HasRemovedAds();
	}

	static bool IsAdLoaded()
	{
		return AdNetwork.IsAdLoaded();
	}

	public static bool IsFullScreenAdVisible()
	{
		return AdNetwork.IsAdShowing();
	}

	public static bool IsFullScreenAdRequested()
	{
		return fullScreenRequested;
	}

	public static bool CanShowFullScreenAd()
	{
		return AdsAllowed() && IsAdLoaded();
	}

	public static void ShowFullScreenAd()
	{
		if (!CanShowFullScreenAd())
		{
			Log("ShowFullScreenAd - no ad available");
			return;
		}
		// Stays true from the request until the ad network reports the ad closed, watched or not.
		fullScreenRequested = true;
		onShowFullScreenEvent?.Invoke(true);
		AdNetwork.ShowAd(watched =>
		{
			fullScreenRequested = false;
			onShowFullScreenEvent?.Invoke(false);
		});
	}

	public static bool CanShowRewardedVideo(eVideoRewardType type)
	{
		// Rewarded videos stay available after ads are removed; only a loaded ad is needed.
		return IsAdLoaded();
	}

	public static void ShowRewardedVideo(eVideoRewardType type, int param1, int param2, Action<bool, eVideoRewardType, int, int> callback)
	{
		if (!IsAdLoaded())
		{
			Log("ShowRewardedVideo " + type + " - no ad available");
			// The callback still runs, with false, so the caller never waits on an ad that will
			// not show.
			callback?.Invoke(false, type, param1, param2);
			return;
		}
		// type and both params come back unchanged so the caller can tell which reward to grant.
		AdNetwork.ShowAd(watched => callback?.Invoke(watched, type, param1, param2));
	}

	public static bool CanShowRewardedInterstitialAd()
	{
		return AdsAllowed() && IsAdLoaded();
	}

	// decides by chance whether a rewarded interstitial is offered instead of a full-screen ad
	public static bool DrawShowRewardedInterstitialAd()
	{
		// Offered on about half of the calls where one could be shown.
		return CanShowRewardedInterstitialAd() && UnityEngine.Random.value < 0.5f;
	}

	public static void ShowRewardedInterstitialAd(eVideoRewardType type, int param1, int param2, Action<bool, eVideoRewardType, int, int> callback)
	{
		if (!IsAdLoaded())
		{
			Log("ShowRewardedInterstitialAd " + type + " - no ad available");
			callback?.Invoke(false, type, param1, param2);
			return;
		}
		AdNetwork.ShowAd(watched => callback?.Invoke(watched, type, param1, param2));
	}

	public static void OnSkipShowRewardedInterstitialAd()
	{
		Log("Rewarded interstitial skipped");
	}

	public static bool IsIronSourceOfferWallAvailable()
	{
		return AdNetwork.IsOfferWallAvailable();
	}

	// credits earned on the offer wall wait in "IronSrcOfferWallValue" until the base grants them (BaseMenu.Update)
	public static void ShowIronSourceOfferWall()
	{
		if (!IsIronSourceOfferWallAvailable())
		{
			Log("ShowIronSourceOfferWall - no offer wall available");
			return;
		}
		AdNetwork.ShowOfferWall(credits =>
		{
			// Credits add to what is still waiting, so several completions before the base grants
			// them sum up; saved at once so they survive a quit.
			ObscuredPrefs.SetInt("IronSrcOfferWallValue", ObscuredPrefs.GetInt("IronSrcOfferWallValue") + credits);
			ObscuredPrefs.Save();
		});
	}

	public static bool IsEditAdsConsentWindowAvailable()
	{
		return AdNetwork.IsConsentFormAvailable();
	}

	public static void EditAdsConsentWindow()
	{
		Log("EditAdsConsentWindow");
		AdNetwork.ShowConsentForm();
	}
}
