/*
 * Sets up, in two steps, the encrypted channel that the other requests depend on. Run requests
 * OpenSSLconnexion and reads a session id, an RSA modulus and an exponent from the reply.
 * EstablishAESSecurity then generates an AES key and IV, encrypts them with that RSA key and posts
 * them. GetResult is true once CloudSave_UserSession reports encryption established; if it already
 * is, Run sends nothing.
 */
using System.Collections;
using UnityEngine;

public class CloudSave_ServerCoroutine_OpenSSLSession : CloudSave_ServerCoroutine
{
	/// <summary>
	/// Number of AES key resends this instance has made after MALFORMED KEYS replies. It is capped
	/// at five, so at most six key exchanges are tried.
	/// </summary>
	protected int aesTry = 0;

	public override CoroutineType GetCoroutineType()
	{
		return CoroutineType.OpenSSLSession;
	}

	public override bool GetResult()
	{
		return CloudSave_UserSession.IsEncryptionEstablished();
	}

	public override IEnumerator Run()
	{
		CallOnStart();

		if (CloudSave_UserSession.IsEncryptionEstablished() == false)
		{
			//establish RSA security

			CloudSave_UserSession.publicModulus = "";
			CloudSave_UserSession.publicExponent = "";

			// Together with the RSA fields above, the AES fields are emptied before the request,
			// so after a failed reply they stay empty.
			CloudSave_UserSession.AES_Key = "";
			CloudSave_UserSession.AES_IV = "";

			WWWForm form = new WWWForm();

			string fullurl = CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer);

			form.AddField("Action", "OpenSSLconnexion");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());

			WWWwrapper w = new WWWwrapper(fullurl, form, null);

			InfoMessage("tCloudConnectionInProgress", false);

			yield return w;

			if (CloudSave_Debug.debugLog)
			{
				Debug.Log(w.text);
			}

			if (w.error != null)
			{
				InfoMessage("tCloudServerCantBeReached", true);
				Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is correctly placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n" + w.error);
			}
			else
			{
				if (w.text.Contains("<SSL_CONNEXION_SEPARATOR>"))
				{
					string[] separator = { "<SSL_CONNEXION_SEPARATOR>" };
					// The reply is split on the separator: the first part is the session id, the
					// second the RSA modulus and the third the exponent.
					string[] splitConnectionInfo = w.text.Split(separator, System.StringSplitOptions.None);

					CloudSave_UserSession.session_id = splitConnectionInfo[0];
					CloudSave_UserSession.publicModulus = splitConnectionInfo[1];
					CloudSave_UserSession.publicExponent = splitConnectionInfo[2];

					// An exponent longer than four characters is cut to its first four.
					if (CloudSave_UserSession.publicExponent.Length > 4)
						CloudSave_UserSession.publicExponent = CloudSave_UserSession.publicExponent.Substring(0, 4);

					InfoMessage("tCloudRSASecurityEstablished", false);
					w.Dispose();

					// The AES step runs inside this coroutine, so CallOnEnd fires only after the
					// key exchange has finished.
					yield return StartCoroutine(EstablishAESSecurity());
				}
				else
				{
					Debug.Log("Server problem: " + w.text);
					InfoMessage(w.text, true);
				}
			}
		}
		else
			InfoMessage("tCloudRSAAESSecurityEstablished", false);

		CallOnEnd();
	}

	protected IEnumerator EstablishAESSecurity()
	{
		// A fresh key and IV are generated on every attempt, including each retry.
		CloudSave_Utils.generateAESkeyAndIV();

		if (!CloudSave_UserSession.publicModulus.Equals("") && !CloudSave_UserSession.publicExponent.Equals(""))
		{
			WWWForm form = new WWWForm();

			string fullurl = CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer);

			form.AddField("Action", "EstablishAESSecurity");
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("AES_KEYS", CloudSave_Utils.RSA_encrypt(CloudSave_UserSession.AES_Key + "<AES_KEYS_SEPARATOR>" + CloudSave_UserSession.AES_IV));

			WWWwrapper w = new WWWwrapper(fullurl, form, null);

			InfoMessage("tCloudInformationSend", false);

			yield return w;

			if (CloudSave_Debug.debugLog)
			{
				Debug.Log(w.text);
			}

			if (w.error != null)
			{
				// reset to retry
				CloudSave_UserSession.AES_Key = "";
				CloudSave_UserSession.AES_IV = "";

				InfoMessage("tCloudServerCantBeReached", true);
				Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n" + w.error);
			}
			else
			{
				// Any reply without MALFORMED KEYS is taken as acceptance, and the new keys are
				// kept.
				if (w.text.Contains("MALFORMED KEYS"))
				{
					// reset to retry
					CloudSave_UserSession.AES_Key = "";
					CloudSave_UserSession.AES_IV = "";

					Debug.Log(w.text);

					// Each retry recurses with a newly generated key and IV until aesTry reaches
					// five. After that the failure message is shown and the keys stay empty.
					if (aesTry < 5)
					{
						aesTry++;

						w.Dispose();

						yield return StartCoroutine(EstablishAESSecurity());
					}
					else
					{
						InfoMessage("tCloudRSAAESKeysFailed", true);
					}
				}

			}
		}
	}
}
