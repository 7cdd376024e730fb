/*
 * Logs in or registers an account and, on a successful login, reads the saves and session settings
 * returned in the same reply. InitParams must be called before Run. For a login, the salted MD5 of
 * each local save is sent as a DataMD5_ field, and blocks that come back with an empty body are
 * filled from those local copies by ParseSavesFromServer. On a reply containing <LOGIN_OK>, tagged
 * values are copied into the static CloudSave_UserSession fields. GetResult reports the login,
 * while GetLoadSaveResult and GetLoadedSaves report the saves.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CloudSave_ServerCoroutine_Login : CloudSave_ServerCoroutine
{
	/// <summary>
	/// Static, so every instance shares it. It is cleared when the first request form is built,
	/// before any reply arrives, so only that one request in the process carries FirstLogin,
	/// whether it succeeds or not.
	/// </summary>
	protected static bool firstLogin = true;//true=call earlyInit when receive login OK

	protected bool register = false;
	protected string email = "";
	protected string password = "";
	protected bool newsletter = false;
	protected bool loginResult = false;
	protected bool loadSaveResult = false;
	protected CloudSave_Saves localSavesToCompare = new CloudSave_Saves();
	protected CloudSave_Saves loadedSaves = new CloudSave_Saves();

	public void InitParams(bool _register, string _email, string _password, bool _newsletter, CloudSave_Saves _localSavesToCompare)
	{
		register = _register;
		email = _email;
		password = _password;
		newsletter = _newsletter;
		localSavesToCompare.Copy(_localSavesToCompare);
	}

	public override CloudSave_ServerCoroutine.CoroutineType GetCoroutineType()
	{
		return CloudSave_ServerCoroutine.CoroutineType.Login;
	}

	public override bool GetResult()
	{
		return loginResult;
	}

	public bool GetLoadSaveResult()
	{
		return loadSaveResult;
	}

	public CloudSave_Saves GetLoadedSaves()
	{
		if (loadSaveResult == false)
			Debug.LogError("result is false");

		return loadedSaves;
	}

	public override IEnumerator Run()
	{
		CallOnStart();

		loginResult = false;

		if (CloudSave_UserSession.IsEncryptionEstablished() == false)
		{
			CloudSave_ServerCoroutine openSLL = CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback));
			yield return StartCoroutine(openSLL.Run());
			openSLL.Destroy();
		}

		// Unlike the other requests this one needs no existing login, only an encrypted session
		// and a non-empty email and password. Otherwise nothing is sent and loginResult stays
		// false.
		if (CloudSave_UserSession.IsEncryptionEstablished() && email.Equals("") == false && password.Equals("") == false)
		{
			WWWForm form = new WWWForm();

			string fullurl = CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer);

			form.AddField("Action", register ? "RegisterV2" : "LoginV2"); //login or register
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(email));
			form.AddField("Password", CloudSave_Utils.AES_encrypt(password, true));

			if (register)
				form.AddField("Newsletter", newsletter ? 1 : 0);

			if (Platform.iOS == false)
				form.AddField("DeviceId", SystemInfo.deviceUniqueIdentifier);

			if (firstLogin)
			{
				// add a field so server can reward outside after login
				firstLogin = false;
				form.AddField("FirstLogin", "1");
			}

			// add save data to compare
			if (!register && localSavesToCompare != null)
			{
				for (int i = 0; i < localSavesToCompare.GetSavesCount(); i++)
				{
					form.AddField("DataMD5_" + localSavesToCompare.GetSaveName(i), CloudSave_Utils.MD5_encryptWithSalt(localSavesToCompare.GetSave(i)));
				}
			}

			WWWwrapper w = new WWWwrapper(fullurl, form, null);

			InfoMessage("tCloudInformationSend", false);

			yield return w;

			if (CloudSave_Debug.debugLog)
			{
				Debug.Log(w.text);
			}

			if (w.error != null)
			{
				InfoMessage("tCloudServerCantBeReached", true);
				Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n" + w.error);
			}
			else
			{
				if (w.text.Contains("<LOGIN_OK>"))
				{
					loginResult = true;

					// The local saves are passed so that blocks with an empty body take their data
					// from the matching local save. The login still counts as successful when no
					// save is parsed; only an error is logged.
					if (CloudSave_ServerCoroutine_LoadGameSave.ParseSavesFromServer(w.text, localSavesToCompare, out loadedSaves))
					{
						loadSaveResult = true;
					}
					else
						Debug.LogError("server should reply with save / saveMD5");

					// Each tag below is optional. A missing tag leaves the matching session field
					// at whatever value it held before.
					int tmpValInt = 0;

					if (CloudSave_Utils.GetIntValueOfTag(w.text, "<MIN_SAVE_DELAY=", out tmpValInt))
						CloudSave_UserSession.minimumDelayBetweenSavesInMinutes = tmpValInt;

					// Any positive value turns this on, and zero or a negative value turns it off.
					if (CloudSave_Utils.GetIntValueOfTag(w.text, "<EVERY_ENTER_LOGINS=", out tmpValInt))
						CloudSave_UserSession.everyCloudEnterLoginsToServer = tmpValInt > 0;

					if (CloudSave_Utils.GetIntValueOfTag(w.text, "<ACCOUNT_ID=", out tmpValInt))
						CloudSave_UserSession.logged_account_id = (uint)tmpValInt;

					if (CloudSave_Utils.GetIntValueOfTag(w.text, "<NEWSLETTER=", out tmpValInt))
						CloudSave_UserSession.newsletter_agree = (tmpValInt != 0);

					// The player name arrives Base64-encoded and is decoded before it is stored.
					if (CloudSave_Utils.GetValueOfTag(w.text, "<PLAYER_NAME=", out var playerName))
						CloudSave_UserSession.logged_player_name = CloudSave_Utils.DecodeBase64(playerName);

					if (CloudSave_Utils.GetIntValueOfTag(w.text, "<CLAN_ID=", out tmpValInt))
						CloudSave_UserSession.logged_clan_id = (uint)tmpValInt;

					if (CloudSave_Utils.GetValueOfTag(w.text, "<CLAN_TAG=", out var clanTag))
						CloudSave_UserSession.logged_clan_tag = clanTag;

					if (CloudSave_Utils.GetValueOfTag(w.text, "<BAN_INFO=", out var banInfo))
						CloudSave_UserSession.logged_ban_info = banInfo;

					if (CloudSave_Utils.GetValueInsideTag(w.text, "ADD_SKU_ITEMS", out var addSkuItems))
						CloudSave_UserSession.add_sku_items = addSkuItems;

					if (CloudSave_Utils.GetValueInsideTag(w.text, "ADD_PLAYER_GIFTS", out var addPlayerGifts))
						CloudSave_UserSession.add_player_gifts = addPlayerGifts;

					// The tournament block is stored with its TOURNAMENT tags put back around the
					// inner value. The same string is also kept in active_tournament_info_saved.
					if (CloudSave_Utils.GetValueInsideTag(w.text, "TOURNAMENT", out var tourInfo))
					{
						CloudSave_UserSession.active_tournament_info = "<TOURNAMENT>" + tourInfo + "</TOURNAMENT>";
						CloudSave_UserSession.active_tournament_info_saved = CloudSave_UserSession.active_tournament_info;
					}

					if (CloudSave_Utils.GetValueInsideTag(w.text, "CHALLANGE", out var challangeInfo))
						CloudSave_UserSession.active_challangesOfTheDay_info = challangeInfo;
				}
				else
				{
					Debug.Log(w.text);
					InfoMessage(w.text, true);
				}

				w.Dispose();
			}
		}

		CallOnEnd();
	}
}
