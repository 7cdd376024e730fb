using System.Collections.Generic;
using LevelEditor;
using UnityEngine;

// User-made campaigns (own editor projects and downloaded ones), kept in SaveWrapper under "LEP<id>".
public class SocialCampaignLoader
{
	private readonly Dictionary<string, KeyValuePair<string, CampaignData>> cache = new Dictionary<string, KeyValuePair<string, CampaignData>>();

	public static string GetSavedCampaignKey(string uid)
	{
		return "LEP" + uid;
	}

	// A published campaign whose edits are kept apart until it is published again.
	public static bool IsSavedCampaignChanging(string cid)
	{
		return SaveWrapper.HasKey(GetSavedCampaignKey(cid) + "_CHANGES");
	}

	public void Reload()
	{
		cache.Clear();
	}

	public CampaignData GetData(string id)
	{
		string projectData = ProjectUtility.GetProjectData(id);
		if (cache.TryGetValue(id, out var entry) && entry.Key == projectData)
			return entry.Value;

		CampaignData data = StandardCampaignLoader.Parse(projectData, Campaign.Type.Social);
		// a downloaded campaign keeps its author's project id inside: it is known here by its own id ("Social__<guid>")
		if (data != null)
			data.ChangeImportedSaveID(id);
		cache[id] = new KeyValuePair<string, CampaignData>(projectData, data);
		return data;
	}

	public GameObject Create(string id)
	{
		CampaignData data = GetData(id);
		if (data != null)
			SocialCampaignLocalization.Load(data.socialLocalization);
		return StandardCampaignLoader.CreateLogic(id, data);
	}
}
