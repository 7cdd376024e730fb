/*
 * Lists campaign names found as Resources text assets, and hands a project's save data and ID to a
 * save overload.
 */
using UnityEngine;
using JSON;

namespace LevelEditor
{
    public class CampaignEditorSerializer
    {
        static public void Save(Project project)
        {
            Save(project.GetSave(), project.ID);
        }

        static public void Save(JSONObject save, string id)
        {
            
        }

        static public string[] GetList()
        {
			// An empty folder gives an empty array, not null.
			TextAsset[] assets = Resources.LoadAll<TextAsset>("LOGIC/Campaigns");
			string[] registy = new string[assets.Length];
            for (int i = 0; i < assets.Length; ++i)
                registy[i] = assets[i].name;

            return registy;
        }
    }
}
