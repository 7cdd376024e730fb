using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;

[Serializable]
public class CloudSave_Game : CloudSave_GameInterface
{
	public static string gameID = "SpaceCommander"; //unique game ID in universal cloud!! Other games should have a different one.
	public static string gameVersion = "1.0.0.0"; //must exactly match cloud registration ID
	public static string gameplaySaveName = "gameplay"; //base name for gameplay save in this game

	public static bool IsCloudEnabled()
	{
		// Cloud saves are off for test builds without saves and for Nintendo Switch.
		if(Platform.testVersionWithoutSaves || Platform.nintendoSwitch)
			return false;
		return true;
	}
	public override string GetTextsLanguageID()
	{
		return Trl.GetLanguage();
	}
	public override string TranslateText(string trl)
	{
		// Only text starting with 't' is looked up in Trl. Empty text is returned unchanged.
		if(trl.Length > 0 && trl[0] == 't') //special language placeholder
			return Trl.Get(trl);
		return trl;
	}
	public override string GetGameID()
	{
		return gameID;
	}
	public override string GetGameVersion()
	{
		return gameVersion;
	}
	public override void BackToMainMenuScene() //called if we need to return to main menu - it's good to destroy some big classes objects
	{
		SceneManager.LoadScene("menu");
	}
	public override GameObject GetCloudStatusLineObject()
	{
		// Returns null when either the GUI holder or the status text is missing.
		GameObject guiHolder = GameObject.Find("MUI_Camera");
		if (!guiHolder)
			return null;
		Transform t = guiHolder.transform.Find("MENU/Anchor lower left/Cloud_Status_Text");
		if (t)
			return t.gameObject;
		return null;
	}
	public override bool CanSendChangedLocalSaveInCurrentLevel(out bool ignoreLastTime)
	{
		// Inside the menu scene, the caller is told to ignore the last send time. Sending is
		// allowed in every scene.
		if(String.Equals(SceneManager.GetActiveScene().name, "menu", System.StringComparison.OrdinalIgnoreCase))
			ignoreLastTime = true;
		else
			ignoreLastTime = false;
		return true;
	}
	public override bool ShowCloudSavesConflictMessageBox()
	{
		// Returns false, without showing anything, unless the menu scene is active and both the
		// GUI holder and the conflict message exist.
		if(!String.Equals(SceneManager.GetActiveScene().name, "menu", System.StringComparison.OrdinalIgnoreCase)) //must be only on main menu
		{
			return false;
		}
		GameObject guiHolder = GameObject.Find("MUI_Camera");
		if (!guiHolder)
		{
			return false;
		}
		Transform t = guiHolder.transform.Find("CloudConflictMessage");
		if (!t)
		{
			return false;
		}
		Component c = guiHolder.GetComponent("MUI_setup_ShowHide");
		// The menu is hidden before the conflict message is shown, so the two never appear
		// together.
		if (c)
			c.SendMessage("MUISetupHideAll", true, SendMessageOptions.DontRequireReceiver); //hide main menu
		t.gameObject.SetActive(true);
		return true;
	}
	public override void PlaySound(SoundType sndType)
	{
		if (sndType == SoundType.Success)
			MUI_Sound.Play(MUI_Sound.SND.Success);
	}
	public override void OnShowCloudScreens()
	{
	}
	public override uint GetSaveCloudUserId()
	{
		return Player.GetSaveCloudUserId();
	}
	public override CloudSave_Saves ExportGameSaves() //export all local saves
	{
		return Player.ExportCloudSave();
	}
	public override void ImportGameSave(CloudSave_Saves saves) //imports one local save
	{
		Player.ImportCloudSave(saves);
	}
	public override void DeleteLocalSaveOnRegister()
	{
		Player.DeleteSaveOnRegisterNewCloudAccount();
	}

	public override string GetSavePreviewLabels()
	{
		return Player.GetSavePreviewLabels();
	}
	public override string GetSavePreview(CloudSave_Saves saves, bool includeDevice)
	{
		return Player.GetSavePreview(saves, includeDevice);
	}
	public override CompareSaveResult CompareSave(CloudSave_Saves save1, CloudSave_Saves save2) //save1 is right = selected save that will be taken
	{
		// Two empty saves count as equal. An empty selected save is worse than a non-empty one.
		if(save1.GetSavesCount() == 0) //right save is empty?
		{
			if(save2.GetSavesCount() > 0) //left save is not empty?
				return CompareSaveResult.Worse;
			return CompareSaveResult.Equal;
		}
		if(save2.GetSavesCount() == 0) //left save is empty? we take right which is not empty
			return CompareSaveResult.Better;

		//check is not equal
		if(save1.GetSavesCount() == save2.GetSavesCount()) //here is usual situation that saves are same, we have to compare each file, it's fast and easy
		{
			int i = 0;
			// Each file of save1 is looked up by name in save2. The loop stops at the first
			// difference.
			for(i = 0; i < save1.GetSavesCount(); i++)
			{
				if(save2.GetSave(save1.GetSaveName(i)) != save1.GetSave(i)) //if one file is not same
					break;
			}
			if(i == save1.GetSavesCount()) //all files are same
				return CompareSaveResult.Equal;
		}
		// Counts that differ, or any differing file, fall through to the game's own comparison.
		return Player.CompareSave(save1, save2);
	}
	public override bool HaveSaveForPromoCode() //called if we want to check if common save exist (only sku can be applied)
	{
		return Player.HasCommonSave();
	}
	public override string GetPromoCodeSkuName(string sku)
	{
		return IAPSku.GetName(sku);
	}
	public override void OnUsePromoCode(string sku)
	{
		Player.AddPromoSku(sku);
	}
}
