using System;
using UnityEngine;

// Ads facade. This platform has no ad network: no ad is ever loaded, so nothing is shown and rewarded ads grant nothing.
public static class AdsManager
{
	public static bool testMode = false;	// shows ads even when they were removed by a purchase

	public static event Action<bool> onShowFullScreenEvent;	// raised when a full-screen ad opens (true) and closes (false)

	static bool fullScreenRequested;

	public static void Log(string text)
	{
		Debug.Log("Ads: " + text);
	}

	static bool AdsAllowed()
	{
		return testMode || !Player.HasRemovedAds();
	}

	static bool IsAdLoaded()
	{
		return false;
	}

	public static bool IsFullScreenAdVisible()
	{
		return false;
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
		fullScreenRequested = true;
		onShowFullScreenEvent?.Invoke(true);
		fullScreenRequested = false;
		onShowFullScreenEvent?.Invoke(false);
	}

	public static bool CanShowRewardedVideo(eVideoRewardType type)
	{
		return IsAdLoaded();
	}

	public static void ShowRewardedVideo(eVideoRewardType type, int param1, int param2, Action<bool, eVideoRewardType, int, int> callback)
	{
		Log("ShowRewardedVideo " + type + " - no ad available");
		callback?.Invoke(false, type, param1, param2);
	}

	public static bool CanShowRewardedInterstitialAd()
	{
		return AdsAllowed() && IsAdLoaded();
	}

	// decides by chance whether a rewarded interstitial is offered instead of a full-screen ad
	public static bool DrawShowRewardedInterstitialAd()
	{
		return CanShowRewardedInterstitialAd() && UnityEngine.Random.value < 0.5f;
	}

	public static void ShowRewardedInterstitialAd(eVideoRewardType type, int param1, int param2, Action<bool, eVideoRewardType, int, int> callback)
	{
		Log("ShowRewardedInterstitialAd " + type + " - no ad available");
		callback?.Invoke(false, type, param1, param2);
	}

	public static void OnSkipShowRewardedInterstitialAd()
	{
		Log("Rewarded interstitial skipped");
	}

	public static bool IsIronSourceOfferWallAvailable()
	{
		return IsAdLoaded();
	}

	public static void ShowIronSourceOfferWall()
	{
		Log("ShowIronSourceOfferWall - no offer wall available");
	}

	public static bool IsEditAdsConsentWindowAvailable()
	{
		return false;
	}

	public static void EditAdsConsentWindow()
	{
		Log("EditAdsConsentWindow - no ads consent window on this platform");
	}
}
