/*
 * Downloads the logged-in player's cloud saves and parses them into a CloudSave_Saves collection.
 * Run opens an encrypted session when needed, posts LoadGameSaveV2 with the stored login, and
 * passes the reply to ParseSavesFromServer. Login also uses that parser for the saves returned in
 * a login reply. Callers read GetResult and then GetResultLoadedSaves after Run has finished.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CloudSave_ServerCoroutine_LoadGameSave : CloudSave_ServerCoroutine
{
	protected bool loadSaveResult = false;
	protected CloudSave_Saves loadedSaves = new CloudSave_Saves();

	public override CloudSave_ServerCoroutine.CoroutineType GetCoroutineType()
	{
		return CloudSave_ServerCoroutine.CoroutineType.LoadGameSave;
	}

	public override bool GetResult()
	{
		return loadSaveResult;
	}

	/// <summary>
	/// Logs an error when the last load failed but still returns the collection. On every failing
	/// path of Run that collection is empty.
	/// </summary>
	public CloudSave_Saves GetResultLoadedSaves()
	{
		if (loadSaveResult == false)
			Debug.LogError("result is false");

		return loadedSaves;
	}

	/// <summary>
	/// Walks each &lt;##SAVE_...&gt; block in text and keeps only the saves whose salted MD5
	/// matches the hash in the tag. Example: &lt;##SAVE_slot1=abc v=2&gt;DATA&lt;/##SAVE&gt; gives
	/// the name slot1, the hash abc and the argument v=2; DATA is AES-decrypted and added only if
	/// its salted MD5 equals abc. Returns true when &lt;NO_SAVE&gt; appears or at least one save
	/// was added. A malformed block stops the scan but keeps the saves already found.
	/// </summary>
	public static bool ParseSavesFromServer(string text, CloudSave_Saves localSaves, out CloudSave_Saves outSaves)
	{
		// format : <##SAVE_NAME=SaveName (optional args "arg1=value1 arg2=value2 ...")>base64</##SAVE>
		outSaves = new CloudSave_Saves();

		if (text.IndexOf("<NO_SAVE>") >= 0)
		{
			// no save stored on the server, this is a valid answer
			return true;
		}

		string tagOpen = "<##SAVE_";
		string tagClose = "</##SAVE>";

		int pos = 0;

		while (pos >= 0 && pos < text.Length)
		{
			pos = text.IndexOf(tagOpen, pos);
			if (pos < 0)
				break;

			int endName = text.IndexOf('=', pos + tagOpen.Length);
			if (endName < 0)
				break;//internal error

			string saveName = text.Substring(pos + tagOpen.Length, endName - (pos + tagOpen.Length));

			int endStart = text.IndexOf('>', endName + 1);
			if (endStart < 0)
				break;//internal error

			string tagContent = text.Substring(endName + 1, endStart - (endName + 1));
			List<KeyValuePair<string, string>> args = new List<KeyValuePair<string, string>>();

			// check args into the tag
			if (tagContent.IndexOf(' ') >= 0)
			{
				string[] toks = tagContent.Split(' ');

				tagContent = toks[0];
				for (int i = 1; i < toks.Length; i++)
				{
					int eq = toks[i].IndexOf('=');
					if (eq >= 0)
						args.Add(new KeyValuePair<string, string>(toks[i].Substring(0, eq), toks[i].Substring(eq + 1)));
				}
			}

			int posEnd = text.IndexOf(tagClose, endStart + 1);
			if (posEnd < 0)
				break;//internal error

			string base64 = text.Substring(endStart + 1, posEnd - (endStart + 1));
			// Moves past the closing tag so the next search starts after this block.
			pos = posEnd + tagClose.Length;

			if (base64.Length > 0)
			{
				string save = CloudSave_Utils.AES_decrypt(base64);

				if (tagContent != CloudSave_Utils.MD5_encryptWithSalt(save))
				{
					Debug.LogError("ParseSavesFromServer - Invalid md5 of loaded save");
				}
				else
					outSaves.AddSave(saveName, save, args);
			}
			else
			{
				// An empty body means the data wasn't sent. The local copy is reused when its
				// salted MD5 matches, and with a null localSaves the entry is dropped.
				if (localSaves != null && localSaves.HaveSave(saveName))
				{
					string save = localSaves.GetSave(saveName);

					if (tagContent != CloudSave_Utils.MD5_encryptWithSalt(save))
					{
						Debug.LogError("ParseSavesFromServer - Invalid md5 of local save");
					}
					else
						outSaves.AddSave(saveName, save, args);
				}
			}

		}

		if (outSaves.GetSavesCount() > 0)
			return true;

		return false;
	}

	public override IEnumerator Run()
	{
		CallOnStart();

		loadedSaves.Clear();
		loadSaveResult = false;

		if (CloudSave_UserSession.IsEncryptionEstablished() == false)
		{
			CloudSave_ServerCoroutine openSLL = CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback));
			yield return StartCoroutine(openSLL.Run());
			openSLL.Destroy();
		}

		if (CloudSave_UserSession.IsEncryptionEstablished() && CloudSave_UserSession.IsLoggedIn())
		{
			WWWForm form = new WWWForm();

			string fullurl = CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer);

			form.AddField("Action", "LoadGameSaveV2");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
			form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));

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
				// Passes null for the local saves, so blocks with an empty body are skipped here.
				// The out parameter replaces loadedSaves with a new collection.
				if (ParseSavesFromServer(w.text, null, out loadedSaves))
					loadSaveResult = true;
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
