/*
 * Window listing the campaigns the player can open, with buttons to the level editor and the
 * community campaigns behind a terms-of-use check. Each time it is enabled it collects standard
 * and social ids, drops social ones not downloaded, and builds a grid in which FilterCampaign
 * hides developer campaigns and ItemBuilt labels each entry and marks the current one. Choosing an
 * entry hides the list and shows the details window with that id.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;


public class CampaignList : Window
{
	/// <summary>
	/// Developer campaign ids are hidden by FilterCampaign outside editor and test builds;
	/// leaderboardCampaignsIds is read by the details window.
	/// </summary>
	public static string[] devCampaignsIds = { "1", "3", "5", "7" };
	public static string[] allowEditorDevCampaignsIds = { "7" };
	public static string[] leaderboardCampaignsIds = { "4", "6" };

	[SerializeField] Window details;
	[SerializeField] WindowItem prefab;
	[SerializeField] MUI_ClippedScroll scroll;
	[SerializeField] Material activeMat;
	[SerializeField] Material activeSelMat;
	[SerializeField] Material completedMat;
	[SerializeField] Material completedSelMat;
	[SerializeField] Material authorSocialMat;
	[SerializeField] Material authorSocialSelMat;
	[SerializeField] Material authorStandardMat;
	[SerializeField] Material authorStandardSelMat;
	[SerializeField] Color colorTextSel;
	[SerializeField] GameObject hideIfNoSocial;
	[SerializeField] float scrollSizeIfNoSocial;
	[SerializeField] GameObject socialCampaignsWindow;
	[SerializeField] GameObject termsOfUseWindow;


	public static bool showSocial
	{
		get { return !Platform.nintendoSwitch; }
	}


	RadioGroup group;
	string[] campaigns;
	int activeIndex = -1;
	bool editorAfterTermsOfUse = false;


	void Awake()
	{
		// Without social campaigns the social section is hidden and the scroll area shrinks to
		// scrollSizeIfNoSocial.
		if(!showSocial)
		{
			hideIfNoSocial.SetActive(false);
			if(scroll != null)
				scroll.scrollSize.y = scrollSizeIfNoSocial;
		}

		group = scroll.container.GetComponent<RadioGroup>();
	}


	void OnEnable()
	{
		// activeIndex is reset here and set by ItemBuilt when the current campaign is built, so a
		// list without it leaves no item selected.
		activeIndex = -1;

		EmptyHolder(scroll);

		var camps = new List<string>(Campaign.GetActiveCampaigns(Campaign.Type.Num));
		// The loop runs backwards so RemoveAt does not shift entries still to be checked.
		for(int i = camps.Count-1; i >= 0; i--)
		{
			if(Campaign.GetType(camps[i]) != Campaign.Type.Social)
				continue;

			if(!Player.IsTypeDownloadedSocialCampaignId(camps[i]))
				camps.RemoveAt(i);
		}

		campaigns = camps.ToArray();

		// The prefab is active only while the grid is built from it.
		prefab.gameObject.SetActive(true);
		BuildListGrid(campaigns.Length, 1, 0, 1.25f, GridAlignment.Side, scroll, prefab.transform, prefab, FilterCampaign, ItemBuilt);
		prefab.gameObject.SetActive(false);

		group.Init();

		if(activeIndex != -1)
			group.SetActiveItem(activeIndex);
	}


	/// <summary>
	/// In the editor (unless read-only testing is on) or in a test build, every campaign passes
	/// except on Nintendo Switch; elsewhere an id such as "3" from devCampaignsIds is hidden.
	/// </summary>
	bool FilterCampaign(int idx)
	{
		// developer campaigns
		if((Platform.editor && (TestingHelper.instance == null || !TestingHelper.instance.testReadonlyInEditor)) || Platform.test_build)
		{
			if(!Platform.nintendoSwitch)
				return true; // allow dev campaigns anyway in editor by default
		}

		return System.Array.IndexOf<string>(devCampaignsIds, campaigns[idx]) == -1;
	}


	void ItemBuilt(int idx, int listIdx, Component c)
	{
		string id = campaigns[idx];
		WindowItem item = (WindowItem)c;

		item.GetComponent<MUI_click_CallFunction_String>().param = id;
		item.textMeshes[0].text = CampaignLocalization.GetName(id);

		bool social = Campaign.GetType(id) == Campaign.Type.Social;

		if(social && !Player.IsTypeDownloadedSocialCampaignId(id))
			item.textMeshes[0].text += " <color=blue>" + Trl.Get("tSocialCampaignTestMode") + "</color>";

		if(id == Campaign.CurrentId)
			item.textMeshes[0].color = colorTextSel;

		int score;
		bool finished;
		int dayTimeSeconds;
		Player.GetCampaignSaveInfo(id, out dayTimeSeconds, out score, out finished);

		int firstRHIdx = 1;

		// Social entries use renderers[1] for the author badge and renderers[0] for progress;
		// standard entries hide renderers[0] and use renderers[1] for progress.
		if(social)
		{
			item.renderers[1].sharedMaterial = (id == Campaign.CurrentId) ? authorSocialSelMat : authorSocialMat;
			firstRHIdx = 0;
		}
		else
		{
			item.renderers[0].gameObject.SetActive(false);
		}

		if(finished)
		{
			item.renderers[firstRHIdx].sharedMaterial = (id == Campaign.CurrentId) ? completedSelMat : completedMat;
		}
		else if(Player.HasSave(id))
		{
			item.renderers[firstRHIdx].sharedMaterial = (id == Campaign.CurrentId) ? activeSelMat : activeMat;
		}
		else
		{
			// Without progress the progress renderer is hidden; for a standard entry both
			// renderers end up hidden.
			item.renderers[firstRHIdx].gameObject.SetActive(false);
			if(!social)
				item.renderers[0].gameObject.SetActive(false);
		}

		if(id == Campaign.CurrentId)
			activeIndex = listIdx;
	}


	internal void Choose(string id)
	{
		Hide();
		details.Show(id);
	}


	void OnClickLevelEditor()
	{
		// editorAfterTermsOfUse remembers which button opened the terms window, so acceptance
		// stores the matching key and reruns that handler, which then finds the key and continues.
		if(!PlayerPrefs.HasKey("TermsOfUseAccepted_Editor"))
		{
			editorAfterTermsOfUse = true;
			gameObject.SetActive(false);
			termsOfUseWindow.SetActive(true);
		}
		else
		{
			MUI_click_LoadScene_Fade.LoadScane("LevelEditor", 1f);
		}
	}


	void OnClickSocialCampaigns()
	{
		if(!PlayerPrefs.HasKey("TermsOfUseAccepted_Campaigns"))
		{
			editorAfterTermsOfUse = false;
			gameObject.SetActive(false);
			termsOfUseWindow.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
			socialCampaignsWindow.SetActive(true);
		}
	}


	void OnShowHelpDialogue()
	{
		Dialogue.Show(Trl.Get(Platform.useIAP && !Platform.inappsForGold ? "tD_CampaignsInfo" : "tD_CampaignsInfo_noIAP"));
	}


	void OnAcceptTermsOfUse()
	{
		// The accepted flag is saved at once, before the handler is rerun and reads it back.
		PlayerPrefs.SetInt(editorAfterTermsOfUse ? "TermsOfUseAccepted_Editor" : "TermsOfUseAccepted_Campaigns", 1);
		PlayerPrefs.Save();

		if(editorAfterTermsOfUse)
			OnClickLevelEditor();
		else
			OnClickSocialCampaigns();
	}
}
