/**
 * Passes only the info messages on to the wrapped callback (used for inner coroutines,
 * whose start and end must not look like the start and end of the outer one).
 **/
public class CloudSave_CoroutineCallback_InfoOnly : CloudSave_CoroutineCallback {
	protected CloudSave_CoroutineCallback callback;

	public CloudSave_CoroutineCallback_InfoOnly(CloudSave_CoroutineCallback _callback) {
		callback = _callback;
	}

	public void OnStartCoroutine(CloudSave_ServerCoroutine coroutine) { }
	public void OnEndCoroutine(CloudSave_ServerCoroutine coroutine) { }

	public void InfoMessage(string strMsg, bool warning) {
		if (callback != null)
			callback.InfoMessage(strMsg, warning);
	}

	public void InfoMessage(string strMsg1, string strMsg2, bool warning) {
		if (callback != null)
			callback.InfoMessage(strMsg1, strMsg2, warning);
	}
}
