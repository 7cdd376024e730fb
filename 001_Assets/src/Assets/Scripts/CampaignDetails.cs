/*
 * Detail window for one campaign, opened either with a plain id string or with a
 * ServerCustomCampaignItem from the community list. Show resets the cached texts and stores the
 * id, then Repaint rebuilds every label and button from the player's save info and the campaign
 * type. A confirmed delete or uninstall, and a successful download, end by calling Repaint again.
 * For a downloaded social campaign with a cloud guid, the first Repaint after Show also requests
 * rating, leaderboard position and author from the server, and the result callback overwrites
 * those labels. Confirmation dialogs run as coroutines that poll Dialogue until it closes.
 */
using System.Collections;
using UnityEngine;

class CampaignDetails : Window
{
	[SerializeField] GameObject	wndCampaignsList;
	[SerializeField] GameObject wndCommunity;
	[SerializeField] GameObject wndLeaderboard;
	[SerializeField] WindowCommunityRate rateWindow;
	[SerializeField] GameObject	buttonChooseStart;
	[SerializeField] GameObject	buttonChooseContinue;
	[SerializeField] GameObject	buttonDeleteSave;
	[SerializeField] GameObject	buttonDeleteSaveInactive;
	[SerializeField] GameObject	buttonRateSocialDisabled;
	[SerializeField] GameObject	buttonRateSocial;
	[SerializeField] GameObject	buttonRateSocialDone;
	[SerializeField] GameObject	btnLeaderboard;
	[SerializeField] GameObject	buttonDownloadSocial;
	[SerializeField] GameObject	buttonUninstallSocial;
	[SerializeField] GameObject	buttonUninstallSocialDisabled;
	[SerializeField] TextMesh	titleTm;
	[SerializeField] TextMesh	statusTm;
	[SerializeField] TextMesh	scoreTm;
	[SerializeField] TextMesh	ratingTm;
	[SerializeField] TextMesh	taglineTm;
	[SerializeField] TextMesh	ourRateTm;
	[SerializeField] TextMesh	ourLeaderboardPosTm;
	[SerializeField] TextMesh	authorTm;
	[SerializeField] Color		activeColor;

	/// <summary>
	/// titleBuff and taglineBuff keep the last shown title and tagline so Repaint can reuse them
	/// when a social campaign is neither downloaded nor described by a server item.
	/// </summary>
	string titleBuff = "";
	string taglineBuff = "";
	Vector3 posLeft;

	string id;
	/// <summary>
	/// repainted is cleared by Show and set at the end of Repaint, so the server parameter request
	/// is sent at most once per Show.
	/// </summary>
	bool repainted;
	/// <summary>
	/// testLocalSocial marks a social id that is not in the downloaded list; it counts as present
	/// locally and is shown in test mode without rating, author or uninstall controls.
	/// </summary>
	bool testLocalSocial;
	long cloudCampaignGuid;
	ServerCustomCampaignItem campaignItem;
	ServerWWW socialParamsRequest;
	protected ServerWWW requestLevelSave;
	bool useLeaderboard;
	/// <summary>
	/// useLeaderboardBuff carries the leaderboard flag across Repaints when a downloaded social
	/// campaign has neither loaded data nor a server item.
	/// </summary>
	bool useLeaderboardBuff;


	void Awake()
	{
		posLeft = btnLeaderboard.transform.localPosition;
	}


	void OnDisable()
	{
		// Disabling the window cancels any pending campaign download request.
		CancelRequestLevelSave();
	}


	public override void Show(object obj)
	{
		base.Show(obj);
		repainted = false;
		titleBuff = "";
		taglineBuff = "";
		useLeaderboardBuff = false;

		if(obj is ServerCustomCampaignItem)
		{
			campaignItem = (ServerCustomCampaignItem)obj;
			// The community id is "Social__" followed by the guid; the prefix alone is 8
			// characters, so Campaign.GetType classifies the id as social.
			id = "Social__" + campaignItem.guid.ToString();
		}
		else
		{
			campaignItem = null;
			id = (string)obj;
		}

		Repaint();
	}


	void OnClose()
	{
		Hide();
		if(campaignItem != null)
			wndCommunity.SetActive(true);
		else
			wndCampaignsList.GetComponent<CampaignList>().Show();
	}


	void OnRate()
	{
		rateWindow.Show(cloudCampaignGuid, gameObject);
	}


	public void OnSentRate()
	{
		Repaint();
	}


