/// <summary>
/// Receives server-coroutine start and end events and info messages flagged as warnings or not.
/// </summary>
public interface CloudSave_CoroutineCallback
{
	void OnStartCoroutine(CloudSave_ServerCoroutine coroutine);
	void OnEndCoroutine(CloudSave_ServerCoroutine coroutine);
	void InfoMessage(string strMsg, bool warning);
	void InfoMessage(string strMsg1, string strMsg2, bool warning);
}
