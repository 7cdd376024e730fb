/*
 * Shows the leaderboard of one campaign, requested again each time the window is enabled, and
 * highlights the logged-in player's row. The guid from InitGuid is used if it is nonzero;
 * otherwise the current campaign's cloud guid is looked up, and with neither a failure message is
 * shown. The result callback clones a hidden template row for each score, then reports the
 * player's position or why none is given. Disabling cancels a pending request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowLeaderboard : MonoBehaviour
{
	public GameObject labels;
	public GameObject linePrefab;
	public GameObject nextLinePrefab;
	public Color ourScoreColor;
	public TextMesh playerInfo;
	public TextMesh requestInfo;

	/// <summary>
	/// 0 means unset. OnEnable writes the looked-up guid straight into this field, so a guid found
	/// once is reused on later enables.
	/// </summary>
	private long campaignGuid;

	List<GameObject> lines = new List<GameObject>();
	ServerWWW request = null;

	void Start()
	{
		linePrefab.SetActive(false);
		nextLinePrefab.SetActive(false);
	}

	public void InitGuid(long guid)
	{
		campaignGuid = guid;
	}

	void OnEnable()
	{
		// Old rows are cleared before a new request is sent.
		for (int i = 0; i < lines.Count; i++)
			Destroy(lines[i]);
		lines.Clear();

		labels.SetActive(false);
		playerInfo.gameObject.SetActive(false);
		requestInfo.gameObject.SetActive(true);
		requestInfo.text = Trl.Get("tCommunityLeaderboardGettingStatus");
		requestInfo.gameObject.SendMessage("TextChanged");

		if (campaignGuid != 0 || Player.GetCurrentCampaignCloudGuid (out campaignGuid))
			request = ServerWWW.GetCampaignLeaderboard (campaignGuid, true, CallbackGetLeaderboardResult, CallbackGetLeaderboardError);
		else
		{
			requestInfo.text = Trl.Get ("tCommunityLeaderboardFailedStatus");
			requestInfo.gameObject.SendMessage("TextChanged");
		}
	}

	void OnDisable()
	{
		// A pending request is canceled and dropped; the next enable starts a new one.
		if (request)
		{
			request.CancelRequest ();
			request = null;
		}
	}

	void CallbackGetLeaderboardResult(object ret)
	{
		request = null;

		labels.SetActive (true);
		requestInfo.gameObject.SetActive(false);

		for (int i = 0; i < lines.Count; i++)
			Destroy(lines[i]);
		lines.Clear();

		LeaderboardScore[] scores = (LeaderboardScore[])ret;
		linePrefab.SetActive(true);
		// Row spacing is the vertical offset between the template and the next-line marker.
		float dy = nextLinePrefab.transform.position.y - linePrefab.transform.position.y;
		Vector3 pos = linePrefab.transform.position;
		// Stays 0 when the player is not listed or is listed with position 0.
		int ourPos = 0;

		for (int i = 0; i < scores.Length; i++)
		{
			GameObject obj = Instantiate(linePrefab, pos, linePrefab.transform.rotation, linePrefab.transform.parent);
			WindowLeaderboardLine line = obj.GetComponent<WindowLeaderboardLine>();
			lines.Add(line.gameObject);

			pos.y += dy;

			line.player.text = scores[i].playerName;
			line.player.gameObject.SendMessage("TextChanged");

			// Position 0 shows a dash; its points are still shown when positive.
			if (scores[i].position == 0)
			{
				line.pos.text = "–";
				if (scores[i].points > 0)
					line.points.text = scores[i].points.ToString();
				else
					line.points.text = "–";
			}
			else
			{
				line.pos.text = scores[i].position.ToString() + ".";
				line.points.text = scores[i].points.ToString();
			}
			
			line.pos.gameObject.SendMessage("TextChanged");
			line.points.gameObject.SendMessage("TextChanged");

			// The player's own row is found by account id and tinted.
			if (scores[i].account_id == CloudSave_UserSession.logged_account_id)
			{
				ourPos = scores[i].position;
				line.pos.color = ourScoreColor;
				line.player.color = ourScoreColor;
				line.points.color = ourScoreColor;
			}
		}

		linePrefab.SetActive(false);

		// Lets an enclosing scroll area resize to the new rows.
		MUI_ClippedScroll scroll = linePrefab.GetComponentInParent<MUI_ClippedScroll>();
		if (scroll != null)
			scroll.AutoAdjustToContents (true);

		// An empty list replaces the column labels with an empty-leaderboard message.
		if (scores.Length == 0)
		{
			requestInfo.gameObject.SetActive(true);
			requestInfo.text = Trl.Get("tEmptyLeaderboardInfo");
			requestInfo.gameObject.SendMessage("TextChanged");
			labels.gameObject.SetActive(false);
		}

		playerInfo.gameObject.SetActive (true);
		if (CloudSave_UserSession.IsLoggedIn())
		{
			if (ourPos > 0)
			{
				playerInfo.text = Trl.GetFormat ("tCommunityLeaderboardPlayerInfoPosition", ourPos.ToString());
				// With an empty player name, the position text is replaced after three seconds by
				// a message about the undefined name.
				if (CloudSave_UserSession.logged_player_name.Length == 0)
					StartCoroutine (DelayedSetPlayerInfoUndefinedName());
			}
			else
				playerInfo.text = Trl.Get ("tCommunityLeaderboardPlayerInfoNotFinished");
		}
		else
			playerInfo.text = Trl.Get ("tCommunityLeaderboardPlayerInfoNotLogged");


		playerInfo.gameObject.SendMessage("TextChanged");
	}

	IEnumerator DelayedSetPlayerInfoUndefinedName()
	{
		yield return new WaitForSeconds(3.0f);

		playerInfo.text = Trl.Get("tCommunityUndefinedPlayerNameMessage");
		playerInfo.gameObject.SendMessage("TextChanged");
	}

	void CallbackGetLeaderboardError(ServerWWWErrorCode error)
	{
		request = null;
		requestInfo.gameObject.SetActive(true);
		requestInfo.text = Trl.Get("tCommunityLeaderboardFailedStatus");
		requestInfo.gameObject.SendMessage("TextChanged");
	}
}