	void Repaint()
	{
		bool saved = Player.HasSave(id);
		int score; bool finished;
		int dayTimeSeconds;
		Player.GetCampaignSaveInfo(id, out dayTimeSeconds, out score, out finished);

		bool socialDownloaded = false;
		useLeaderboard = false;
		testLocalSocial = false;
		cloudCampaignGuid = 0;


		bool isSocial;
		if(Campaign.GetType(id) == Campaign.Type.Standard)
		{
			isSocial = false;
			// Standard campaigns get a leaderboard only when listed in
			// CampaignList.leaderboardCampaignsIds, for example "4" or "6".
			useLeaderboard = System.Array.IndexOf<string>(CampaignList.leaderboardCampaignsIds, id) >= 0;
		}
		else
		{
			isSocial = true;

			if(Player.IsTypeDownloadedSocialCampaignId(id))
			{
				// The leaderboard flag comes from loaded campaign data first, then from the server
				// item, then from the value buffered by an earlier Repaint.
				Player.GetCampaignCloudGuid(id, out cloudCampaignGuid);

				CampaignData camp = Campaign.Find(id);

				if(camp != null)
				{
					socialDownloaded = true;
					useLeaderboard = camp.useLeaderboard;
					useLeaderboardBuff = useLeaderboard;
				}
				else
				{
					if(campaignItem != null)
					{
						useLeaderboard = campaignItem.useLeaderboard;
						useLeaderboardBuff = useLeaderboard;
					}
					else
						useLeaderboard = useLeaderboardBuff;
				}
			}
			else
			{
				testLocalSocial = true;
				socialDownloaded = true;
			}
		}

		// The Nintendo Switch build never shows leaderboard controls, whatever the campaign data
		// says.
		if(Platform.nintendoSwitch)
			useLeaderboard = false;
		
		// Title and tagline come from the server item for a social campaign that is not yet
		// downloaded, from localization for a standard or local campaign, and otherwise from the
		// buffer.
		if(isSocial && !socialDownloaded && campaignItem != null)
		{
			titleTm.text = campaignItem.title;
			taglineTm.text = campaignItem.tagline;
			titleBuff = titleTm.text;
			taglineBuff = taglineTm.text;
		}
		else if(!isSocial || socialDownloaded)
		{
			titleTm.text = CampaignLocalization.GetName(id);
			taglineTm.text = CampaignLocalization.GetTagline(id);
			titleBuff = titleTm.text;
			taglineBuff = taglineTm.text;
		}
		else
		{
			titleTm.text = titleBuff;
			taglineTm.text = taglineBuff;
		}

		if(Campaign.GetType(id) == Campaign.Type.Social && testLocalSocial)
			taglineTm.text = "<color=blue>" + Trl.Get("tSocialCampaignTestModeInDescr") + "</color>\n" + taglineTm.text;

		titleTm.gameObject.SendMessage("TextChanged");
		taglineTm.GetComponent<MUI_setup_LineBreak>().BreakNowText(false);

		var csWnd = gameObject.GetComponent<ControllerSelectionWindow>();

		// Before a social campaign is downloaded only the download button is offered; afterwards
		// Start or Continue appears depending on whether a save exists, and controller focus
		// follows the visible button.
		if(isSocial && !socialDownloaded)
		{
			buttonChooseStart.SetActive(false);
			buttonChooseContinue.SetActive(false);
			buttonDownloadSocial.SetActive(true);
			if(csWnd != null)
				csWnd.SetDefaultFirstSelected(buttonDownloadSocial);
		}
		else
		{
			buttonChooseStart.SetActive(!saved);
			buttonChooseContinue.SetActive(saved);
			buttonDownloadSocial.SetActive(false);
			if(csWnd != null)
				csWnd.SetDefaultFirstSelected(saved ? buttonChooseContinue : buttonChooseStart);
		}

		// A save can always be deleted; without a save, a downloaded community campaign can be
		// uninstalled, while standard and local test campaigns show the inactive delete button.
		if(saved)
		{
			buttonDeleteSave.SetActive(true);
			buttonDeleteSaveInactive.SetActive(false);
			buttonUninstallSocial.SetActive(false);
			buttonUninstallSocialDisabled.SetActive(false);
		}
		else if(isSocial && testLocalSocial == false)
		{
			buttonDeleteSave.SetActive(false);
			buttonDeleteSaveInactive.SetActive(false);
			buttonUninstallSocial.SetActive(socialDownloaded);
			buttonUninstallSocialDisabled.SetActive(!socialDownloaded);
		}
		else
		{
			buttonDeleteSave.SetActive(false);
			buttonDeleteSaveInactive.SetActive(true);
			buttonUninstallSocial.SetActive(false);
			buttonUninstallSocialDisabled.SetActive(false);
		}

		// Rating is offered only after the community campaign is finished; a stored rating below
		// zero means not yet rated and shows as "?/5", otherwise for example "4/5".
		if(isSocial && !testLocalSocial && Player.IsFinishedCustomCampaign(cloudCampaignGuid))
		{
			int rated = Player.GetCustomCampaignRatedRating(cloudCampaignGuid);
			buttonRateSocialDisabled.SetActive(false);
			buttonRateSocial.SetActive(rated < 0);
			buttonRateSocialDone.SetActive(rated >= 0);
			ourRateTm.gameObject.SetActive(true);
			ourRateTm.text = (rated < 0 ? "?" : rated.ToString()) + "/" + 5.ToString();
		}
		else
		{
			buttonRateSocialDisabled.SetActive(isSocial && !testLocalSocial);
			buttonRateSocial.SetActive(false);
			buttonRateSocialDone.SetActive(false);
			ourRateTm.gameObject.SetActive(false);
		}

		btnLeaderboard.SetActive(useLeaderboard);
		ourLeaderboardPosTm.gameObject.SetActive(useLeaderboard);
		ourLeaderboardPosTm.text = "";

		if(isSocial && !testLocalSocial)
		{
			authorTm.gameObject.SetActive(true);
			authorTm.text = Trl.Get("tCommunityCampaignInfoAuthor");
			if(campaignItem != null)
				authorTm.text += " " + ((campaignItem.player_name.Length > 0) ? campaignItem.player_name : "[" + campaignItem.account_id.ToString() + "]") + "   ";
			authorTm.gameObject.SendMessage("TextChanged");
		}
		else
		{
			authorTm.gameObject.SetActive(false);
		}

		statusTm.gameObject.SetActive(true);

		// Status priority: finished, then active (the current campaign, with or without a save),
		// then in progress, then not played.
		if(finished)
			statusTm.text = Trl.Get("tCampaignStatus") + ": <color=#" + ColorUtility.ToHtmlStringRGB(activeColor) + ">" + Trl.Get("tFinished") + "</color>";
		else if(Campaign.CurrentId == id)
		{
			if(Player.HasSave(id))
				statusTm.text = Trl.Get("tCampaignStatus") + ": " + Trl.Get("tInProgress") + " - <color=#" + ColorUtility.ToHtmlStringRGB(activeColor) + ">" + Trl.Get("tActive") + "</color>";
			else
				statusTm.text = Trl.Get("tCampaignStatus") + ": <color=#" + ColorUtility.ToHtmlStringRGB(activeColor) + ">" + Trl.Get("tActive") + "</color>";
		}
		else if(saved)
			statusTm.text = Trl.Get("tCampaignStatus") + ": " + Trl.Get("tInProgress");
		else
			statusTm.text = Trl.Get("tCampaignStatus") + ": " + Trl.Get("tNotPlayed");

		statusTm.gameObject.SendMessage("TextChanged");


		scoreTm.gameObject.SetActive(true);
		// Leaderboard campaigns show the score, labelled final once finished; others show the
		// in-game day time built from dayTimeSeconds.
		if(finished && useLeaderboard)
			scoreTm.text = Trl.Get("tCampaignFinalScore") + ": " + score.ToString();
		else if(useLeaderboard)
			scoreTm.text = Trl.Get("tScore") + ": " + score.ToString();
		else
			scoreTm.text = MapText.GetDayTimeText(dayTimeSeconds);
		scoreTm.gameObject.SendMessage("TextChanged");


		ratingTm.gameObject.SetActive(true);
		if(isSocial && !testLocalSocial)
			ratingTm.text = Trl.Get("tCommunityRating") + ":";
		else
			ratingTm.gameObject.SetActive(false);

		// Only the first Repaint after Show queries the server, and only for a downloaded
		// community campaign with a known cloud guid.
		if(!repainted && isSocial && !testLocalSocial && cloudCampaignGuid != 0)
		{
			socialParamsRequest = ServerWWW.GetLevelSaveParams(cloudCampaignGuid, true,
				(object obj) => { CallbackGetSocialParamsResult(obj); },
				(ServerWWWErrorCode e) => { CallbackGetSocialParamsError(e); });
		}

		repainted = true;
	}


