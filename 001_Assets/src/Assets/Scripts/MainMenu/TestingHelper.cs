/*
 * Keeps the first TestingHelper as a static instance and clears it when that one is destroyed; the
 * static checks return false with no instance. The F9 and F10 toggles work only in the editor or
 * for a logged-in tester account. The other public methods act at once: killing live enemy hulls,
 * reloading the player's weapons, or deleting all saves and reopening the menu scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// Testers' tools. Tester accounts are the cloud account ids listed in the scene's TestingHelper (none by default).
public class TestingHelper : MonoBehaviour
{
	public static TestingHelper instance;

	public uint[] testerAccountIds = new uint[0];

	public bool immortal;
	public bool superStrong;
	public bool showFPS;
	public bool dontUseColorSetup;
	public bool testReadonlyInEditor;

	bool editCameraOffset;
	bool uiHidden;
	bool objectsIconsHidden;

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public static bool IsTesterAccountLoggedIn()
	{
		return instance != null && CloudSave_UserSession.IsLoggedIn()
			&& Array.IndexOf(instance.testerAccountIds, CloudSave_UserSession.logged_account_id) >= 0;
	}

	public static bool IsEditCameraOffset()
	{
		return instance != null && instance.editCameraOffset;
	}

	public void SetEditCameraOffset(bool on)
	{
		editCameraOffset = on;
	}

	public bool IsUIHidden()
	{
		return uiHidden;
	}

	public bool AreObjectsIconsHidden()
	{
		return objectsIconsHidden;
	}

	// F9 hides the mission UI, F10 the objects' radar icons (for screenshots)
	void Update()
	{
		if (!Platform.editor && !IsTesterAccountLoggedIn())
			return;
		if (Input.GetKeyDown(KeyCode.F9))
			uiHidden = !uiHidden;
		if (Input.GetKeyDown(KeyCode.F10))
			objectsIconsHidden = !objectsIconsHidden;
	}

	public void KillEnemies()
	{
		if (HullManager.data == null)
			return;
		// Iterates a copy of the array, so the loop is unaffected if data is changed while enemies
		// are killed.
		Hull[] hulls = (Hull[])HullManager.data.Clone();
		foreach (Hull h in hulls)
		{
			if (h != null && h.party == eParty.enemy && h.IsAlive())
				h.Kill();
		}
	}

	public void ReloadAll()
	{
		PlaneBody plane = PlayerSquadron.GetPlaneBody();
		Weapons weapons = plane != null ? plane.GetComponent<Weapons>() : null;
		// Without a Weapons component on the player's plane, ammo is reloaded through ReloadAmmo
		// instead.
		if (weapons != null)
			weapons.ReloadAll();
		else
			ReloadAmmo.ReloadAllForFree();
	}

	public void TestResetAll()
	{
		Player.DeleteAllSaves(true);
		SceneManager.LoadScene("menu");
	}
}
