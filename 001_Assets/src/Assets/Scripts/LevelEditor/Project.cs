/*
 * Holds the one open project in the static Current. Create, CreateInternal, Import and Load each
 * build a Project and pass it to Activate, which loads dialog characters and, while the logic
 * editor is valid, node groups and logic, then raises OnProjectLoaded; Unload raises it with null.
 * Save writes built-in campaigns through their serializers and user campaigns as the JSON of
 * GetSave, fields ld, g and nt, which Load reads back.
 */
using System;
using JSON;

namespace LevelEditor
{
    // The level-editor campaign being edited or test-played. A user project is kept under SaveWrapper "LEP<id>";
    // while a published project is being edited its working copy is kept under "LEP<id>_CHANGES".
    public class Project
    {
        public static Project Current { get; private set; }
        public static bool IsTesting { get; set; }
        public static bool IsLoadingAfterTesting { get; set; }
        public static event Action<Project> OnProjectLoaded;

        public string ID { get; private set; }
        /// <summary>
        /// Name, Tagline, Ready and ReadOnly read or write this directly; the constructor makes it,
        /// with saveID set to the project id.
        /// </summary>
        public CampaignData campaignData;

        /// <summary>
        /// Node group and note saves as strings; Save refreshes them from a valid logic editor and
        /// writes them as g and nt.
        /// </summary>
        private string groups = "";
        private string notes = "";

        public string Name
        {
            get => campaignData.name;
            set => campaignData.name = value;
        }

        public string Tagline => campaignData.tagline;

        public bool Ready
        {
            set => campaignData.ready = value;
        }

        // Built-in campaigns can be changed only in the Unity editor.
        public bool ReadOnly => campaignData.type == Campaign.Type.Standard &&
            (!Platform.editor || TestingHelper.instance != null && TestingHelper.instance.testReadonlyInEditor);

        private Project(string id, Campaign.Type type)
        {
            ID = id;
            campaignData = new CampaignData { type = type, saveID = id };
        }

        public static void Create(string name)
        {
            // The id is the UTC tick count as a decimal string, so projects created at different
            // ticks get different keys.
            Project project = New(DateTime.UtcNow.Ticks.ToString(), name, Campaign.Type.Social);
            Player.AddEditorCampaignId(project.ID);
        }

        public static void CreateInternal(string name, string uid)
        {
            New(uid, name, Campaign.Type.Standard);
        }

        private static Project New(string id, string name, Campaign.Type type)
        {
            Project project = new Project(id, type);
            project.Name = name;
            if (type == Campaign.Type.Social)
            {
                SocialCampaignLocalization.Init();
            }
            Activate(project);
            // With the logic editor valid its SaveAll runs in place of the direct unpublished
            // Save.
            if (LogicEditorManager.IsValid())
            {
                LogicEditorManager.SaveAll();
            }
            else
            {
                project.Save(false);
            }
            if (type == Campaign.Type.Social)
            {
                // Only a user campaign becomes the current campaign; a built-in one leaves the
                // current campaign as it was.
                Campaign.SetCurrent(id);
            }
            return project;
        }

        public static void Load(string id)
        {
            Project project = new Project(id, Campaign.GetType(id));
            string data = ProjectUtility.GetProjectData(id);
            // With no data the project stays at its defaults and the current campaign is
            // unchanged, but it is still activated.
            if (!string.IsNullOrEmpty(data))
            {
                JSONObject save = new JSONObject(data);
                JSONObject ld = save.GetField("ld");
                if (ld != null)
                {
                    project.campaignData.Load(ld);
                }
                save.GetField(ref project.groups, "g");
                save.GetField(ref project.notes, "nt");
                // The editor works on the project as the current campaign (texts, characters); Exit restores the player's.
                Campaign.SetCurrent(id);
            }
            if (project.campaignData.type == Campaign.Type.Social)
            {
                SocialCampaignLocalization.Load(project.campaignData.socialLocalization);
            }
            Activate(project);
        }