	void CallbackGetSocialParamsResult(object obj)
	{
		var item = (ServerCustomCampaignItem)obj;
		if(item == null)
			return;

		// A whole average prints without decimals, e.g. 4 gives "4/5", otherwise with one decimal,
		// e.g. 3.5 gives "3.5/5"; with no ratings a not-available text is shown.
		ratingTm.text = Trl.Get("tCommunityRating") + ": " +
			((item.rating_cnt > 0) ? item.rating_avrg.ToString((item.rating_avrg == (int)item.rating_avrg) ? "0" : "0.0") + "/" + 5.ToString() :
			Trl.Get("tCommunityCampaignInfoRating_NotAvailable"));
		ratingTm.gameObject.SendMessage("TextChanged");

		// The leaderboard position is shown only when positive, for example "12.".
		if(useLeaderboard && item.playerScore != null && item.playerScore.position > 0)
			ourLeaderboardPosTm.text = item.playerScore.position.ToString() + ".";

		// The author falls back to the account id in brackets when the player name is empty.
		authorTm.text = Trl.Get("tCommunityCampaignInfoAuthor") + " " + ((item.player_name.Length > 0) ? item.player_name : "[" + item.account_id.ToString() + "]") + "   ";
		authorTm.gameObject.SendMessage("TextChanged");
	}


