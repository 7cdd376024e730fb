/*
 * Asks the server to start a password reset for an email address set through InitParams. It needs
 * no login, only an encrypted session, which it opens with a nested OpenSSLSession coroutine when
 * one is missing. The form carries the encrypted address and the interface's text language ID. The
 * result is true only when the reply contains <SEND_RESETPASSWORD_OK>.
 */
using System.Collections;
using UnityEngine;

public class CloudSave_ServerCoroutine_SendResetPassword : CloudSave_ServerCoroutine
{
	protected string email = "";
	protected bool sendResetResult = false;

	public void InitParams(string _email)
	{
		email = _email;
	}

	public override CloudSave_ServerCoroutine.CoroutineType GetCoroutineType()
	{
		return CloudSave_ServerCoroutine.CoroutineType.SendResetPassword;
	}

	public override bool GetResult()
	{
		return sendResetResult;
	}

	public override IEnumerator Run()
	{
		CallOnStart();

		sendResetResult = false;

		if (CloudSave_UserSession.IsEncryptionEstablished() == false)
		{
			CloudSave_ServerCoroutine openSLL = CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback));
			yield return StartCoroutine(openSLL.Run());
			openSLL.Destroy();
		}

		// An empty email skips the request entirely, leaving the result false.
		if (CloudSave_UserSession.IsEncryptionEstablished() && email.Equals("") == false)
		{
			WWWForm form = new WWWForm();

			string fullurl = CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer);

			form.AddField("Action", "SendResetPassword");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			// Only the address is encrypted; no password is sent for this action.
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(email));
			// The language ID comes from the game interface singleton, so
			// CloudSave_GameInterface.instance must be set before Run.
			form.AddField("lang", CloudSave_GameInterface.instance.GetTextsLanguageID());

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
				if (w.text.Contains("<SEND_RESETPASSWORD_OK>"))
					sendResetResult = true;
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
