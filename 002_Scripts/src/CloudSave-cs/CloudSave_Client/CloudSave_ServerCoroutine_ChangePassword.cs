/*
 * Sends a password change for the logged-in account; InitParams must set both passwords before
 * Run. Run first opens an encryption session if one is missing. It posts the form only when
 * encryption is ready, a user is logged in and neither password is empty; otherwise it ends with a
 * false result and no message. GetResult is true only when the reply contains the success marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/*
 * For changing password, old password and new password must be submitted
 */

public class CloudSave_ServerCoroutine_ChangePassword: CloudSave_ServerCoroutine {

	protected string oldPassword = "";
	protected string newPassword = "";
	protected bool changePasswordResult = false;
	
	public void InitParams(string _oldPassword, string _newPassword) {
		oldPassword = _oldPassword;
		newPassword = _newPassword;
	}

	public override CoroutineType GetCoroutineType() { return CoroutineType.ChangePassword; }
	public override bool GetResult() { return changePasswordResult; }

	public override IEnumerator Run()
	{
		CallOnStart();
		// Reset so that a repeated Run does not report an earlier success.
		changePasswordResult = false;
		
		//cannot start test when encryption is needed but is not established yet
		if (!CloudSave_UserSession.IsEncryptionEstablished())
		{
			//open the encryption
			CloudSave_ServerCoroutine openSLL = Instantiate(CloudSave_ServerCoroutine.CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(this.callback));
			yield return StartCoroutine(openSLL.Run());
			openSLL.Destroy();		
		}
		
		if (CloudSave_UserSession.IsEncryptionEstablished() 
		    && CloudSave_UserSession.IsLoggedIn()
		    && !oldPassword.Equals("")
		    && !newPassword.Equals("")
			) {
			WWWForm form = new WWWForm();
			form.AddField("Action", "ChangePassword");
			
			//Hash of code used to prevent cheating
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
			// With the second argument true, AES_encrypt first turns each password into its
			// lowercase hex MD5 digest, so digests are posted; the mail goes through unchanged.
			form.AddField("Password", CloudSave_Utils.AES_encrypt(oldPassword, true));
			form.AddField("NewPassword", CloudSave_Utils.AES_encrypt(newPassword, true));
						
			WWWwrapper w = new WWWwrapper(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form, null);
			InfoMessage("tCloudInformationSend", false);

			yield return w;
			if (CloudSave_Debug.debugLog)
				Debug.Log(w.text);
			
			if (w.error != null) {
				InfoMessage("tCloudServerCantBeReached", true);
				
				Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?" +
				               "\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects." +
				               "\n" + w.error);
			} else {
					
				if (w.text.Contains("<CHANGE_OK>")) {
					changePasswordResult = true;
				}
				else {
					Debug.Log(w.text);
					// Any other reply text, including error tags, is forwarded to the callback as
					// a warning.
					InfoMessage(w.text, true);
				}
				
				w.Dispose();
			}
			
		}
		
		CallOnEnd();
	}
}
