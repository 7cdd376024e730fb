/*
 * Shows a paged list of community campaigns fetched from the server, filtered by author name and
 * sorted by a chosen option, and lets the player open a campaign's details or rate it.
 * RequestCampaigns cancels any pending request and asks for one page plus one extra entry; the
 * result callback appends at most one page to the cached campaigns list and uses the extra entry
 * only to learn whether another page exists. FillItems rebuilds the visible rows from that cache
 * starting at itemsStartIndex, so going back, or forward through pages already loaded, needs no
 * request. The sort choice and author name are restored in Awake and saved in OnDestroy, and a
 * request cut off by disabling is sent again on the next enable.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Rewired;

public class WindowCommunity : MonoBehaviour
{
	[SerializeField]
	CampaignDetails detailsWnd;
	public TextMesh textSortBy;
	public MUI_InputText inputAuthorName;
	public GameObject itemPrefab;
	public GameObject itemPrefabNext;
	public Color finishedCampaignTextColor;
	public TextMesh requestStatus;
	public TextMesh requestStatusProgress;
	public GameObject prevPageButton;
	public GameObject nextPageButton;
	public Material materialPrevPageDisabled;
	public Material materialNextPageDisabled;
	public TextMesh textPageNumber;
	public WindowCommunityRate rateWindow;

    public enum eSortBy
    {
		CompletedMissions,
		Rating,
		New,
		Random,
		CompletedCampaigns,
	};
    /// <summary>
    /// Options cycled by the sort buttons. CompletedCampaigns is not among them, so if that value
    /// is restored from save, OnSetSortBy finds no match and the sort cannot be changed with the
    /// buttons.
    /// </summary>
    protected static eSortBy[] sortByOptions = new eSortBy[]{ eSortBy.CompletedMissions, eSortBy.Rating, eSortBy.New, eSortBy.Random };

	public enum eDifficulty
	{
		All = 0,
		Easy = 1,
		Medium = 2,
		Hard = 3,
	};

	public const int minRating = 1;
	/// <summary>
	/// Denominator shown after each average rating, as in "4.5/5".
	/// </summary>
	public const int maxRating = 5;

	protected eSortBy selectSortBy;
	protected bool requestCampaignsAfterEnable = false;
	/// <summary>
	/// Pending server request, or null. While it is non-null, progress dots animate, Update holds
	/// off rebuilding rows and OnNextPage ignores clicks.
	/// </summary>
	protected ServerWWW requestCampaigns = null;
	/// <summary>
	/// Every campaign loaded since the last reset, indexed by absolute position; each forward
	/// request adds at most one page.
	/// </summary>
	protected List<ServerCustomCampaignItem> campaigns = new List<ServerCustomCampaignItem>();
	public int itemsRows = 6;
	/// <summary>
	/// Absolute index in campaigns of the first visible row. It only moves by itemsRows or resets
	/// to 0, so it stays a multiple of itemsRows.
	/// </summary>
	protected int itemsStartIndex = 0;
	/// <summary>
	/// Total reported by the server, or -1 until a result brings a non-negative total; while it is
	/// not positive the page label omits the total.
	/// </summary>
	protected int campaignsTotalCount = -1;
	protected List<GameObject> currItems = new List<GameObject>();
	/// <summary>
	/// True when the last response held more than itemsRows entries.
	/// </summary>
	protected bool haveMoreCampaigns = false;
	protected float lastStatusProgressTime = 0.0f;
	protected bool lastCheckTranslateTexts = false;
	/// <summary>
	/// Original button materials, captured so FillItems can switch back after showing the disabled
	/// ones.
	/// </summary>
	protected Material materialPrevPageEnabled;
	protected Material materialNextPageEnabled;
	protected bool prevButtonEnabled = false;
	protected bool nextButtonEnabled = false;
	protected ControllerSelectionWindow controllerWnd;
	protected long downloadCampaignGuid = 0;

	void Awake()
	{
		// Without a saved value the sort keeps the enum default, CompletedMissions.
		if (SaveWrapper.HasKey("CommunitySelectedSortBy"))
			selectSortBy = (eSortBy)SaveWrapper.GetInt("CommunitySelectedSortBy");
		inputAuthorName.text = SaveWrapper.GetString("CommunitySelectedAuthor");

		controllerWnd = GetComponent<ControllerSelectionWindow>();
		if (controllerWnd != null)
			controllerWnd.SetCallbackNextControlFromDir(CallbackGetNextControlFromDir);
	}

	void Start()
	{
		itemPrefab.SetActive(false);
		itemPrefabNext.SetActive(false);
		// Captured before any FillItems call can replace these materials with the disabled ones.
		materialPrevPageEnabled = prevPageButton.GetComponent<Renderer>().material;
		materialNextPageEnabled = nextPageButton.GetComponent<Renderer>().material;
		UpdateSortBy();

		RequestCampaigns(true);
	}

	void OnEnable()
	{
		if (rateWindow != null)
			rateWindow.gameObject.SetActive(false);

		ShowRequestStatus("");
		if (requestCampaignsAfterEnable)
		{
			// Flag is cleared first so this enable triggers only one new request.
			requestCampaignsAfterEnable = false;
			RequestCampaigns(true);
		}
	}

	void OnDisable()
	{
		MUI_data.Save();
		// The flag is set only while a request is in flight, and must be checked before
		// CancelRequestCampaigns nulls the field.
		if (requestCampaigns != null)
			requestCampaignsAfterEnable = true;
		CancelRequestCampaigns();
	}

	void OnDestroy()
	{
		SaveWrapper.SetInt("CommunitySelectedSortBy", (int)selectSortBy);
		SaveWrapper.SetString("CommunitySelectedAuthor", inputAuthorName.text);
		SaveWrapper.Save();
	}

	void Update()
	{
		UpdateStatusProgress();

		// While a request is pending, lastCheckTranslateTexts is left as it was, so the check
		// repeats each frame and the rows are rebuilt once the request finishes.
		if (MUI_data.Get(eCheck.translate_texts) != lastCheckTranslateTexts && requestCampaigns == null)
		{
			lastCheckTranslateTexts = MUI_data.Get(eCheck.translate_texts);
			FillItems();
		}
	}

	void OnSortByPrev()
	{
		OnSetSortBy(-1);
	}

	void OnSortByNext()
	{
		OnSetSortBy(1);
	}

	/// <summary>
	/// Moves through sortByOptions with wrap-around. With four options, Random (index 3) plus 1
	/// wraps to CompletedMissions, and CompletedMissions minus 1 wraps to Random. The break is
	/// needed because i has been changed.
	/// </summary>
	void OnSetSortBy(int dir)
	{
		for (int i = 0; i < sortByOptions.Length; i++)
		{
			if (selectSortBy == sortByOptions[i])
			{
				i += dir;
				if (i < 0)
					i = sortByOptions.Length - 1;
				if (i >= sortByOptions.Length)
					i = 0;
				selectSortBy = sortByOptions[i];
				UpdateSortBy();
				RequestCampaigns(true);
				break;
			}
		}
	}

	void UpdateSortBy()
	{
		// The localization key is built from the enum name, e.g. "tCommunitySelectSortBy_Rating".
		textSortBy.text = Trl.GetFormat("tCommunitySelectSortByFormat", Trl.Get("tCommunitySelectSortBy_" + selectSortBy.ToString()));
		textSortBy.SendMessage("TextChanged");
	}

	void OnSearch()
	{
		RequestCampaigns(true);
	}

	void OnClearAuthorName()
	{
		// Clearing an already empty name sends no request.
		if (inputAuthorName.text.Length > 0)
		{
			inputAuthorName.text = "";
			RequestCampaigns(true);
		}
	}

	void CancelRequestCampaigns()
	{
		if (requestCampaigns != null)
		{
			requestCampaigns.CancelRequest();
			requestCampaigns = null;
		}
	}

	/// <summary>
	/// Called through SendMessage by the rate window after the server accepts a rating; rows are
	/// redrawn from the cache without a new request.
	/// </summary>
	public void OnSentRate()
	{
		FillItems();
	}

	/// <summary>
	/// With reset, the cache is dropped and page 0 is requested, with an empty list drawn at once.
	/// Without it, the cache is kept and only the visible rows are cleared while the page at the
	/// already advanced itemsStartIndex loads.
	/// </summary>
	void RequestCampaigns(bool reset)
	{
		CancelRequestCampaigns();
		haveMoreCampaigns = false;

		if (reset)
		{
			campaigns.Clear();
			campaignsTotalCount = -1;
			itemsStartIndex = 0;
			FillItems();
		}
		else
		{
			ClearItems();
		}

		ShowRequestStatus(Trl.Get("tCommunityStatusLoadingData"));

		if(reset)
			textPageNumber.text = "";

		int getFromId = -1;
		// Asks for itemsRows + 1 entries starting at itemsStartIndex. With 6 rows and start 12 it
		// asks for 7 entries from 12; a seventh result only marks that a next page exists.
		requestCampaigns = ServerWWW.GetLevelsList(getFromId, eDifficulty.All, selectSortBy, inputAuthorName.text, null, 0, itemsStartIndex, itemsRows + 1, CallbackGetLevelsListResult, CallbackGetLevelsListError);
	}

	void CallbackGetLevelsListResult(object obj, int totalCount)
	{
		requestCampaigns = null;
		ShowRequestStatus("");

		List<ServerCustomCampaignItem> levelsSearch = (List<ServerCustomCampaignItem>)obj;
		// The empty-list message is shown only for the first page.
		if (levelsSearch.Count == 0 && itemsStartIndex == 0)
		{
			ShowRequestStatus(Trl.Get("tCommunityStatusEmptyList"));
		}

		// With 6 rows, 7 results set haveMoreCampaigns and only 6 are cached.
		haveMoreCampaigns = levelsSearch.Count > itemsRows;

		int cnt = Mathf.Min(levelsSearch.Count, itemsRows);
		for (int i = 0; i < cnt; i++)
			campaigns.Add(levelsSearch[i]);

		// A negative total leaves the earlier total in place.
		if (totalCount >= 0)
			campaignsTotalCount = totalCount;

		FillItems();
	}

	void CallbackGetLevelsListError(ServerWWWErrorCode e)
	{
		requestCampaigns = null;
		// A missing author gets its own message; every other error shows the localized text plus
		// the error code name.
		if (e == ServerWWWErrorCode.ErrorAuthorNotFound)
		{
			ShowRequestStatus(Trl.Get("tCommunityStatusErrorAuthorNotFound"));
		}
		else
		{
			ShowRequestStatus(Trl.Get("tCommunityStatusErrorLoading") + "\n(" + e.ToString() + ")");
		}
	}

	/// <summary>
	/// While a request is pending, cycles ".", "..", "..." with one step every 0.6 seconds;
	/// otherwise hides the progress text.
	/// </summary>
	void UpdateStatusProgress()
	{
		if (requestStatusProgress == null)
			return;

		if (requestCampaigns != null)
		{
			if(!requestStatusProgress.gameObject.activeSelf)
			{
				requestStatusProgress.gameObject.SetActive(true);
				lastStatusProgressTime = Time.time;
				requestStatusProgress.text = ".";
			}

			if (Time.time - lastStatusProgressTime >= 0.6f)
			{
				lastStatusProgressTime = Time.time;
				if (requestStatusProgress.text.Length < 3)
					requestStatusProgress.text += ".";
				else
					requestStatusProgress.text = ".";
			}
		}
		else if (requestStatusProgress.gameObject.activeSelf)
			requestStatusProgress.gameObject.SetActive(false);
	}

	void ShowRequestStatus(string status)
	{
		if (requestStatus == null)
			return;

		// An empty string hides the status line instead of showing blank text.
		if(status.Length == 0)
			requestStatus.gameObject.SetActive(false);
		else
		{
			if (!requestStatus.gameObject.activeSelf)
				requestStatus.gameObject.SetActive(true);
			requestStatus.text = status;
			requestStatus.gameObject.SendMessage("TextChanged");
		}
	}

	void ClearItems()
	{
		for (int i = 0; i < currItems.Count; i++)
			Destroy(currItems[i]);
		currItems.Clear();
	}

	/// <summary>
	/// Rows are cloned from the template, stepping down by the vertical offset between itemPrefab
	/// and itemPrefabNext. The template is active only during cloning so the clones start active.
	/// Each clone gets its absolute campaign index through MUI_SetParam.
	/// </summary>
	void FillItems()
	{
		ClearItems();

		// With start 6, 6 rows and 10 cached campaigns, rows 6 to 9 are drawn.
		int num = Mathf.Min(itemsStartIndex + itemsRows, campaigns.Count);
		itemPrefab.SetActive(true);
		Vector3 pos = itemPrefab.transform.position;
		float dy = itemPrefabNext.transform.position.y - itemPrefab.transform.position.y;
		for (int i = itemsStartIndex; i < num; i++)
		{
			GameObject obj = Instantiate(itemPrefab, pos, itemPrefab.transform.rotation, itemPrefab.transform.parent);
			pos.y += dy;
			obj.SendMessage("MUI_SetParam", i, SendMessageOptions.DontRequireReceiver);

			currItems.Add(obj);

			ServerCustomCampaignItem campaign = campaigns[i];

			WindowCommunityItemLine script = obj.GetComponent<WindowCommunityItemLine>();

			string rateText;
			// An average of 0 leaves the rating text empty.
			if (campaign.rating_avrg == 0)
				rateText = "";
			else
			{
				// Rounds to one decimal: 4.46 gives "4.5/5", and exactly 4 gives "4/5". The format
				// is chosen on the unrounded value, so 3.96 gives "4.0/5".
				float rv = Mathf.Round(campaign.rating_avrg * 10) / 10;
				rateText = rv.ToString(campaign.rating_avrg == (int)campaign.rating_avrg ? "0" : "0.0") + "/" + maxRating.ToString();
			}
				
			script.title.text = campaign.title;
			if (Platform.editor)
				script.title.text += " [" + campaign.guid.ToString () + "]";

			if (Player.IsFinishedCustomCampaign(campaign.guid))
			{
				script.title.color = finishedCampaignTextColor;
			}

			script.title.gameObject.SendMessage ("TextChanged");

			script.rating.text = rateText;
			script.rating.gameObject.SendMessage ("TextChanged");
		}
		itemPrefab.SetActive(false);

		prevButtonEnabled = itemsStartIndex > 0;
		prevPageButton.GetComponent<Renderer>().material = prevButtonEnabled ? materialPrevPageEnabled : materialPrevPageDisabled;
		prevPageButton.SendMessage("SetEnabled", prevButtonEnabled);
		// Next is enabled if the cache holds entries beyond this page or the server reported more.
		nextButtonEnabled = itemsStartIndex + itemsRows < campaigns.Count || haveMoreCampaigns;
		nextPageButton.GetComponent<Renderer>().material = nextButtonEnabled ? materialNextPageEnabled : materialNextPageDisabled;
		nextPageButton.SendMessage("SetEnabled", nextButtonEnabled);

		// With total 13 and 6 rows, (13 + 5) / 6 gives 3 pages, so start 6 shows "2/3".
		if (campaignsTotalCount > 0)
			textPageNumber.text = Trl.GetFormat("tCommunityPageNumFormat", (itemsStartIndex / itemsRows + 1).ToString() + "/" + ((campaignsTotalCount + itemsRows - 1) / itemsRows).ToString());
		else
			textPageNumber.text = Trl.GetFormat("tCommunityPageNumFormat", (itemsStartIndex / itemsRows + 1).ToString());

		textPageNumber.gameObject.SendMessage("TextChanged");

		// Moves gamepad selection off a page button that just became disabled, but only when the
		// other page button is enabled.
		if (controllerWnd != null && controllerWnd.GetSelectedObject() == prevPageButton && !prevButtonEnabled && nextButtonEnabled)
			controllerWnd.SelectObject(nextPageButton);
		else if (controllerWnd != null && controllerWnd.GetSelectedObject() == nextPageButton && !nextButtonEnabled && prevButtonEnabled)
			controllerWnd.SelectObject(prevPageButton);
	}

	/// <summary>
	/// Snaps the direction to its stronger axis and handles only moves from a list row. Down goes
	/// to the next row, then the next page button, then the previous page button; up goes to the
	/// previous row. Every other case returns null.
	/// </summary>
	GameObject CallbackGetNextControlFromDir(GameObject selected, Vector2 selDir)
	{
		if(Mathf.Abs(selDir.x) > Mathf.Abs(selDir.y))
			selDir.y = 0;
		else
			selDir.x = 0;
		for (int i = 0; i < currItems.Count; i++)
		{
			WindowCommunityItemLine script = currItems[i].GetComponent<WindowCommunityItemLine>();
			if (selected == currItems[i])
			{
				if (selDir.y < 0)
				{
					if (i + 1 < currItems.Count)
						return currItems[i + 1];
					else if (nextButtonEnabled)
						return nextPageButton;
					else if (prevButtonEnabled)
						return prevPageButton;
				}
				else if (selDir.y > 0)
				{
					if (i > 0)
						return currItems[i - 1];
				}
			}
		}

		return null;
	}

	void OnPrevPage()
	{
		// Earlier pages are always in the cache, so no request is needed.
		if(itemsStartIndex > 0)
		{
			itemsStartIndex -= itemsRows;
			FillItems();
		}
	}

	void OnNextPage()
	{
		// The next page is already cached, so it is only redrawn.
		if (itemsStartIndex + itemsRows < campaigns.Count)
		{
			itemsStartIndex += itemsRows;
			FillItems();
		}
		else if (haveMoreCampaigns)
		{
			if (requestCampaigns != null) // request still pending
				return;

			// Advanced before the request because RequestCampaigns fetches from itemsStartIndex;
			// with a reset it goes back to 0.
			itemsStartIndex += itemsRows;
			bool resetSearch = false;
			if (selectSortBy == eSortBy.Random && (itemsStartIndex / itemsRows) == 10)
				resetSearch = true; // many random tries are not efficient, let's start from the beginning (the first will still be fresh if it was not played)
			RequestCampaigns(resetSearch);
		}
	}

	void OnSelectedCampaign(int idx)
	{
		// idx is the absolute index given to each row through MUI_SetParam.
		if (idx < 0 || idx >= campaigns.Count)
			return;

		gameObject.SetActive(false);
		detailsWnd.Show(campaigns[idx]);
	}
		
	void OnRateCampaign (int idx)
	{
		if (idx < 0 || idx >= campaigns.Count)
			return;
		
		ShowRating (campaigns[idx]);
	}

	void ShowRating(ServerCustomCampaignItem campaign)
	{
		if (rateWindow != null)
			rateWindow.Show (campaign.guid, gameObject);
	}
}

/// <summary>
/// Holds the title and rating text of one list row, filled in by WindowCommunity.FillItems.
/// </summary>
public class WindowCommunityItemLine : MonoBehaviour
{
	public TextMesh title;
	public TextMesh rating;
}
