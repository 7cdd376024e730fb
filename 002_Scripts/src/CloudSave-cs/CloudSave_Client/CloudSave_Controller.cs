/*
 * Callers only set flags, and Update decides each frame whether to send. It sends only when no
 * upload is running, the cloud is enabled, a user is logged in, the game interface exists, no
 * login coroutine is running and the game allows a send in the current level. lastSendTime is
 * static, so it is shared by every instance, and it is set only when the saves differ and an
 * upload starts. A failed upload sets the changed flag again, so the retry waits out the delay.
 */
using System.Collections;
using UnityEngine;

/**
 * Keeps the cloud copy of the local saves up to date while a cloud account is logged in:
 * a changed local save is sent after the minimum delay between saves (at once where the game allows it),
 * a deleted save is sent at once.
 **/
public class CloudSave_Controller : MonoBehaviour {
	protected static CloudSave_Controller instance;
	/// <summary>
	/// float.MinValue lets the first delay check pass at once; ResetLastSendTime restores that
	/// value.
	/// </summary>
	protected static float lastSendTime = float.MinValue;

	protected bool changedLocalSave = false;
	protected bool sendAtOnce = false;
	protected bool sending = false;

	public static CloudSave_Controller Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("CloudSave_Controller");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<CloudSave_Controller>();
			}
			return instance;
		}
	}

	void Awake() {
		// A second controller destroys only its own component and leaves its GameObject in place.
		if (instance == null || instance == this)
			instance = this;
		else
			Destroy(this);
	}

	void OnDestroy() {
		if (instance == this)
			instance = null;
	}

	public static void ResetLastSendTime() {
		lastSendTime = float.MinValue;
	}

	protected static bool CanUseCloud() {
		return CloudSave_Game.IsCloudEnabled() && CloudSave_UserSession.IsLoggedIn();
	}

	public void TrySendChangedLocalSave() {
		if (CanUseCloud())
			changedLocalSave = true;
	}

	public void TrySendDeletedSave() {
		if (CanUseCloud()) {
			changedLocalSave = true;
			sendAtOnce = true;
		}
	}

	public bool IsLoggingIn() {
		foreach (CloudSave_ServerCoroutine_Login login in FindObjectsOfType<CloudSave_ServerCoroutine_Login>()) {
			if (login.IsRunning())
				return true;
		}
		return false;
	}

	void Update() {
		if (!changedLocalSave || sending || !CanUseCloud() || CloudSave_GameInterface.instance == null || IsLoggingIn())
			return;

		bool ignoreLastTime;
		if (!CloudSave_GameInterface.instance.CanSendChangedLocalSaveInCurrentLevel(out ignoreLastTime))
			return;
		// Example: with a 5-minute minimum and a last send at 100 s, a plain change is sent only
		// once realtimeSinceStartup reaches 400 s.
		if (!sendAtOnce && !ignoreLastTime
		    && Time.realtimeSinceStartup - lastSendTime < CloudSave_UserSession.minimumDelayBetweenSavesInMinutes * 60f)
			return;

		StartCoroutine(SendLocalSaves());
	}

	protected IEnumerator SendLocalSaves() {
		sending = true;
		// The flags are cleared before the upload, so changes made during it start another send.
		changedLocalSave = false;
		sendAtOnce = false;

		CloudSave_Saves saves = CloudSave_GameInterface.instance.ExportGameSaves();
		// If the export matches the last known cloud saves, nothing is sent and lastSendTime stays
		// unchanged.
		if (!AreSame(saves, CloudSave_UserSession.cloudSaves)) {
			lastSendTime = Time.realtimeSinceStartup;
			CloudSave_ServerCoroutine_StoreGameSave store = (CloudSave_ServerCoroutine_StoreGameSave)CloudSave_ServerCoroutine.Instantiate(
				CloudSave_ServerCoroutine.CoroutineType.StoreGameSave, null, true);
			store.InitParams(saves);
			yield return StartCoroutine(store.Run());

			if (store.GetResult())
				CloudSave_UserSession.cloudSaves.Copy(saves);
			else
				changedLocalSave = true; //try again after the delay
			store.Destroy();
		}

		sending = false;
	}

	protected static bool AreSame(CloudSave_Saves a, CloudSave_Saves b) {
		// Matches saves by name: the counts must be equal and each save of a must exist in b with
		// equal data, so their order does not matter.
		if (a.GetSavesCount() != b.GetSavesCount())
			return false;
		for (int i = 0; i < a.GetSavesCount(); i++) {
			if (!b.HaveSave(a.GetSaveName(i)) || b.GetSave(a.GetSaveName(i)) != a.GetSave(i))
				return false;
		}
		return true;
	}
}
