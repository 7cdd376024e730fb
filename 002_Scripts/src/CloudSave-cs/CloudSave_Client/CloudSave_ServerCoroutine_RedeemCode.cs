/*
 * Sends a code for the logged-in account to redeem, after making sure an encrypted session exists.
 * The code is set through InitParams before Run and is sent as plain form text, while mail and
 * password are AES-encrypted. A reply containing <OK> sets the result and reads the SKU from a
 * <SKU=...> tag into resultSku, which GetResultSku returns.
 */
using System.Collections;
using UnityEngine;

public class CloudSave_ServerCoroutine_RedeemCode : CloudSave_ServerCoroutine
{
	protected string code = "";
	protected bool result = false;
	/// <summary>
	/// Run does not clear this field. After a failed run it keeps the value from any earlier
	/// successful run of this instance.
	/// </summary>
	protected string resultSku = "";

	public void InitParams(string _code)
	{
		code = _code;
	}

	public override CloudSave_ServerCoroutine.CoroutineType GetCoroutineType()
	{
		return CloudSave_ServerCoroutine.CoroutineType.RedeemCode;
	}

	public override bool GetResult()
	{
		return result;
	}

	public string GetResultSku()
	{
		return resultSku;
	}

	public override IEnumerator Run()
	{
		CallOnStart();

		result = false;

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

			form.AddField("Action", "RedeemCode");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
			form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
			form.AddField("Code", code);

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
				{
					result = true;
					// The return value is ignored, so <OK> alone makes the result true even when
					// the SKU tag is missing.
					CloudSave_Utils.GetValueOfTag(w.text, "<SKU=", out resultSku);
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
