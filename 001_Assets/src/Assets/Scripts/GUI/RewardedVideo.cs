/*
 * Offers a random credit reward for watching a rewarded video. ShowAds shows
 * windowToShowAfterWideo if no video is ready. Otherwise it asks yes/no: no reopens the inbox, and
 * yes plays the video, whose callback pays out and re-rolls the amount.
 */
using UnityEngine;

public class RewardedVideo : MonoBehaviour
{
	public GameObject windowToShowAfterWideo;

	private static RewardedVideo instance;

	private int currCredits;

	private void Awake()
	{
		instance = this;
		InitCredits();
	}

	private void InitCredits()
	{
		// Credits are 80 to 140 in steps of 10, since the integer Range excludes 7.
		currCredits = 80 + Random.Range(0, 7) * 10;
	}

	public static bool IsReady()
	{
		return AdsManager.CanShowRewardedVideo(eVideoRewardType.normal);
	}

	public static int GetCredits()
	{
		if (instance != null)
		{
			return instance.currCredits;
		}
		return 0;
	}

	public static void ShowAds()
	{
		if (!(instance == null))
		{
			if (!IsReady())
			{
				instance.windowToShowAfterWideo.SetActive(value: true);
			}
			else
			{
				instance.ShowRewardedVideo();
			}
		}
	}

	private void ShowRewardedVideo()
	{
		StartCoroutine(ShowRewardedVideoDialog());
	}

	private System.Collections.IEnumerator ShowRewardedVideoDialog()
	{
		Dialogue.ShowYesNo(Trl.GetFormat("tD_ViewVideoToGetNumberCredits", GetCredits().ToString()));
		while (Dialogue.IsVisible())
		{
			yield return null;
		}
		if (!Dialogue.result)
		{
			if (BaseMenu.instance != null && BaseMenu.instance.inboxWindow != null)
			{
				BaseMenu.instance.inboxWindow.SetActive(value: true);
			}
		}
		else
		{
			AdsManager.ShowRewardedVideo(eVideoRewardType.normal, 0, 0, instance.CallbackOnFinishedVideoAdReward);
		}
	}

	private void CallbackOnFinishedVideoAdReward(bool completed, eVideoRewardType type, int param1, int param2)
	{
		// The window opens whether or not the video finished.
		instance.windowToShowAfterWideo.SetActive(value: true);
		if (completed)
		{
			// The amount is read before InitCredits re-rolls it, so the message shows what was
			// paid.
			int credits = GetCredits();
			GoldManager.Add(credits);
			Player.Save();
			Inbox.RemoveMessagesOfType(InboxMessage.eType.ads);
			InitCredits();
			Dialogue.Show(Trl.GetFormat("tD_ViewVideoRewardedCredits", credits.ToString()));
		}
	}
}
