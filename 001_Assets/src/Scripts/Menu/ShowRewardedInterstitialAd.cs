/*
 * Shows a countdown window before a rewarded interstitial ad, but only when the static show flag
 * was set; otherwise the component closes at once. Start hides the base menu and picks a reward of
 * 100 to 170 credits in steps of 10. When the countdown reaches zero, Skip is swapped for Close
 * and AdsManager is asked to show the ad. A completed ad adds the credits and saves the player,
 * and Skip or Close hides the window, removes this component and restores the menu.
 */
using UnityEngine;


public class ShowRewardedInterstitialAd : MonoBehaviour
{
	public static bool show = false;

	private const int countdownSec = 6;

	public GameObject wnd;
	public TextMesh textReward;
	public TextMesh textCountdown;
	public GameObject buttonSkip;
	public GameObject buttonClose;

	private int rewardValue = 0;
	private float currCountdown = 0f;
	private bool done = false;


	void Start()
	{
		if (!show)
		{
			OnRIClose();
			return;
		}

		// Cleared so one request shows the window only once.
		show = false;
		done = false;

		if (BaseMenu.instance != null)
			BaseMenu.instance.menuWindow.SetActive(false);

		wnd.SetActive(true);

		rewardValue = 100 + Random.Range(0, 8) * 10;
		textReward.text = string.Format(Trl.Get("tRewardedInterstitialInfo_Credits"), rewardValue.ToString());
		textReward.SendMessage("TextChanged");

		buttonSkip.SetActive(true);
		buttonClose.SetActive(false);
		textCountdown.gameObject.SetActive(true);

		// Starts at 6.999 so 6 is shown first; the integer part falls to 0 about six seconds
		// later, ending the countdown.
		currCountdown = countdownSec + 0.999f;
		UpdateCountdown();
	}
	
	void Update()
	{
		if (done)
			return;

		int currCountdownI = (int) currCountdown;
		currCountdown -= Time.deltaTime;
		// The text is rewritten only when the whole number of seconds changes.
		if ((int) currCountdown != currCountdownI)
			UpdateCountdown();

		if ((int)currCountdown <= 0)
		{
			done = true;
			buttonSkip.SetActive(false);
			buttonClose.SetActive(true);
			textCountdown.gameObject.SetActive(false);

			AdsManager.ShowRewardedInterstitialAd(eVideoRewardType.normal, rewardValue, 0, CallbackRewardedInterstitialFinished);
		}
	}


	void UpdateCountdown()
	{
		textCountdown.text = string.Format(Trl.Get("tRewardedInterstitialCountdown"), ((int) currCountdown).ToString());
		textCountdown.SendMessage("TextChanged");
	}


	/// <summary>
	/// Not completed closes the window; completed shows the rewarded text, adds the credits and
	/// saves, leaving the window open until Close.
	/// </summary>
	void CallbackRewardedInterstitialFinished(bool completed, eVideoRewardType type, int param1, int param2)
	{
		if (! completed)
		{
			OnRIClose();
			return;
		}

		textReward.text = string.Format(Trl.Get("tRewardedInterstitialRewarded_Credits"), rewardValue.ToString());
		textReward.SendMessage("TextChanged");

		GoldManager.Add(rewardValue);
		Player.Save();
	}


	void OnRISkip()
	{
		AdsManager.OnSkipShowRewardedInterstitialAd();
		done = true;
		wnd.SetActive(false);
		Destroy(this);

		if (BaseMenu.instance != null)
			BaseMenu.instance.menuWindow.SetActive(true);
	}


	void OnRIClose()
	{
		done = true;
		wnd.SetActive(false);
		// Destroy removes only this component, not its GameObject.
		Destroy(this);

		if (BaseMenu.instance != null)
			BaseMenu.instance.menuWindow.SetActive(true);
	}
}
