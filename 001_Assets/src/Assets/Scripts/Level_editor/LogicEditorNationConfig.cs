/*
 * Keeps the level editor's nation hostility matrix and display names, and keeps the editor's
 * nation-name items in step with Nations. Load resets hostility and names to defaults, lets
 * Nations read the save string, forces six core nations to exist, then runs Setup. Setup refreshes
 * names, letting campaign text override them, and registers a LogicNationName item for each nation
 * that exists or cannot be disabled. SetEnemies writes both directions at once, so the matrix
 * stays symmetric.
 */
namespace LevelEditor
{
	public static class LogicEditorNationConfig
	{
		public const int EditOffset = 3;
		/// <summary>
		/// Both axes are indexed by (int)eNation, and SetEnemies keeps [a,b] equal to [b,a].
		/// </summary>
		private static readonly bool[,] areEnemies = new bool[13, 13];
		public static string[] names = new string[13];


		/// <summary>
		/// Clears all hostility and copies names from Nations, then makes every index hostile to
		/// pirates, pirates included. skipSave is true, so resetting doesn't report a change.
		/// </summary>
		private static void SetDefaultConfig()
		{
			for(int a = 0; a < 13; a++)
			{
				for(int b = 0; b < 13; b++)
				{
					areEnemies[a, b] = false;
				}
				names[a] = Nations.GetName((eNation)a);
			}
			
			for(int a = 0; a < 13; a++)
			{
				SetEnemies((eNation)a, eNation.pirates, true, true);
			}
		}


		private static void SetDefaultNationsExistance()
		{
			Nations.SetExist(eNation.player, true);
			Nations.SetExist(eNation.concordia, true);
			Nations.SetExist(eNation.pirates, true);
			Nations.SetExist(eNation.syndicate, true);
			Nations.SetExist(eNation.transport, true);
			Nations.SetExist(eNation.security, true);
		}


		public static void SetEnemies(eNation a, eNation b, bool enemies, bool skipSave = false)
		{
			areEnemies[(int)a, (int)b] = enemies;
			areEnemies[(int)b, (int)a] = enemies;
			// Only edits that are not skipped notify LogicEditorManager that the level changed.
			if(!skipSave)
			{
				LogicEditorManager.AlterChange();
			}
		}
		public static bool AreEnemies(eNation a, eNation b)
		{
			return areEnemies[(int)a, (int)b];
		}
		public static bool AreEnemies(int a, int b)
		{
			return areEnemies[a, b];
		}


		public static string GetSave()
		{
			return Nations.GetSaveString();
		}
		public static void Load(string save)
		{
			// Hostility is not part of GetSave's string, so it is rebuilt from defaults on every
			// load. Setup later overwrites the default names with the loaded ones.
			SetDefaultConfig();
			Nations.LoadFromString(save);
			SetDefaultNationsExistance();
			Setup();
		}
		public static void Setup()
		{
			if(!LogicEditorManager.IsValid())
			{
				return;
			}
			// Clearing first means repeated Setup calls don't register a nation twice.
			LogicEditorManager.ClearItems(typeof(LogicNationName));
			for(int a = 0; a < 13; a++)
			{
				eNation nation = (eNation)a;
				names[a] = Nations.GetName(nation);

				// For example, index 4 looks up campaign text "Nation4". If that text is found,
				// SetName stores it before RegisterNation reads the name, so the item shows the
				// override.
				string txt = "Nation" + a.ToString();
				if(Campaign.HasText(txt))
				{
					SetName(nation, Campaign.GetText(txt));
				}

				if(!Nations.CanDisable(nation) || Nations.Exist(nation))
				{
					RegisterNation(nation);
				}
			}
		}
		public static void RegisterNation(eNation nation)
		{
			LogicEditorManager.RegisterItem(new LogicNationName()
			{
				nation = nation,
				nationName = Nations.GetName(nation),
			});
		}
		public static void RemoveNation(eNation nation)
		{
			// The item is looked up by the nation's integer value, matching the index Setup
			// registered.
			LogicEditorManager.RemoveItem(LogicEditorManager.GetItem<LogicNationName>((int)nation));
		}
		public static void SetName(eNation nation, string name)
		{
			names[(int)nation] = name;
			Nations.SetName(nation, name);
		}
	}
}
