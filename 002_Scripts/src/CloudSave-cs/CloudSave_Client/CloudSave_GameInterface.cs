using UnityEngine;
using UnityEngine.SceneManagement;

/**
 * This class should be implemented for cloudsaves client side. 
 **/
public class CloudSave_GameInterface : MonoBehaviour {
	/// <summary>
	/// The first instance, kept across scenes; it is null again once that instance is destroyed.
	/// </summary>
	public static CloudSave_GameInterface instance;

	protected bool destroyingUnwantedThis = false;

	/// <summary>
	/// Later copies destroy their whole game object, so only the first instance survives.
	/// </summary>
	void Awake(){
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // Set before destroying a duplicate, so an overriding OnDestroy can tell it from the
            // live instance.
            destroyingUnwantedThis = true;
            Destroy(gameObject);
        }
    }

	/// <summary>
	/// Only the registered instance clears the static reference; a duplicate being destroyed leaves
	/// it alone.
	/// </summary>
	public virtual void OnDestroy() {
		if (instance == this)
		{
			instance = null;			
		}
	}

	/// <summary>
	/// Each default logs an error and returns an empty or neutral value: "", 0, empty saves, null
	/// or false.
	/// </summary>
	public virtual string GetTextsLanguageID() { Debug.LogError("must be implemented"); return ""; }
	public virtual string TranslateText(string trl) { Debug.LogError("must be implemented"); return ""; }
	public virtual string GetGameID() { Debug.LogError("must be implemented"); return ""; }
	public virtual string GetGameVersion() { Debug.LogError("must be implemented"); return ""; }
	public virtual void BackToMainMenuScene() { Debug.LogError("must be implemented"); }
	public virtual uint GetSaveCloudUserId() { Debug.LogError("must be implemented"); return 0; }
	public virtual CloudSave_Saves ExportGameSaves() { Debug.LogError("must be implemented"); return new CloudSave_Saves(); }
	public virtual void ImportGameSave(CloudSave_Saves cloudSaves) { Debug.LogError("must be implemented"); }
	public virtual void DeleteLocalSaveOnRegister() { Debug.LogError("must be implemented"); }
	public virtual string GetSavePreviewLabels() { Debug.LogError("must be implemented"); return ""; }
	public virtual string GetSavePreview(CloudSave_Saves save, bool includeDevice) { Debug.LogError("must be implemented"); return ""; }

	/**
	* compare current cloudsavehandler data to additionalData in stored save
	*/
	public enum CompareSaveResult {
		Equal,  /** nothing to do. Save and local are same */
		Better,	/** local save is better from cloud save */
		Worse, 	/** local save is worse from cloud save (override pop-up message + delete button) */
		Conflict,   /** local save and cloud save have equal progress, but different. Let user choose which save should be overriden */
		ConflictPlayers,	/** local save and cloud save refer to different players profile. Let user choose which save should be overriden */
	}

	/// <summary>
	/// The default reports Equal, which means nothing is done.
	/// </summary>
	public virtual CompareSaveResult CompareSave(CloudSave_Saves save1, CloudSave_Saves save2) { Debug.LogError("must be implemented"); return CompareSaveResult.Equal; }

	/**
	*true if the save can be send to cloud (like the user is on level bonus, or inside the plane)
	* @ignoreLastTime - if true, the server will send the local save regardless of the last sent time
	*/
	public virtual bool CanSendChangedLocalSaveInCurrentLevel(out bool ignoreLastTime) { Debug.LogError("must be implemented"); ignoreLastTime = false; return true; }

	/**
	* Get the GameObject where the SetMessage(CloudSaveStatus::SAVING / CloudSaveStatus::RECEIVING) should be sent
	* A reference to that object is used for low framerates during displaying saves comparision informations
	*/
	public virtual GameObject GetCloudStatusLineObject() { Debug.LogError("must be implemented"); return null; }

	/**
	* Show message to the player when its save in the cloud is more progressed than its local save
	* The implementation is responsible for all things (create gameobject, access cloudsave to load/delete local save)
	* returns false when message is not showed and the original message will be shown instead
	*/
	public virtual bool ShowCloudSavesConflictMessageBox() { Debug.LogError("must be implemented"); return false;  }

	public enum SoundType {
		ClickButton,	/** button was clicked */
		Success,	/** an action succeeded */
	}
	/**
	 * Play the sound of given type. Do nothing if does not want to play it
	 */
	public virtual void PlaySound(SoundType sndType) { Debug.LogError("must be implemented"); }

	/**
	 * enable back first person control. Show all cloud screens
	 */
	public virtual void OnShowCloudScreens() { Debug.LogError("must be implemented"); }

	/**
		returns true if there is a valid save for the promocode. The promocode should be asked for promo code provider (the same provider as in cloudsave Default steam prefab)
	 */
	public virtual bool HaveSaveForPromoCode() { Debug.LogError("must be implemented"); return false; }
	public virtual string GetPromoCodeSkuName(string sku) { Debug.LogError("must be implemented"); return ""; }
	public virtual void OnUsePromoCode(string sku) { Debug.LogError("must be implemented"); }
}