        // Imports an exported project as a new, unpublished user project.
        public static void Import(string data)
        {
            JSONObject save = new JSONObject(data);
            JSONObject ld = save.GetField("ld");
            if (ld == null)
            {
                return;
            }
            // The import gets a fresh tick id, stored in its u field, with r set to false, and is
            // saved before Load reads it back.
            string id = DateTime.UtcNow.Ticks.ToString();
            SetField(ld, "u", new JSONObject(JSONObject.Type.STRING) { str = id });
            SetField(ld, "r", new JSONObject(JSONObject.Type.BOOL) { b = false });
            SaveWrapper.SetString(SocialCampaignLoader.GetSavedCampaignKey(id), save.Print());
            SaveWrapper.Save();
            Player.AddEditorCampaignId(id);
            Load(id);
        }

        /// <summary>
        /// Replaces an existing field in place, keeping its position in keys and list, or appends
        /// it when absent.
        /// </summary>
        private static void SetField(JSONObject obj, string name, JSONObject value)
        {
            int idx = obj.keys.IndexOf(name);
            if (idx >= 0)
            {
                obj.list[idx] = value;
            }
            else
            {
                obj.AddField(name, value);
            }
        }

        public static void Unload()
        {
            Current = null;
            OnProjectLoaded?.Invoke(null);
        }

        public static string[] GetList()
        {
            return Player.GetEditorCampaignsIds().ToArray();
        }

        private static void Activate(Project project)
        {
            // Current is set first, so the loaders and the event handlers can already read the new
            // project.
            Current = project;
            DialogCharacterList.LoadFromString(project.campaignData.characters);
            if (LogicEditorManager.IsValid())
            {
                NodeGroupUtility.Load(project.groups);
                LogicEditorManager.Load(project.campaignData.logicData);
            }
            OnProjectLoaded?.Invoke(project);
        }

        // publish: the save becomes the published version; otherwise a published project keeps its changes apart.
        public void Save(bool publish)
        {
            if (ReadOnly)
            {
                return;
            }
            if (LogicEditorManager.IsValid())
            {
                groups = NodeGroupUtility.GetSave();
                notes = LogicEditorNoteSerializer.GetSave();
            }
            if (campaignData.type == Campaign.Type.Standard)
            {
                StandardCampaignLocalization.Save(this);
                CampaignEditorSerializer.Save(this);
                return;
            }
            string key = SocialCampaignLoader.GetSavedCampaignKey(ID);
            string data = GetSave().Print();
            // A ready campaign saved without publish goes to the _CHANGES key and its published
            // version stays as it was; publishing, or saving an unready one, writes the main key
            // and deletes any working copy, so GetProjectData reads the main key again.
            if (campaignData.ready && !publish)
            {
                SaveWrapper.SetString(key + "_CHANGES", data);
            }
            else
            {
                SaveWrapper.SetString(key, data);
                if (SaveWrapper.HasKey(key + "_CHANGES"))
                {
                    SaveWrapper.DeleteKey(key + "_CHANGES");
                }
            }
            SaveWrapper.Save();
            Player.RaiseCommonChangesCounter(true);
        }

        public JSONObject GetSave()
        {
            JSONObject save = new JSONObject();
            save.AddField("ld", campaignData.GetSave());
            save.AddField("g", groups);
            save.AddField("nt", notes);
            return save;
        }

        /// <summary>
        /// Autosave never publishes: for a ready campaign it lands in the _CHANGES copy.
        /// </summary>
        public void AutoSaveLogic(JSONObject logic)
        {
            campaignData.logicData = logic;
            Save(false);
        }

        /// <summary>
        /// Only caches the text; Save writes it, unless a valid logic editor replaces it with its
        /// own notes first.
        /// </summary>
        public void CacheNotes(string notes)
        {
            this.notes = notes;
        }

        public void LoadNotes()
        {
            LogicEditorNoteSerializer.Load(notes);
        }
    }
}
