/*
 * Runs one cloud-save server request per hidden GameObject. A static factory builds the component
 * with an action name, parameters and callbacks. Start answers from a shared five-minute reply
 * cache when it can; otherwise StartYielded checks that cloud save is ready (and logged in, if
 * required) before SendRequest posts a form. ReturnResult routes the reply by action name to a
 * parser that turns tagged text into the result for the caller's callback, and the GameObject then
 * destroys itself. Write requests clear the shared cache so that later reads go to the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ServerWWW : MonoBehaviour
{
	/// <summary>
	/// Shared by every request. Only GetGameSaveV2 and Multi_GetScoreLeaderboard replies are added,
	/// each stamped with Time.time, and Start drops an entry once it is older than 300 seconds.
	/// </summary>
	protected static List<CachedReply> cachedReplies = new List<CachedReply>();
	protected string action;

	protected System.Action<ServerWWWErrorCode> errorCallback;
	protected bool forceCloudSaveLogged;
	/// <summary>
	/// Set by CancelRequest and checked once the download finishes, so a cancelled request neither
	/// parses its reply nor calls back.
	/// </summary>
	protected bool cancelRequest;
	/// <summary>
	/// When set, one failed send is retried: SendRequest clears this flag and raises replyRequest,
	/// which Update turns into ResendRequest, so each setting allows at most one retry.
	/// </summary>
	protected bool resendIfFailed;
	protected bool replyRequest;

	/// <summary>
	/// Which result callback is used depends on the action: bool for write confirmations, object
	/// for a single save or a leaderboard, and object plus total count for save lists.
	/// </summary>
	protected System.Action<bool> returnCallback;
	protected System.Action<object> returnCallbackObj;
	protected System.Action<object, int> returnCallbackObjInt;

	protected Dictionary<string, string> parameters;

	/// <summary>
	/// Snapshot of a served reply, together with the session email, action and parameters that
	/// produced it; Start uses these as the cache key.
	/// </summary>
	protected class CachedReply
	{
		public string logged_mail = "";
		public string action = "";
		public Dictionary<string, string> parameters = new Dictionary<string, string>();
		public string reply = "";
		public float time;
		public object obj;

		public CachedReply()
		{
		}

		/// <summary>
		/// Parameters are copied into the entry's own dictionary, so the entry does not share the
		/// request's dictionary.
		/// </summary>
		public CachedReply(string mail, string _action, Dictionary<string, string> _params, string _reply, float _time)
		{
			logged_mail = mail;
			action      = _action;
			foreach (KeyValuePair<string, string> kvp in _params)
			{
				parameters[kvp.Key] = kvp.Value;
			}

			reply = _reply;
			time  = _time;
		}
	}

	/// <summary>
	/// Looks for a cached reply that matches the logged email, the action and the parameters that
	/// shape the reply. A hit is answered at once and the GameObject is destroyed without any
	/// network request.
	/// </summary>
	void Start()
	{
		// General caching //
		for (int i = 0; i < cachedReplies.Count; i++)
		{
			bool parametersEqual = false;

			// Entries older than 300 seconds are removed here; i-- stops the loop from skipping
			// the entry that shifts into slot i.
			if (Time.time - cachedReplies[i].time > 300f)
			{
				cachedReplies.RemoveAt(i);
				i--;
				continue;
			}

			// Only the two cached actions have a parameter test, so for any other action
			// parametersEqual stays false. Example: GetLevelSave(42) sends RetSave 1 and
			// GetLevelSaveParams(42, ...) sends RetSave 0, so neither can answer the other.
			if (cachedReplies[i].logged_mail == CloudSave_UserSession.logged_email && cachedReplies[i].action == action)
			{
				if (action == "Multi_GetScoreLeaderboard")
				{
					if (cachedReplies[i].parameters["IncludePlayerScore"] == parameters["IncludePlayerScore"] &&
						cachedReplies[i].parameters["CampaignGuid"]       == parameters["CampaignGuid"])
						parametersEqual = true;
				}
				else if (action == "GetGameSaveV2" && cachedReplies[i].parameters["SaveId"] == parameters["SaveId"] &&
						 cachedReplies[i].parameters["RetSave"] == parameters["RetSave"]                             &&
						 cachedReplies[i].parameters["IncludePlayerScore"] == parameters["IncludePlayerScore"])
					parametersEqual = true;

				if (parametersEqual)
				{
					// fromCache true stops ReturnResult from adding the same reply to the cache
					// again.
					ReturnResult(cachedReplies[i].reply, true);
					Destroy(gameObject);
					return;
				}
			}
		}

		StartCoroutine(StartYielded());
	}

	IEnumerator StartYielded()
	{
		// With no CloudSave_GameInterface instance, or with no logged session when login is
		// required, the request ends with an error callback instead of sending.
		if (!CloudSave_GameInterface.instance)
		{
			yield return null; // Yield because ErrorCallback could be sent right after constructor

			ErrorCallback(ServerWWWErrorCode.CloudSaveNotInitialized);

			Destroy(gameObject);
			yield break;
		}

		if (forceCloudSaveLogged && !CloudSave_UserSession.IsLoggedIn())
		{
			yield return null; // Yield because ErrorCallback could be sent right after constructor

			ErrorCallback(ServerWWWErrorCode.CloudSaveNotLoggedIn);

			Destroy(gameObject);
			yield break;
		}

		StartCoroutine(SendRequest());
	}

	/// <summary>
	/// Retry hand-off: SendRequest only raises replyRequest and exits, and the resend starts here
	/// on a later frame. Clearing resendIfFailed means the resend cannot retry again.
	/// </summary>
	void Update()
	{
		if (replyRequest)
		{
			replyRequest    = false;
			resendIfFailed  = false;

			StartCoroutine(ResendRequest());
		}
	}

	IEnumerator ResendRequest()
	{
		Debug.Log("MultiplayerWWW - resending failed request: " + action);
		// Waits one second, then runs SendRequest again, which rebuilds the whole form from the
		// stored fields.
		yield return new WaitForSeconds(1f);

		StartCoroutine(SendRequest());
	}

	/// <summary>
	/// Builds a POST form from the fixed identity fields, the encrypted credentials when login is
	/// required, and then every request parameter, and sends it to the configured server URL. A
	/// transport error goes to the error callback; otherwise the reply text goes to ReturnResult.
	/// </summary>
	IEnumerator SendRequest()
	{
		WWWForm form = new WWWForm();
		form.AddField("Action", action);

		form.AddField("Hash", CloudSave_Config.gameHashCode);
		form.AddField("GameName", CloudSave_GameInterface.instance.GetGameID());
		form.AddField("GameVersion", CloudSave_GameInterface.instance.GetGameVersion());
		form.AddField("SID", CloudSave_UserSession.session_id);

		// Credentials are sent only for requests built with the login flag. ChangePlayerName,
		// ResetAddSkuItems, SetNewsletter and SendCampaignScore always set it; the two
		// GetGameSaveV2 and leaderboard reads set it only when the user is logged in.
		if (forceCloudSaveLogged)
		{
			form.AddField("Mail",     CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
			form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
		}

		foreach (KeyValuePair<string, string> title in parameters)
		{
			form.AddField(title.Key, title.Value);
		}

		WWWwrapper w = new WWWwrapper(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);
		yield return w;

		// A cancelled request is dropped here, with no parsing and no callbacks.
		if (cancelRequest)
		{
			Destroy(gameObject);
			yield break;
		}

		// Transport failure: retried once if resendIfFailed is set, otherwise reported as
		// ErrorConnectingServer.
		if (w.error != null)
		{
			if (resendIfFailed)
			{
				resendIfFailed  = false;
				replyRequest    = true;
				yield break;
			}

			Debug.LogError(w.error);

			ErrorCallback(ServerWWWErrorCode.ErrorConnectingServer);
		}
		else
		{
			// Replies that contain "error" in any letter case are only logged. They still go to
			// ReturnResult, where the parsers read whatever tags the text holds.
			if (w.text.ToLower().Contains("error"))
			{
				Debug.LogError("MultiplayerWWW: error result: " + w.text);
			}

			if (!ReturnResult(w.text, false) && resendIfFailed)
			{
				resendIfFailed  = false;
				replyRequest    = true;
				yield break;
			}
		}

		// Reached after both a handled reply and a reported failure, so every request that is not
		// being retried removes its GameObject.
		Destroy(gameObject);
	}

	/// <summary>
	/// The null check matters because ResetAddSkuItems and SetNewsletter requests pass no error
	/// callback, and CancelRequest clears it.
	/// </summary>
	protected void ErrorCallback(ServerWWWErrorCode e)
	{
		Debug.Log("MultiplayerWWW: ErrorCallback " + e.ToString());

		if (errorCallback != null)
			errorCallback(e);
	}

	/// <summary>
	/// Creates a host GameObject that survives scene loads until the request destroys it. _params
	/// is copied into a new dictionary so callers can reuse theirs, and null _params gives an empty
	/// one. Start, and with it the request, runs only after this method has returned.
	/// </summary>
	protected static ServerWWW CreateRequest(string                            _action
											 , Dictionary<string, string>      _params
											 , bool                            _forceCloudSaveLogged
											 , System.Action<bool>             _returnCallback
											 , System.Action<object>           _returnCallbackObj
											 , System.Action<object, int>      _returnCallbackObjInt
											 , System.Action<ServerWWWErrorCode> _errorCallback)
	{
		GameObject go              = new GameObject("MultiplayerWWW_" + _action);
		DontDestroyOnLoad(go);
		ServerWWW multiplayerWWW = go.AddComponent<ServerWWW>();
		multiplayerWWW.action = _action;
		multiplayerWWW.parameters = new Dictionary<string, string>();
		if (_params != null) {
			foreach (var keyValue in _params) {
				multiplayerWWW.parameters[keyValue.Key] = keyValue.Value;
			}
		}
		multiplayerWWW.forceCloudSaveLogged = _forceCloudSaveLogged;
		multiplayerWWW.returnCallback       = _returnCallback;
		multiplayerWWW.returnCallbackObj    = _returnCallbackObj;
		multiplayerWWW.returnCallbackObjInt = _returnCallbackObjInt;
		multiplayerWWW.errorCallback        = _errorCallback;
		return multiplayerWWW;
	}

	/// <summary>
	/// Dispatches a reply by action name to its parser or to a success-marker check. SetNewsletter
	/// matches no branch and ResetAddSkuItems has an empty one, so their replies are ignored. Every
	/// path returns true.
	/// </summary>
	protected bool ReturnResult(string reply, bool fromCache)
	{
		if (action == "Multi_ChangePlayerName")
			ParseChangePlayerName(reply);
		else if (action == "ResetAddSkuItems") {
		} else if (action == "SetGameSaveParamsV2")
		{
			if (returnCallback != null)
			{
				// Success means the <SETPARAMS_OK> marker appears anywhere in the reply, in any
				// letter case.
				returnCallback(reply.IndexOf("<SETPARAMS_OK>", System.StringComparison.OrdinalIgnoreCase) >= 0);
			}
		}
		else if (action == "GetGameSaveV2")
		{
			// Only fresh replies are cached; replies replayed from the cache arrive with fromCache
			// true.
			if (!fromCache)
				cachedReplies.Add(new CachedReply(CloudSave_UserSession.logged_email,
												  action,
												  parameters,
												  reply,
												  Time.time));
			ParseGetGameSave(reply);
		}
		else if (action == "GetGameSavesListV2")
			ParseGetGameSavesList(reply);
		else if (action == "Multi_GetScoreLeaderboard")
		{
			if (!fromCache)
				cachedReplies.Add(new CachedReply(CloudSave_UserSession.logged_email,
												  action,
												  parameters,
												  reply,
												  Time.time));
			ParseLeaderboard(reply);
		}
		else if (action == "Multi_SetTopScore")
		{
			if (returnCallback != null)
			{
				returnCallback(reply.IndexOf("<SETSCORE_OK>", System.StringComparison.OrdinalIgnoreCase) >= 0);
			}
		}

		return true;
	}

	/// <summary>
	/// Success requires the exact-case &lt;CHANGENAME_OK&gt; marker; only then is the session's
	/// player name set to the name that was sent.
	/// </summary>
	protected void ParseChangePlayerName(string reply)
	{
		bool _success = false;
		if (reply.Contains("<CHANGENAME_OK>"))
		{
			_success = true;
			CloudSave_UserSession.logged_player_name = parameters["PlayerName"];
		}

		if (returnCallback != null)
			returnCallback(_success);
	}

	/// <summary>
	/// Builds a campaign item from the key/value pairs that ParseKeysAssignedValues reads out of
	/// vals, split on commas. Keys match in any letter case, and unknown keys are skipped, leaving
	/// the item's defaults.
	/// </summary>
	protected ServerCustomCampaignItem ParseSaveParams(string vals)
	{
		var cc = new ServerCustomCampaignItem();

		Dictionary<string, string> dict = CloudSave_Utils.ParseKeysAssignedValues(vals, ',');

		foreach (var keyVal in dict)
		{
			if (string.Equals(keyVal.Key, "id", System.StringComparison.OrdinalIgnoreCase))
			{
				// A failed TryParse writes 0 into the field, so a bad or empty id gives guid 0.
				long.TryParse(keyVal.Value, out cc.guid);
				continue;
			}

			if (string.Equals(keyVal.Key, "title", System.StringComparison.OrdinalIgnoreCase))
			{
				// title holds Base64 text, which GetTitleTaglineFromPacked splits into title and
				// tagline.
				CampaignData.GetTitleTaglineFromPacked(CloudSave_Utils.DecodeBase64(keyVal.Value), out cc.title, out cc.tagline);
				continue;
			}

			if (string.Equals(keyVal.Key, "account_id", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.account_id);
				continue;
			}

			if (string.Equals(keyVal.Key, "player_name", System.StringComparison.OrdinalIgnoreCase))
			{
				cc.player_name = CloudSave_Utils.DecodeBase64(keyVal.Value);
				continue;
			}

			if (string.Equals(keyVal.Key, "author_difficulty", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.author_difficulty);
				continue;
			}

			if (string.Equals(keyVal.Key, "missions", System.StringComparison.OrdinalIgnoreCase))
			{
				// Only whether the count is positive is kept: missions=3 enables the leaderboard,
				// while 0 or an unparsable value disables it.
				int missions = 0;
				int.TryParse(keyVal.Value, out missions);
				cc.useLeaderboard = (missions > 0);
				continue;
			}

			if (string.Equals(keyVal.Key, "nation", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.nation);
				continue;
			}

			if (string.Equals(keyVal.Key, "rating_cnt", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.rating_cnt);
				continue;
			}

			if (string.Equals(keyVal.Key, "rating_avrg", System.StringComparison.OrdinalIgnoreCase))
			{
				// Uses invariant culture with only AllowDecimalPoint: "3.75" parses as 3.75 on any
				// locale, while a sign or exponent such as "-1" fails and leaves 0.
				float.TryParse(keyVal.Value,
							   System.Globalization.NumberStyles.AllowDecimalPoint,
							   System.Globalization.CultureInfo.InvariantCulture,
							   out cc.rating_avrg);
				continue;
			}

			if (string.Equals(keyVal.Key, "rating_weight", System.StringComparison.OrdinalIgnoreCase))
			{
				float.TryParse(keyVal.Value,
							   System.Globalization.NumberStyles.AllowDecimalPoint,
							   System.Globalization.CultureInfo.InvariantCulture, out cc.rating_weight);
				continue;
			}

			if (string.Equals(keyVal.Key, "difficulty_cnt", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.difficulty_cnt);
				continue;
			}

			if (string.Equals(keyVal.Key, "difficulty_avrg", System.StringComparison.OrdinalIgnoreCase))
			{
				float.TryParse(keyVal.Value,
							   System.Globalization.NumberStyles.AllowDecimalPoint,
							   System.Globalization.CultureInfo.InvariantCulture,
							   out cc.difficulty_avrg);
				continue;
			}

			if (string.Equals(keyVal.Key, "difficulty_lvl", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.difficulty_lvl);
				continue;
			}

			if (string.Equals(keyVal.Key, "totalgames_cnt", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.totalgames_cnt);
				continue;
			}

			if (string.Equals(keyVal.Key, "totalgames2_cnt", System.StringComparison.OrdinalIgnoreCase))
			{
				int.TryParse(keyVal.Value, out cc.totalgames2_cnt);
				continue;
			}
		}

		return cc;
	}

	/// <summary>
	/// Passes null to the callback when the reply has no PARAMS section. The save body and the
	/// player's score are attached only when their own tags are present.
	/// </summary>
	protected void ParseGetGameSave(string reply)
	{
		ServerCustomCampaignItem _cc = null;

		string val = "";
		string scoreText = "";
		if (CloudSave_Utils.GetValueInsideTag(reply, "PARAMS", out val))
		{
			_cc = ParseSaveParams(val);

			if (_cc != null && CloudSave_Utils.GetValueInsideTag(reply, "##SAVE", out val))
			{
				_cc.save = val;
			}
		}

		if (_cc != null && CloudSave_Utils.GetValueInsideTag(reply, "SCORE_PLAYER", out scoreText))
		{
			_cc.playerScore = ParseScore(scoreText);
		}

		if (returnCallbackObj != null)
			returnCallbackObj(_cc);
	}

	/// <summary>
	/// An author-not-found reply goes only to the error callback; no list callback follows.
	/// </summary>
	protected void ParseGetGameSavesList(string reply)
	{
		if (reply.IndexOf("<AUTHOR_NOT_FOUND>", System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			if (errorCallback != null)
				errorCallback(ServerWWWErrorCode.ErrorAuthorNotFound);

			return;
		}

		// -1 marks a reply without a TOTAL_COUNT tag.
		int _totalCount = -1;
		int _val;

		if (CloudSave_Utils.GetIntValueOfTag(reply, "<TOTAL_COUNT=", out _val))
		{
			_totalCount = _val;
		}

		List<ServerCustomCampaignItem> _list = new List<ServerCustomCampaignItem>();

		// One item per SAVE section, with no filtering, so entries whose fields don't parse still
		// appear with default values.
		string[] sVals = CloudSave_Utils.GetValuesInsideTags(reply, "SAVE");

		for (int i = 0; i < sVals.Length; i++)
		{
			ServerCustomCampaignItem cc = ParseSaveParams(sVals[i]);
			_list.Add(cc);
		}

		if (returnCallbackObjInt != null)
			returnCallbackObjInt(_list, _totalCount);
	}

	/// <summary>
	/// Player leaderboard only: no clan rows, and no empty row appended for the local player.
	/// </summary>
	protected void ParseLeaderboard(string reply)
	{
		LeaderboardScore[] _scores = ParseLeaderboard(false, reply, false);

		if (returnCallbackObj != null)
			returnCallbackObj(_scores);
	}

	/// <summary>
	/// Reads one score row. Keys are upper-cased, and GAMES, POINTS and POSITION match by prefix,
	/// so a key such as POINTS_2 also fills points.
	/// </summary>
	protected static LeaderboardScore ParseScore(string score)
	{
		Dictionary<string, string> dict = CloudSave_Utils.ParseKeysAssignedValues(score, ',');
		int                        _val;
		LeaderboardScore           _score = new LeaderboardScore();
		// account_id stays 0 when no id parses, and ParseLeaderboard then drops the row.
		_score.account_id = 0;
		foreach (KeyValuePair<string, string> kv in dict)
		{
			var _key = kv.Key.ToUpper();
			if (_key == "ACCOUNT_ID")
			{
				if (int.TryParse(kv.Value, out _val))
					_score.account_id = (uint)_val;
			}
			else if (_key == "NAME")
			{
				_score.playerName = CloudSave_Utils.DecodeBase64(kv.Value);
			}
			else if (_key == "CLAN_ID")
			{
				// Clan rows reuse the player fields: CLAN_ID fills account_id and TAG fills
				// playerName. TAG is taken as plain text, whereas NAME is Base64-decoded.
				if (int.TryParse(kv.Value, out _val))
					_score.account_id = (uint)_val;
			}
			else if (_key == "TAG")
			{
				_score.playerName = kv.Value;
			}
			else if (_key.StartsWith("GAMES", System.StringComparison.OrdinalIgnoreCase))
			{
				if (int.TryParse(kv.Value, out _val))
					_score.gamesCnt = _val;
			}
			else if (_key.StartsWith("POINTS", System.StringComparison.OrdinalIgnoreCase))
			{
				if (int.TryParse(kv.Value, out _val))
					_score.points = _val;
			}
			else if (_key.StartsWith("POSITION", System.StringComparison.OrdinalIgnoreCase))
			{
				if (int.TryParse(kv.Value, out _val))
					_score.position = _val;
			}
		}

		return _score;
	}

	/// <summary>
	/// Collects rows from SCORE_CLAN or SCORE_PLAYER sections and drops those with account_id 0.
	/// Rows that repeat an id are merged: the later row overwrites position, points and gamesCnt,
	/// but the first row's name stays. Example: rows (id 7, 10 points) then (id 7, 15 points) give
	/// one entry with 15 points.
	/// </summary>
	protected static LeaderboardScore[] ParseLeaderboard(bool clans, string reply, bool includeEmptyLocalPlayerScore)
	{
		bool                      includedPlayer = false;
		List<LeaderboardScore>    _scores        = new List<LeaderboardScore>();
		LeaderboardScore          score;
		string[]                  _scoreValues   = CloudSave_Utils.GetValuesInsideTags(reply, clans ? "SCORE_CLAN" : "SCORE_PLAYER");
		foreach (var val in _scoreValues)
		{
			score = ParseScore(val);
			if (score.account_id > 0)
			{
				// Found within list
				int i = 0;
				for (; i < _scores.Count; i++)
				{
					if (_scores[i].account_id == score.account_id)
						break;
				}

				if (i < _scores.Count)
				{
					_scores[i].position = score.position;
					_scores[i].points   = score.points;
					_scores[i].gamesCnt = score.gamesCnt;
				}
				else
				{
					// Unnamed players get a translated anonymous label. includedPlayer records
					// whether the logged account or clan is already in the list.
					if (clans == false)
					{
						if (score.playerName.Length == 0)
							score.playerName = Trl.Get("tCommunityLeaderboardPlayerAnonymous");

						_scores.Add(score);
						if (score.account_id == CloudSave_UserSession.logged_account_id)
							includedPlayer = true;
					}
					else
					{
						_scores.Add(score);
						if (score.account_id == CloudSave_UserSession.logged_clan_id)
							includedPlayer = true;
					}
				}
			}
		}

		// With includeEmptyLocalPlayerScore, a logged-in player or clan missing from the list is
		// appended at the end with zero games, points and position.
		if (clans)
		{
			// If provided, append the player's logged clan leaderboard if is not present yet
			if (!includedPlayer && includeEmptyLocalPlayerScore && CloudSave_UserSession.logged_clan_id > 0)
			{
				score             = new LeaderboardScore();
				score.account_id  = CloudSave_UserSession.logged_clan_id;
				score.playerName  = CloudSave_UserSession.logged_clan_tag;
				score.gamesCnt    = 0;
				score.points      = 0;
				score.position    = 0;
				_scores.Add(score);
			}
		}
		else
		{
			// If provided, append the player's logged player scores if is not present yet
			if (!includedPlayer && includeEmptyLocalPlayerScore && CloudSave_UserSession.logged_account_id > 0)
			{
				score             = new LeaderboardScore();
				score.account_id  = CloudSave_UserSession.logged_account_id;
				score.playerName  = CloudSave_UserSession.logged_player_name;
				score.gamesCnt    = 0;
				score.points      = 0;
				score.position    = 0;

				if (score.playerName.Length == 0)
					score.playerName = Trl.Get("tCommunityLeaderboardPlayerAnonymous");

				_scores.Add(score);
			}
		}

		return _scores.ToArray();
	}

	/// <summary>
	/// Clears every callback before destroying, so no result or error reaches the caller.
	/// cancelRequest also covers a download that completes before the deferred Destroy takes
	/// effect.
	/// </summary>
	public void CancelRequest()
	{
		cancelRequest        = true;
		returnCallback       = null;
		returnCallbackObj    = null;
		returnCallbackObjInt = null;
		errorCallback        = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Requires a logged session; when the server sends the OK marker, the local player name is
	/// updated too.
	/// </summary>
	public static ServerWWW ChangePlayerName(string name, System.Action<bool> callbackResult, System.Action<ServerWWWErrorCode> callbackError)
	{
		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["PlayerName"] = name;
		return CreateRequest("Multi_ChangePlayerName", _params, true, callbackResult, null, null, callbackError);
	}

	/// <summary>
	/// To allow to get Sku Items again
	/// </summary>
	public static ServerWWW ResetAddSkuItems()
	{
		return CreateRequest("ResetAddSkuItems", null, true, null, null, null, null);
	}

	/// <summary>
	/// Sends the newsletter choice as "1" or "0". No callbacks are passed, so the outcome is not
	/// reported.
	/// </summary>
	public static ServerWWW SetNewsletterSetting(bool agree)
	{
		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["Newsletter"] = (agree ? "1" : "0");
		return CreateRequest("SetNewsletter", _params, true, null, null, null, null);
	}

	/// <summary>
	/// Same request as SetNewsletterSetting, but the created component is not returned.
	/// </summary>
	public static void SetNewsletterSettingVoid(bool agree)
	{
		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["Newsletter"] = (agree ? "1" : "0");
		CreateRequest("SetNewsletter", _params, true, null, null, null, null);
	}

	/// <summary>
	/// Clears the whole reply cache first, so later save and leaderboard reads fetch fresh stats. A
	/// negative rateDifficulty or rateRating leaves out that rating pair: (-1, 0, 4, 3) sends only
	/// Rating 4 and PrevRating 3.
	/// </summary>
	public static ServerWWW SetLevelParams(long                        guid,
										   int                         rateDifficulty,
										   int                         prevRateDifficulty,
										   int                         rateRating,
										   int                         prevRateRating,
										   bool                        increaseGamesCount,
										   bool                        increaseGames2Count,
										   System.Action<bool>         callbackResult,
										   System.Action<ServerWWWErrorCode> callbackError)
	{
		cachedReplies.Clear();

		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["SaveId"] = guid.ToString();
		if (rateDifficulty >= 0)
		{
			_params["Difficulty"]     = rateDifficulty.ToString();
			_params["PrevDifficulty"] = prevRateDifficulty.ToString();
		}

		if (rateRating >= 0)
		{
			_params["Rating"]     = rateRating.ToString();
			_params["PrevRating"] = prevRateRating.ToString();
		}

		if (increaseGamesCount)
		{
			_params["IncreaseGamesCount"] = "1";
		}

		if (increaseGames2Count)
		{
			_params["IncreaseGames2Count"] = "1";
		}

		return CreateRequest("SetGameSaveParamsV2", _params, false, callbackResult, null, null, callbackError);
	}

	/// <summary>
	/// Fetches the save body along with its params, without the player score or the login flag; its
	/// cache key differs from GetLevelSaveParams by RetSave.
	/// </summary>
	public static ServerWWW GetLevelSave(long guid, System.Action<object> callbackResultObj, System.Action<ServerWWWErrorCode> callbackError)
	{
		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["SaveId"]            = guid.ToString();
		_params["RetSave"]           = "1";
		_params["IncludePlayerScore"] = "0";
		return CreateRequest("GetGameSaveV2", _params, false, null, callbackResultObj, null, callbackError);
	}

	/// <summary>
	/// Fetches params without the save body. The player's score is requested (as 2) only when asked
	/// for and logged in, and credentials are sent only when logged in.
	/// </summary>
	public static ServerWWW GetLevelSaveParams(long guid, bool includePlayer, System.Action<object> callbackResultObj, System.Action<ServerWWWErrorCode> callbackError)
	{
		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["SaveId"]            = guid.ToString();
		_params["RetSave"]           = "0";
		_params["IncludePlayerScore"] = (includePlayer && CloudSave_UserSession.IsLoggedIn()) ? "2" : "0";
		return CreateRequest("GetGameSaveV2", _params, CloudSave_UserSession.IsLoggedIn(), null, callbackResultObj, null, callbackError);
	}

	public static ServerWWW GetLevelsList(int                               nation,
										  WindowCommunity.eDifficulty       difficulty,
										  WindowCommunity.eSortBy           sortByType,
										  string                            author,
										  long[]                            onlyGuids,
										  long                              topGuid,
										  int                               startIndex,
										  int                               maxCount,
										  System.Action<object, int>        callbackResultObjInt,
										  System.Action<ServerWWWErrorCode> callbackError)
	{
		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["Nation"]      = nation.ToString();
		_params["Difficulty"]  = ((int)difficulty).ToString();
		_params["Author"]      = CloudSave_Utils.EncodeBase64(author);
		_params["SortByType"]  = ((int)sortByType).ToString();
		_params["StartIndex"]  = startIndex.ToString();
		_params["MaxCount"]    = maxCount.ToString();

		// At most the first 50 guids are sent, joined with ';': {5, 9} becomes "5;9", and 60 guids
		// send only the first 50.
		if (onlyGuids != null && onlyGuids.Length > 0)
		{
			string arrstr = "";
			int    maxOnlyObjectsPerRequest = 50;
			for (int i = 0, ie = Mathf.Min(onlyGuids.Length, maxOnlyObjectsPerRequest); i < ie; i++)
			{
				if (i > 0) arrstr += ";";
				arrstr += onlyGuids[i].ToString();
			}

			_params["OnlyId"] = arrstr;
		}

		_params["TopId"]       = topGuid.ToString();

		return CreateRequest("GetGameSavesListV2", _params, false, null, null, callbackResultObjInt, callbackError);
	}

	/// <summary>
	/// Clears the cache, then signs the score with a random key in [0, int.MaxValue) and a salted
	/// MD5 over guid, score, session id and key joined as text. Example: guid 12, score 340 and key
	/// 99 hash the string "12340Score99".
	/// </summary>
	public static ServerWWW SendCampaignScore(long guid, int score, System.Action<bool> callbackResult, System.Action<ServerWWWErrorCode> callbackError)
	{
		cachedReplies.Clear();

		string _session_id = "Score";

		long   _session_key = UnityEngine.Random.Range(0, int.MaxValue);

		Dictionary<string, string> _params = new Dictionary<string, string>();
		_params["CampaignGuid"] = guid.ToString();
		_params["Score"]        = score.ToString();
		_params["SessionID"]    = _session_id.ToString();
		_params["SessionKey"]   = _session_key.ToString();

		string _hash            = CloudSave_Utils.MD5_encryptWithSalt(guid.ToString() + score.ToString() + _session_id.ToString() + _session_key.ToString());
		_params["SessionHash"]  = _hash;

		return CreateRequest("Multi_SetTopScore", _params, true, callbackResult, null, null, callbackError);
	}

	/// <summary>
	/// Logged-out callers never request the player's score and send no credentials.
	/// </summary>
	public static ServerWWW GetCampaignLeaderboard(long guid, bool includePlayer, System.Action<object> callbackResultObj, System.Action<ServerWWWErrorCode> callbackError)
	{
		Dictionary<string, string> _params = new Dictionary<string, string>();

		if (CloudSave_UserSession.IsLoggedIn() == false)
			includePlayer = false;

		_params["CampaignGuid"]        = guid.ToString();
		_params["IncludePlayerScore"]  = (includePlayer && CloudSave_UserSession.IsLoggedIn()) ? "2" : "0";
		return CreateRequest("Multi_GetScoreLeaderboard", _params, CloudSave_UserSession.IsLoggedIn(), null, callbackResultObj, null, callbackError);
	}

}
