/*
 * Lists the test sessions stored for the current project, newest first, and starts the game from
 * one of them. The sessions are kept as a JSON array in PlayerPrefs under the LE_TestLevelSave_
 * key. Selecting a row copies that entry's save string into the player's testing save slot and
 * then plays. With no stored sessions, the testing save is deleted and play starts at once.
 * Removing a row asks for confirmation, rewrites the array and rebuilds the list.
 */
using UnityEngine;
using JSON;
using System.Collections;

namespace LevelEditor
{
	class LevelEditorTestingLoader : Window
	{
		[SerializeField]
		LogicEditorManager mgr = null;

		[SerializeField]
		WindowItem prefab = null;

		[SerializeField]
		MUI_ClippedScroll scroll = null;

		JSONObject json;

		public void BeginTest()
		{
			string key = "LE_TestLevelSave_" + Project.Current.ID;

			if (PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(key).Length > 2) // empty '{}' is 2 chars
			{
				BuildList();
			}
			else
			{
				// empty list, test immediately
				TestEmpty();
			}
		}

		void BuildList()
		{
			string key = "LE_TestLevelSave_" + Project.Current.ID;

			json = new JSONObject(PlayerPrefs.GetString(key));

			Window.EmptyHolder(scroll);
			Window.BuildListGrid(json.Count, 1, 0f, 1.25f, Window.GridAlignment.Side, scroll, prefab.transform, prefab, null, BuildItem);

			gameObject.SetActive(true);
		}

		void BuildItem(int idx, Component c)
		{
			WindowItem wi = (WindowItem)c;
			// Rows are filled in reverse, so the last appended session appears on top: with three
			// entries, row 0 shows json[2].
			idx = json.Count - 1 - idx;

			string loc = "", name = "";
			int time = 0;

			json[idx].GetField(ref loc, "loc");
			json[idx].GetField(ref time, "time");
			json[idx].GetField(ref name, "name");

			wi.textMeshes[0].text = name;
			wi.textMeshes[1].text = loc;
			// time counts hours, so a value of 50 shows as day 2 at 2:00.
			wi.textMeshes[2].text = Trl.Get("tDay") + ": " + (time / 24) + "  " + (time % 24) + ":00";

			// assign click behaviour
			MUI_click_CallFunction_Int cSelect = wi.objects[0].GetComponent<MUI_click_CallFunction_Int>();
			// Both clickable objects carry the JSON index rather than the row number, so Select
			// and RemoveSave reach the entry the row displays.
			cSelect.param = idx;
			cSelect = wi.objects[1].GetComponent<MUI_click_CallFunction_Int>();
			cSelect.param = idx;
		}

		internal void TestEmpty()
		{
			Player.DeleteSave(true);
			Play();
		}

		internal void Select(int idx)
		{
			Player.DeleteSave(true);

			string save = "";
			json[idx].GetField(ref save, "save");
			SaveWrapper.SetString(Player.GetSaveKey(Project.Current.ID, true), save);
			Play();
		}

		internal void RemoveSave(int idx)
		{
			StartCoroutine(RemoveSaveYielded(idx));
		}

		IEnumerator RemoveSaveYielded(int idx)
		{
			Dialogue.ShowYesNo(Trl.Get("tEditorDeleteSaveQuestion"));

			while (Dialogue.IsVisible())
			{
				yield return null;
			}

			if (Dialogue.result)
			{
				json.list.RemoveAt(idx);
				PlayerPrefs.SetString("LE_TestLevelSave_" + Project.Current.ID, json.ToString());
				BuildList();
			}

			yield break;
		}

		void Play()
		{
			mgr.Play();

			if (json != null)
			{
				json.Clear();
				json = null;
			}
		}
	}
}
