/*
 * Uploads a set of saves in one POST and reports the outcome through GetResult. InitParams hands
 * the saves to the field's Copy and has to be called before Run. Run first opens an encrypted
 * session if there is none, through an inner coroutine whose start and end callbacks are dropped.
 * It sends only when encryption is established and a user is logged in; otherwise it ends with a
 * result of false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudSave_ServerCoroutine_StoreGameSave : CloudSave_ServerCoroutine
{
	protected CloudSave_Saves savesToStore = new CloudSave_Saves();
	protected bool storeResult = false;

	public void InitParams(CloudSave_Saves _saves)
	{
		savesToStore.Copy(_saves);
	}

	public override CloudSave_ServerCoroutine.CoroutineType GetCoroutineType()
	{
		return CloudSave_ServerCoroutine.CoroutineType.StoreGameSave;
	}

	public override bool GetResult()
	{
		return storeResult;
	}

	// properties of a save as "key1=value1 key2=value2", the form the server sends them back in the save tag
	protected static string PropertiesToString(List<KeyValuePair<string, string>> properties)
	{
		// Example: the pairs (a,1) and (b,2) give "a=1 b=2"; an empty list gives an empty string.
		string result = "";
		for (int i = 0; i < properties.Count; i++)
		{
			if (i > 0)
				result += " ";
			result += properties[i].Key + "=" + properties[i].Value;
		}
		return result;
	}

	public override IEnumerator Run()
	{
		CallOnStart();

		// Reset, so that a rerun reports false unless this run succeeds.
		storeResult = false;

		if (CloudSave_UserSession.IsEncryptionEstablished() == false)
		{
			CloudSave_ServerCoroutine openSLL = CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback));
			// Waits for the session coroutine to finish before the state is checked again.
			yield return StartCoroutine(openSLL.Run());
			openSLL.Destroy();
		}

		if (CloudSave_UserSession.IsEncryptionEstablished() && CloudSave_UserSession.IsLoggedIn())
		{
			WWWForm form = new WWWForm();

			string fullurl = CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer);

			// the sent saves replace all saves of the account on the server
			form.AddField("Action", "StoreGameSaveV2");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
			form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
			form.AddField("SavesCount", savesToStore.GetSavesCount());

			// The name is indexed by i, while data, checksum and properties are keyed by the save
			// name, so two saves with the same name would repeat field names.
			for (int i = 0; i < savesToStore.GetSavesCount(); i++)
			{
				string name = savesToStore.GetSaveName(i);
				string save = savesToStore.GetSave(i);
				form.AddField("SaveName_" + i, name);
				form.AddField("Data_" + name, CloudSave_Utils.AES_encrypt(save));
				// The salted MD5 is taken of the plain save, not of the encrypted text.
				form.AddField("DataMD5_" + name, CloudSave_Utils.MD5_encryptWithSalt(save));
				form.AddField("DataProps_" + name, PropertiesToString(savesToStore.GetSaveProperties(i)));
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
				Debug.LogError("Server can't be reached: " + w.error);
			}
			else
			{
				// Success requires the <SAVE_OK> tag; any other reply is logged and shown as a
				// warning, and the result stays false.
				if (w.text.Contains("<SAVE_OK>"))
					storeResult = true;
				else
				{
					Debug.Log(w.text);
					InfoMessage(w.text, true);
				}

				w.Dispose();
			}
		}

		// Runs on every path, including when no request was sent.
		CallOnEnd();
	}
}
