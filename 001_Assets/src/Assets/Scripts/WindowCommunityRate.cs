/*
 * Collects a difficulty and star rating for one community campaign and sends them to the server.
 * Show opens the window for a campaign guid, fills the difficulty combo once with every difficulty
 * except All, and preselects the player's earlier rating or the defaults Medium and 3 stars. The
 * combo and star handlers change the selection, and OnSendRating sends the new values along with
 * the previous ones. Only a successful result stores them on the player and sends OnSentRate to
 * the window that opened this one.
 */
using System;
using UnityEngine;
using Rewired;

public class WindowCommunityRate : MonoBehaviour
{
	public GameObject[] rateRatingStars;
	public Material ratingMaterialStarOn;
	public Material ratingMaterialStarOff;
	public MUI_ComboBox comboRateDifficulty;
	protected GameObject showFrom;
	/// <summary>
	/// Holds an eDifficulty value from 1 to 3; the combo index is this value minus 1.
	/// </summary>
	protected int selectedRateDifficulty = -1;
	protected int selectedRateRating = -1;
	protected long selectedRateCampaignGuid = 0;

	void Start()
	{
	}

	public void Show (long guid, GameObject fromWnd)
	{
		showFrom = fromWnd;

		gameObject.SetActive (true);

		// The combo is filled only while it is active and still empty.
		if (comboRateDifficulty.gameObject.activeSelf && comboRateDifficulty.GetItemsCount() == 0)
		{
			foreach (WindowCommunity.eDifficulty e in (WindowCommunity.eDifficulty[])System.Enum.GetValues(typeof(WindowCommunity.eDifficulty)))
			{
				if (e == WindowCommunity.eDifficulty.All)
					continue;
				comboRateDifficulty.AddItem (Trl.Get ("tCommunityRateCompleted_Difficulty_" + e.ToString ()));
			}
		}

		selectedRateCampaignGuid = guid;
		selectedRateDifficulty = Player.GetCustomCampaignRatedDifficulty (selectedRateCampaignGuid);
		if (selectedRateDifficulty < 0)
			selectedRateDifficulty = (int)WindowCommunity.eDifficulty.Medium;
		selectedRateRating = Player.GetCustomCampaignRatedRating (selectedRateCampaignGuid);
		if (selectedRateRating < 0)
			selectedRateRating = 3;

		FillRateRatingStars ();
		if (comboRateDifficulty.gameObject.activeSelf)
			comboRateDifficulty.SetSelected (selectedRateDifficulty - 1);
	}

	void FillRateRatingStars ()
	{
		for (int i = 0; i < rateRatingStars.Length; i++)
			rateRatingStars [i].GetComponent<Renderer>().material = (i + 1 <= selectedRateRating) ? ratingMaterialStarOn : ratingMaterialStarOff;
	}

	void OnSelectedRateDifficulty (int idx)
	{
		// Combo index 0 maps to Easy (1).
		selectedRateDifficulty = 1 + idx;
	}

	void OnSelectedRateRating (int rating)
	{
		selectedRateRating = rating;
		FillRateRatingStars ();
	}

	void OnSendRating ()
	{
		// The previously stored difficulty and rating are sent alongside the new ones.
		ServerWWW.SetLevelParams(selectedRateCampaignGuid, selectedRateDifficulty, Player.GetCustomCampaignRatedDifficulty(selectedRateCampaignGuid), selectedRateRating, Player.GetCustomCampaignRatedRating(selectedRateCampaignGuid), false, false, CallbackSetLevelParamsResult, CallbackSetLevelParamsError);
	}
		
	void CallbackSetLevelParamsResult(bool ret)
	{
		if (ret)
		{
			Player.SetCustomCampaignRatedDifficulty (selectedRateCampaignGuid, selectedRateDifficulty);
			Player.SetCustomCampaignRatedRating(selectedRateCampaignGuid, selectedRateRating);
			selectedRateCampaignGuid = 0;
			selectedRateDifficulty = 0;
			selectedRateRating = 0;
			gameObject.SetActive (false);

			if (showFrom != null)
				showFrom.SendMessage ("OnSentRate");
		}
	}

	/// <summary>
	/// On error the window closes without storing the rating or notifying the opener.
	/// </summary>
	void CallbackSetLevelParamsError(ServerWWWErrorCode error)
	{
		gameObject.SetActive (false);
	}
}
