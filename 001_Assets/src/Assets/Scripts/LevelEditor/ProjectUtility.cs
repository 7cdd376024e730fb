/*
 * Static helpers over level-editor projects by campaign id: name checks and titles, reading a
 * project's JSON, deleting its save keys and building its cloud-save properties. Campaign.GetType
 * tells built-in campaigns, read from resources, from user projects, kept in SaveWrapper under the
 * key from SocialCampaignLoader.GetSavedCampaignKey with a _CHANGES working copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor
{
    public static class ProjectUtility
    {
        private const string changesSuffix = "_CHANGES";

        /// <summary>
        /// True with an empty error if the name passes; otherwise error holds the translated
        /// reason. Checks run in order, empty, bad words, then equality with a listed project's
        /// title, so only the first failure is reported.
        /// </summary>
        public static bool IsValidName(string name, out string error)
        {
            error = string.Empty;
            if (string.IsNullOrEmpty(name))
            {
                error = Trl.Get("tNameTooShort");
            }
            else if (!WindowSettings.FilterBadWordPlayerName(name))
            {
                error = Trl.Get("tNameInappropriate");
            }
            else
            {
                foreach (string id in Project.GetList())
                {
                    if (GetProjectName(id) == name)
                    {
                        error = Trl.Get("tNameExists");
                        break;
                    }
                }
            }
            return error.Length == 0;
        }

        public static string GetProjectName(string id)
        {
            // Built-in and user projects take their titles from different localizations, so names
            // are compared as translated titles.
            if (Campaign.GetType(id) == Campaign.Type.Standard)
            {
                return StandardCampaignLocalization.GetTitleTrl(id);
            }
            return SocialCampaignLocalization.GetTitleTrl(id);
        }

        // The project JSON (campaign data in its "ld" field): a built-in campaign from LOGIC/Campaigns,
        // a user project from its working copy if it has one, else from its saved version.
        public static string GetProjectData(string cid)
        {
            if (Campaign.GetType(cid) == Campaign.Type.Standard)
            {
                TextAsset asset = Resources.Load<TextAsset>("LOGIC/Campaigns/" + cid);
                return asset != null ? asset.text : null;
            }
            string key = SocialCampaignLoader.GetSavedCampaignKey(cid);
            if (SaveWrapper.HasKey(key + changesSuffix))
            {
                return SaveWrapper.GetString(key + changesSuffix);
            }
            // Null when neither key exists; Project.Load then keeps an empty project.
            return SaveWrapper.HasKey(key) ? SaveWrapper.GetString(key) : null;
        }

        public static void DeleteProject(string id)
        {
            string key = SocialCampaignLoader.GetSavedCampaignKey(id);
            // Each key is deleted only if present, then the id leaves the player's editor list
            // even when no key existed.
            foreach (string k in new[] { key, key + changesSuffix, key + "_LastOpen" })
            {
                if (SaveWrapper.HasKey(k))
                {
                    SaveWrapper.DeleteKey(k);
                }
            }
            SaveWrapper.Save();
            Player.RemoveEditorCampaignId(id);
        }

        // Properties sent with a project's cloud save: whether it is published, its leaderboard flag and its
        // titles and taglines (packed, base64). A working copy ("<id>_CHANGES") is never published.
        public static List<KeyValuePair<string, string>> GetSaveCloudProperties(string id)
        {
            // An id like 42_CHANGES is cut to 42 for the lookup and always sends ready as 0.
            bool changes = id.EndsWith(changesSuffix);
            string cid = changes ? id.Substring(0, id.Length - changesSuffix.Length) : id;
            CampaignData.GetSocialCampaignInfo(cid, out string titleTaglinePacked, out bool useLeaderboard, out bool ready, out _, out _);
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("ready", ready && !changes ? "1" : "0"),
                new KeyValuePair<string, string>("leaderboard", useLeaderboard ? "1" : "0"),
                new KeyValuePair<string, string>("title", CloudSave_Utils.EncodeBase64(titleTaglinePacked)),
            };
        }
    }
}
