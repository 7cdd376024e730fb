/*
 * Updates the logged-in account's newsletter consent on the server. InitParams sets the wanted
 * state before Run. Run opens an encrypted session if needed, posts the stored login with a
 * Newsletter field of 1 or 0, and sets the result only when the reply contains <OK>. It doesn't
 * update CloudSave_UserSession.newsletter_agree, which Login fills from the server.
 */
using System.Collections;
using UnityEngine;

public class CloudSave_ServerCoroutine_SetNewsletter : CloudSave_ServerCoroutine
{
	protected bool signed = false;
	protected bool result = false;

	public void InitParams(bool _signed)
	{
		signed = _signed;
	}

	public override CoroutineType GetCoroutineType()
	{
		return CoroutineType.SetNewsletter;
	}

	public override bool GetResult()
	{
		return result;
	}

	public override IEnumerator Run()
	{
		CallOnStart();

		// Reset at the start so a reused instance reports only the outcome of this run.
		result = false;

		if (CloudSave_UserSession.IsEncryptionEstablished() == false)
		{
			CloudSave_ServerCoroutine openSLL = Instantiate(CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback));
			yield return StartCoroutine(openSLL.Run());
			openSLL.Destroy();
		}

		// Without an encrypted session and a login nothing is posted, and the result stays false.
		if (CloudSave_UserSession.IsEncryptionEstablished() && CloudSave_UserSession.IsLoggedIn())
		{
			WWWForm form = new WWWForm();

			string fullurl = CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer);

			form.AddField("Action", "SetNewsletter");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
			form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
			// Sent as the string "1" or "0"; for example, signed set to true gives "1".
			form.AddField("Newsletter", (signed ? 1 : 0).ToString());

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
				if (w.text.Contains("<OK>"))
					result = true;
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
