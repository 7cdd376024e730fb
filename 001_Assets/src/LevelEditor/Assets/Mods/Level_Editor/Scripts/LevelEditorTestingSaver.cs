/*
 * Stores the running test session as a named entry in the JSON array that LevelEditorTestingLoader
 * lists. While playing, SaveLocationName captures the active logic nodes and a location text that
 * contains a placeholder token. OnEnable later replaces the token with the group name of the first
 * active node and shows it with the game time. SaveTestSession appends the entry under KEY plus
 * the project ID and then deletes the testing save; Discard deletes it without storing anything.
 */
using JSON;
using UnityEngine;

namespace LevelEditor
{
	class LevelEditorTestingSaver : MonoBehaviour
	{
		static string currActiveNodes = "";
		static string currSaveLocName = "";

		public const string KEY = "LE_TestLevelSave_";

		[SerializeField]
		UnityEngine.TextMesh tmLocation;

		[SerializeField]
		MUI_InputText input;

		public static void SaveLocationName()
		{
			currActiveNodes = LogicManager.GetActiveNodes();

			StarSystem sys = SpaceMap.GetCurrentStarSystem();
			currSaveLocName = "";

			currSaveLocName += "!###!";

			// The player fleet's name is appended only when some location lies within range 10 of
			// the player's position.
			if (sys != null && sys.GetLocationInRange(Player.spacePosition, 10) != null)
			{
				Fleet f = FleetManager.GetPlayerFleet();
				if (f != null)
				{
					currSaveLocName += ", " + f.GetMyName();
				}
			}
		}

		void OnEnable()
		{
			if (!SaveWrapper.HasKey(Player.GetSaveKey(Project.Current.ID, true)))
			{
				gameObject.SetActive(false);
				return;
			}

			string nodeName = "";

			if (currActiveNodes.Length > 0)
			{
				// Active node IDs are space-separated, and only the first one decides the group
				// name.
				string[] actives = currActiveNodes.Split(' ');

				foreach (LogicEditorNode node in LogicEditorManager.GetNodes())
				{
					if (node.id.ToString() == actives[0])
					{
						if (node.nodeGroup != null)
						{
							nodeName = node.nodeGroup.groupName;
						}
						break;
					}
				}
			}

			if (nodeName.Length > 0)
			{
				currSaveLocName = currSaveLocName.Replace("!###!", nodeName);
			}
			else
			{
				// Without a group name, the token and its following comma are dropped, which
				// leaves any fleet name with a leading space.
				currSaveLocName = currSaveLocName.Replace("!###!,", "").Replace("!###!", "");
			}

			int time = Player.GetTime();
			tmLocation.text = currSaveLocName + "; " + Trl.Get("tDay") + ": " + (time / 24) + "  " + (time % 24) + ":00";
			tmLocation.gameObject.SendMessage("TextChanged");
		}

		internal void SaveTestSession()
		{
			// save session
			string json = SaveWrapper.GetString(Player.GetSaveKey(Project.Current.ID, true));

			// With no testing save data, nothing is stored and the panel simply closes.
			if (string.IsNullOrEmpty(json))
			{
				gameObject.SetActive(false);
				return;
			}

			JSONObject item = new JSONObject();
			item.AddField("loc", currSaveLocName);
			item.AddField("time", Player.GetTime());
			item.AddField("name", input.text.Trim());
			item.AddField("save", json);

			// prepare saved sessions
			string key = KEY + Project.Current.ID;
			JSONObject sessions;
			if (PlayerPrefs.HasKey(key))
			{
				sessions = new JSONObject(PlayerPrefs.GetString(key));
			}
			else
			{
				sessions = new JSONObject(JSONObject.Type.ARRAY);
			}

			sessions.Add(item);
			PlayerPrefs.SetString(key, sessions.ToString());
			PlayerPrefs.Save();

			Player.DeleteSave(true);
			gameObject.SetActive(false);
		}

		internal void Discard()
		{
			Player.DeleteSave(true);
			gameObject.SetActive(false);
		}
	}
}