	void CallbackGetSocialParamsError(ServerWWWErrorCode error)
	{
		Debug.Log("CallbackGetSocialParamsError " + error.ToString());
		socialParamsRequest = null;
	}


	internal void OnChoose()
	{
		// SetCurrent comes first so the following Repaint sees this id as current before the
		// player state is switched and the game is started from the main menu.
		Campaign.SetCurrent(this.id);
		Repaint();
		Player.Init();
		Player.SetCurrentCampaign(this.id);
		Player.RaiseCommonChangesCounter(true);
		gameObject.SetActive(false);
		MainMenu.instance.OnStartGame2(true);
	}


	internal void OnDeleteSave()
	{
		StartCoroutine(DeleteSaveYielded());
	}


	IEnumerator DeleteSaveYielded()
	{
		Dialogue.ShowYesNo(Trl.Get(Platform.useIAP && !Platform.inappsForGold ? "tDeleteSelCampaignSaveWarningInfo1" : "tDeleteSelCampaignSaveWarningInfo1_noIAP"), "", "");

		// The dialog is polled once per frame, and its result is read only after it closes.
		while(Dialogue.IsVisible())
			yield return null;

		CallbackDeleteSaveResult(Dialogue.result);
	}


	void CallbackDeleteSaveResult(bool ret)
	{
		if(!ret)
			return;

		Player.DeleteSave(id);
		Repaint();
	}


	internal void OnShowLeaderboard()
	{
		long campaignGuid;
		
		// Without a cloud guid for this id the leaderboard cannot be opened and the click does
		// nothing.
		if(!Player.GetCampaignCloudGuid(id, out campaignGuid))
			return;

		gameObject.SetActive(false);
		var ldws = wndLeaderboard.GetComponent<WindowLeaderboard>();
		if(ldws != null)
			ldws.InitGuid(campaignGuid);
		wndLeaderboard.SetActive(true);
	}


	void OnDownload()
	{
		StartCoroutine(DownloadSocialYielded());
	}


	IEnumerator DownloadSocialYielded()
	{
		Dialogue.ShowYesNo(Trl.Get("tCommunityQuestionDownloadSocial"), "", "");

		while(Dialogue.IsVisible())
			yield return null;

		CallbackDownloadSocialResult(Dialogue.result);
	}
	
	
	void CallbackDownloadSocialResult(bool ret)
	{
		if(!ret)
			return;

		// Any earlier download is cancelled so requestLevelSave only ever holds the newest
		// request.
		CancelRequestLevelSave();

		requestLevelSave = ServerWWW.GetLevelSave(cloudCampaignGuid,
			(object resp) => { CallbackGetLevelSaveResult(resp); },
			(ServerWWWErrorCode e) => { CallbackGetLevelSaveError(e); });
	}


	void CancelRequestLevelSave()
	{
		if(requestLevelSave != null)
		{
			requestLevelSave.CancelRequest();
			requestLevelSave = null;
		}
	}
	
	
	void CallbackGetLevelSaveResult(object obj)
	{
		requestLevelSave = null;

		ServerCustomCampaignItem item = (ServerCustomCampaignItem)obj;

		if(item == null) // the server has no such campaign
			return;
		// An empty save payload is ignored too, leaving the campaign not downloaded.
		if(item.save.Length == 0)
			return;

		// After the save is added, Repaint re-reads the downloaded state and updates the buttons.
		Player.AddDownloadedSocialCampaign(item.guid, item.save);
		Repaint();
	}
	
	
	void CallbackGetLevelSaveError(ServerWWWErrorCode e)
	{
		requestLevelSave = null;
		Debug.Log("CallbackGetLevelSaveError " + e.ToString());
	}
	
	
	void OnUninstall()
	{
		StartCoroutine(UninstallSocialYielded());
	}
	
	
	IEnumerator UninstallSocialYielded()
	{
		Dialogue.ShowYesNo(Trl.Get("tCommunityQuestionUninstallSocial"), "", "");

		while(Dialogue.IsVisible())
			yield return null;

		CallbackUninstallSocialResult(Dialogue.result);
	}
	
	
	void CallbackUninstallSocialResult(bool ret)
	{
		if(!ret)
			return;

		// Uninstalling removes the id from the downloaded list and also deletes any save for it.
		Player.RemoveDownloadedSocialCampaignId(id);
		Player.DeleteSave(id);
		Repaint();
	}
}
