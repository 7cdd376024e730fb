// Stand-in for the ad network SDK behind the game's AdsManager (ironSource: full-screen and rewarded ads, the offer wall, the ads-consent form).
// No ad is loaded, no offer wall is there and there is no consent form, unless a test has called AdNetworkStandIn.
using System;

public static class AdNetwork
{
	public static bool IsAdLoaded() => AdNetworkStandIn.loaded;

	public static bool IsAdShowing() => AdNetworkStandIn.closed != null;

	// Shows the loaded ad; it stays on screen until the viewer ends it, then closed tells whether it was watched to the end.
	public static void ShowAd(Action<bool> closed)
	{
		AdNetworkStandIn.loaded = false;
		AdNetworkStandIn.closed = closed;
	}

	public static bool IsOfferWallAvailable() => AdNetworkStandIn.offerWallCredits != null;

	// Shows the offer wall; the credits the viewer earned there are handed to credited.
	public static void ShowOfferWall(Action<int> credited)
	{
		int credits = AdNetworkStandIn.offerWallCredits ?? 0;
		AdNetworkStandIn.offerWallCredits = 0;
		if (credits > 0)
			credited(credits);
	}

	public static bool IsConsentFormAvailable() => false;

	// There is no consent form: nothing opens.
	public static void ShowConsentForm()
	{
	}
}

// The test-only switch of the ad network stand-in: nothing in the game or the stand-in calls it.
public static class AdNetworkStandIn
{
	internal static bool loaded;
	internal static Action<bool> closed;
	internal static int? offerWallCredits;

	public static void LoadAd() => loaded = true;

	// The viewer ends the ad on screen: watched to the end, or closed early.
	public static void EndAd(bool watchedToTheEnd)
	{
		Action<bool> c = closed;
		closed = null;
		c(watchedToTheEnd);
	}

	// The offer wall is there; the viewer earns these credits on it.
	public static void LoadOfferWall(int credits) => offerWallCredits = credits;

	public static void Reset()
	{
		loaded = false;
		closed = null;
		offerWallCredits = null;
	}
}
