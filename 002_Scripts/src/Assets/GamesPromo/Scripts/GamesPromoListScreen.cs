/*
 * Shows a scrollable list of promoted games with more-info, link and install buttons, plus a
 * newsletter checkbox. If the shared list is not ready, a placeholder stays up. Update then waits
 * until the list exists and every icon texture has downloaded, and only then builds one row per
 * entry. Buttons are given the entry's index into GamesPromoConfig.GetGames(), and the click
 * handlers check that index before using it. A more-info click is delayed briefly for screenshots,
 * then this screen hides and gameScreen takes over.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class GamesPromoListScreen : MonoBehaviour 
{
	public const string resourcesFolder = "GamesPromo";

	public GameObject scroller;
	public GameObject initializingInfo;
	public GameObject itemPrefab;
	public GameObject itemPrefabNextPos;
	public CloudSave_Checkbox newsletterCheckbox;
	public GameObject newsletterCheckboxDisabled;
	public GamePromoScreen gameScreen;

	protected int showMoreInfoIdx = -1; // -1 or show now
	protected float showMoreInfoClickTime;

	void Start ()
	{
		if (GamesPromoConfig.GetGames () != null) // already initialized
		{
			scroller.SetActive (true);
			initializingInfo.SetActive (false);

			FillGamesItems ();
		}
		else // not initialized now 
		{
			scroller.SetActive (false);
			initializingInfo.SetActive (true);

			GamesPromoConfig.Log ("GamesPromoListScreen - waiting for initialize");
		}
	}

	void OnEnable ()
	{
		newsletterCheckbox.gameObject.SetActive (true);
		// The checkbox is reset from the session each time the screen is enabled, which undoes the
		// disabled swap made when the user was not logged in.
		newsletterCheckbox.isChecked = CloudSave_UserSession.newsletter_agree;
		newsletterCheckboxDisabled.SetActive (false);
	}

	void OnDisable ()
	{
		showMoreInfoIdx = -1;
		showMoreInfoClickTime = 0;
	}

	void Update ()
	{
		// The loop stops at the first icon not yet downloaded, so reaching the end means every
		// icon is ready. Hiding initializingInfo stops this check from running again.
		if (initializingInfo.activeSelf && GamesPromoConfig.GetGames () != null) // checking is initialization done
		{
			int i = 0;
			for (; i < GamesPromoConfig.GetGames ().Count; i++)
			{
				if (!TextureWWWDownloader.GetTexture (GamesPromoConfig.GetGames () [i].iconFile, resourcesFolder).done)
				{
					break;
				}
			}
			if (i >= GamesPromoConfig.GetGames ().Count) // all icons are loaded, initialized done
			{
				GamesPromoConfig.Log ("Initializing done");
				scroller.SetActive (true);
				initializingInfo.SetActive (false);

				FillGamesItems ();
			}
		}
		if (showMoreInfoIdx >= 0)
		{
			// Waits at most one second after the click, or less when there are no screenshots or
			// the first screenshot has loaded. Only the first screenshot is checked.
			if (GamesPromoConfig.GetGames () [showMoreInfoIdx].screensFiles.Count == 0 || TextureWWWDownloader.GetTexture (GamesPromoConfig.GetGames () [showMoreInfoIdx].screensFiles [0]).done || Time.time - showMoreInfoClickTime >= 1) // screenshots are loaded or too long loading
			{
				gameScreen.Init (GamesPromoConfig.GetGames () [showMoreInfoIdx]);
				gameObject.SetActive (false);
				gameScreen.gameObject.SetActive (true);
				showMoreInfoIdx = -1;
				showMoreInfoClickTime = 0;
			}
		}
	}

	void FillGamesItems ()
	{
		Vector3 pos = itemPrefab.transform.position;
		// Rows are stacked using the offset from the prefab to its next-position marker, ignoring
		// depth. A prefab at y 0 and a marker at y -2 give a step of +2, and pos -= step puts each
		// following row 2 lower.
		Vector3 step = itemPrefab.transform.position - itemPrefabNextPos.transform.position;
		itemPrefabNextPos.SetActive (false);
		itemPrefab.SetActive (false);
		step.z = 0;

		List <GamesPromoConfig.GameInfo> games = GamesPromoConfig.GetGames ();
		for (int i = 0; i < games.Count; i++)
		{
			GameObject current = Instantiate (itemPrefab, pos, itemPrefab.transform.rotation);
			pos -= step;
			current.transform.parent = itemPrefab.transform.parent;
			current.transform.localScale = itemPrefab.transform.localScale; // important
			current.SetActive (true);
			GamesPromoItem item = current.GetComponent <GamesPromoItem> ();

			item.icon.GetComponent <Renderer> ().material.mainTexture = TextureWWWDownloader.GetTexture (games [i].iconFile, resourcesFolder).texture;
			item.bkgNormal.SetActive (!games [i].isNew);
			item.bkgNewGame.SetActive (games [i].isNew);
			// The new label shows only for an isNew game that also has an install link.
			item.newLabel.SetActive (games [i].isNew && games [i].installLink.Length > 0);
			item.title.text = games [i].title;
			item.title.gameObject.SendMessage ("TextChanged", SendMessageOptions.DontRequireReceiver);
			item.info.text = games [i].info;
			item.info.gameObject.SendMessage ("TextChanged", SendMessageOptions.DontRequireReceiver);
			// The row's index into GetGames() is sent with MUI_SetParam to the icon and to each
			// button that stays visible.
			item.icon.SendMessage ("MUI_SetParam", i, SendMessageOptions.DontRequireReceiver);

			// More info appears only for games with a description and no open link. A game with
			// both gets the link button instead, and its click leads to the same detail screen.
			if (games [i].descr.Length > 0 && games [i].openLink.Length == 0)
			{
				item.buttonMore.SendMessage ("MUI_SetParam", i);
			}
			else
			{
				item.buttonMore.SetActive (false);
			}
			if (games [i].installLink.Length > 0)
			{
				item.buttonInstall.SendMessage ("MUI_SetParam", i);
			}
			else
			{
				item.buttonInstall.SetActive (false);
			}
			if (games [i].openLink.Length > 0 && (games [i].openLink != "null" || games [i].descr.Length > 0))
			{
				item.buttonLink.SendMessage ("MUI_SetParam", i);
			}
			else
			{
				item.buttonLink.SetActive (false);
			}
		}

		// When a scroller is found among the children, it is resized to fit the new rows.
		MUI_ClippedScroll scroll = gameObject.GetComponentInChildren <MUI_ClippedScroll> ();
		if (scroll != null)
		{
			scroll.AutoAdjustToContents (true);
		}
	}

	// ------------------------------

	void OnClickMoreInfo (int gameIdx)
	{
		if (gameIdx < 0 || gameIdx >= GamesPromoConfig.GetGames ().Count)
		{
			return;
		}

		showMoreInfoIdx = gameIdx;
		showMoreInfoClickTime = Time.time; // show screen after screenshots are loaded or after a few seconds
	}

	void OnClickLink (int gameIdx)
	{
		if (gameIdx < 0 || gameIdx >= GamesPromoConfig.GetGames ().Count)
		{
			return;
		}

		GamesPromoConfig.GameInfo game = GamesPromoConfig.GetGames () [gameIdx];
		// When the game has a description, the link button opens the detail screen instead of the
		// URL.
		if (game.descr.Length > 0)
		{
			OnClickMoreInfo (gameIdx);
		}
		else
		{
			Application.OpenURL (game.openLink);
		}
	}

	void OnClickInstall (int gameIdx)
	{
		if (gameIdx < 0 || gameIdx >= GamesPromoConfig.GetGames ().Count)
		{
			return;
		}

		GamesPromoConfig.GameInfo game = GamesPromoConfig.GetGames () [gameIdx];
		// On Linux standalone, install opens the Steam overlay store page for the numeric app ID.
		// A missing or non-numeric ID does nothing.
		if (Platform.linuxStandalone)
		{
			uint appId;
			if (game.boundleID.Length > 0 && uint.TryParse (game.boundleID, out appId))
			{
				SteamFriends.ActivateGameOverlayToStore (new AppId_t (appId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
			}
		}
		else // MacStore, IOS, Android, WinStandalone, MacStandalone, Steam, WinStore
		{
			Application.OpenURL (game.installLink);
		}
	}

	void OnChangedSignToNewsletterCheckbox (bool signed)
	{
		// Without a login, the checkbox is unchecked and swapped for its disabled version.
		// Otherwise the choice goes to the newsletter delegate passed to Init.
		if (!CloudSave_UserSession.IsLoggedIn ())
		{
			newsletterCheckbox.isChecked = false;
			newsletterCheckbox.gameObject.SetActive (false);
			newsletterCheckboxDisabled.SetActive (true);
		}
		else
		{
			GamesPromoConfig.WWWRequest_SetNewsletterSetting (signed);
		}
	}
}
