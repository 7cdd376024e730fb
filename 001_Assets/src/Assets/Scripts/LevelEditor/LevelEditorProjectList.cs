/*
 * Lists standard campaigns followed by user projects, one row each. Outside the editor, or when
 * testing read-only in the editor, rows are ordered by the last-open time that Select saves. Rows
 * show the name and a status; selecting loads the project, and deleting asks for confirmation and
 * then rebuilds the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor
{
    public class LevelEditorProjectList : Window
    {
        [SerializeField] private WindowItem prefab;
        [SerializeField] private MUI_ClippedScroll scroll;

        private List<string> projects;
        
        public override void Show()
        {
            base.Show();
            
            Build();
        }

        private void Build()
        {
            prefab.gameObject.SetActive(true);
            EmptyHolder(scroll.container.transform);
            
            projects = new List<string>();
            
            string[] standardProjects = CampaignEditorSerializer.GetList();
            for (int i = 0; i < standardProjects.Length; i++)
            {
                // A standard campaign is listed in the editor (unless testing read-only), in test
                // builds, when it is not a dev campaign, or when it is a dev campaign allowed in
                // the editor.
                if (Platform.editor && (TestingHelper.instance == null || !TestingHelper.instance.testReadonlyInEditor) ||
                    Platform.test_build ||
                    Array.IndexOf(CampaignList.devCampaignsIds, standardProjects[i]) < 0 ||
                    Array.IndexOf(CampaignList.allowEditorDevCampaignsIds, standardProjects[i]) >= 0)
                {
                    projects.Add(standardProjects[i]);
                }
            }

            projects.AddRange(Project.GetList());

            if (!Platform.editor || TestingHelper.instance != null && TestingHelper.instance.testReadonlyInEditor)
            {
                long[] lastOpenTimes = new long[projects.Count];
                for (int i = 0; i < projects.Count; i++)
                {
                    string key = "LEP" + projects[i] + "_LastOpen";
                    if (SaveWrapper.HasKey(key) && DateTime.TryParse(SaveWrapper.GetString(key), out var result))
                    {
                        // long.MaxValue minus ticks makes later opens sort first.
                        lastOpenTimes[i] = long.MaxValue - result.Ticks;
                    }
                    else
                    {
                        // A project never opened gets its index as key, far below any time key, so
                        // such projects come first in list order.
                        lastOpenTimes[i] = i;
                    }
                }

                string[] projectIdsArray = projects.ToArray();
                // Sorts the ids by the keys, and the results are copied back into projects.
                Array.Sort(lastOpenTimes, projectIdsArray);
                for (int i = 0; i < projects.Count; i++)
                {
                    projects[i] = projectIdsArray[i];
                }
            }
            
            // ItemBuilt fills each row, getting its index into projects.
            BuildListGrid(projects.Count, 1, 0f, 1.25f, GridAlignment.Side, scroll.container.transform, prefab.transform, prefab, null, ItemBuilt, 0, 1);
            scroll.ContentsChanged();

            prefab.gameObject.SetActive(false);
        }

        private void ItemBuilt(int idx, Component c)
        {
            WindowItem item = (WindowItem) c;

            var type = Campaign.GetType(projects[idx]);

            var name = ProjectUtility.GetProjectName(projects[idx]);

            string state = "";
            
            if (type == Campaign.Type.Standard)
            {
                // Outside the editor, or when testing read-only, standard campaigns get a suffix
                // and a read-only status.
                if (!Platform.editor || TestingHelper.instance != null && TestingHelper.instance.testReadonlyInEditor)
                {
                    name += " " + Trl.Get("tEditorHNGProjectSuffix");
                    state = Trl.Get("tEditorProjectStatusReadOnly");
                }
            }
            else
            {
                CampaignData.GetSocialCampaignInfo(projects[idx], out _, out var isInTheLibrary, out var isPublished, out var isPublishing, out _);
                // Publishing takes precedence over published.
                if (isPublishing)
                {
                    state = Trl.Get("tEditorProjectStatusPublishedChanging");
                }
                else if (isPublished) 
                {
                    state = Trl.Get("tEditorProjectStatusPublished");
                }
                else 
                {
                    state = Trl.Get("tEditorProjectStatusInDevelopment");
                }
            }
            
            item.textMeshes[0].text = name;
            item.textMeshes[1].text = state;
            
            // Both click targets carry the row index; the second is shown only for Social
            // campaigns.
            item.objects[0].GetComponent<MUI_click_CallFunction_Int>().param = idx;
            item.objects[3].GetComponent<MUI_click_CallFunction_Int>().param = idx;
            item.objects[3].SetActive(type == Campaign.Type.Social);
        }

        internal void Select(int idx)
        {
            // Stored in the sortable "s" format, which Build reads back with DateTime.TryParse.
            SaveWrapper.SetString("LEP" + projects[idx] + "_LastOpen", DateTime.Now.ToString("s"));
            SaveWrapper.Save();
            Project.Load(projects[idx]);
        }

        internal void OnDelete(int idx)
        {
            StartCoroutine(DeleteCampaignYielded(idx));
        }

        private IEnumerator DeleteCampaignYielded(int idx)
        {
            Dialogue.ShowYesNo(Trl.GetFormat("tEditorDeleteCampaignQuestion", ProjectUtility.GetProjectName(projects[idx])), "", "");

            // Waits until the yes/no dialogue closes before reading its result.
            while (Dialogue.IsVisible())
            {
                yield return null;
            }

            if (Dialogue.result)
            {
                ProjectUtility.DeleteProject(projects[idx]);

                if (Project.Current != null && Project.Current.ID == projects[idx])
                {
                    // Deleting the loaded project also unloads it.
                    Project.Unload();
                }
                
                Build();
            }
        }
    }
}
