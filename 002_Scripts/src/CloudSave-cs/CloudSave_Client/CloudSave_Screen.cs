/*
 * Base behaviour for cloud-save UI screens. It receives server coroutine callbacks, whose default
 * handlers do nothing, and sends info messages through translation to an optional info-message
 * component. At start it hides that component when it has no text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloudSave_Screen : MonoBehaviour, CloudSave_CoroutineCallback {
	public CloudSave_InfoMessage infoMessage;

	void Start() {
		if (infoMessage != null && infoMessage.text.text.Length == 0)
		{
			infoMessage.gameObject.SetActive(false);
		}
	}

	public virtual void ActivateScreen() { }
	public virtual void DeactivateScreen() { }
	public virtual void OnStartCoroutine(CloudSave_ServerCoroutine coroutine) { }
	public virtual void OnEndCoroutine(CloudSave_ServerCoroutine coroutine) { }

	public virtual void InfoMessage(string strMsg, bool warning) { 
		SetInfoMessageText(TranslateTextWithErrorParse(strMsg), warning);
	}
	public virtual void InfoMessage(string strMsg1, string strMsg2, bool warning) { 
		SetInfoMessageText(TranslateTextWithErrorParse(strMsg1) + " " + TranslateTextWithErrorParse(strMsg2), warning);
	}
	/// <summary>
	/// Passes the empty string straight through, skipping translation.
	/// </summary>
	public void ClearInfoMessage() { SetInfoMessageText("", false); }

	public virtual void SetInfoMessageText(string strMsg, bool warning) { 
		if (infoMessage != null)
		{
			infoMessage.ShowText(strMsg, warning);
		}
	}

	protected string TranslateText(string msg) { return CloudSave_GameInterface.instance.TranslateText(msg); }
    /// <summary>
    /// A server reply such as '&lt;ERROR=tCode#17&gt;' becomes the translation of 'tCode' followed
    /// by ' 17'; text without an error tag is translated whole. Needs
    /// CloudSave_GameInterface.instance to be set.
    /// </summary>
    public static string TranslateTextWithErrorParse(string msg)
    {
        string errText, msgErrCode, msgErrExt;
        if (CloudSave_Utils.ParseErrorCode(msg, out msgErrCode, out msgErrExt))
        {
            errText = CloudSave_GameInterface.instance.TranslateText(msgErrCode);
            if (msgErrExt.Length > 0)
            {
                errText = errText + " " + msgErrExt;
            }

			return errText;
        }
        else
        {
            return CloudSave_GameInterface.instance.TranslateText(msg);
        }
    }
}
