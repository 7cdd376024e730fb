/*
 * Reads a saved social campaign's JSON by id, returning null when nothing is stored. It also lists
 * campaign ids as editor campaigns followed by downloaded ones.
 */
using LevelEditor;
using System.Collections.Generic;
using JSON;

public static class SocialCampaignWrapper
{
	public static JSONObject GetData(string uid)
	{
		string datStr = SaveWrapper.GetString(SocialCampaignLoader.GetSavedCampaignKey(uid));
		if (string.IsNullOrEmpty(datStr))
		{
			return null;
		}
		return new JSONObject(datStr);
	}

	public static string[] GetCampaignList()
	{
		List<string> cids = new List<string>();
		cids.AddRange(Player.GetEditorCampaignsIds());
		cids.AddRange(Player.GetDownloadedSocialCampaignsIds());
		return cids.ToArray();
	}
}
