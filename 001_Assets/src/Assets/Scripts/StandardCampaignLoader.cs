/*
 * Turns built-in campaign ids into campaigns: GetData parses the project's JSON text into
 * CampaignData and caches it per loader, and Create builds a scene object holding that campaign's
 * logic nodes.
 */
using System.Collections.Generic;
using JSON;
using LevelEditor;
using UnityEngine;

// Built-in campaigns: project JSON text assets under LOGIC/Campaigns (campaign data in the "ld" field).
public class StandardCampaignLoader
{
	private readonly Dictionary<string, CampaignData> cache = new Dictionary<string, CampaignData>();

	public static string[] GetCampaignList()
	{
		return CampaignEditorSerializer.GetList();
	}

	public CampaignData GetData(string id)
	{
		if (cache.TryGetValue(id, out CampaignData data))
			return data;

		data = Parse(ProjectUtility.GetProjectData(id), Campaign.Type.Standard);
		// Failed parses are not cached, so a missing campaign is read and parsed again on each
		// call.
		if (data != null)
			cache.Add(id, data);
		return data;
	}

	public GameObject Create(string id)
	{
		return CreateLogic(id, GetData(id));
	}

	internal static CampaignData Parse(string projectData, Campaign.Type type)
	{
		if (string.IsNullOrEmpty(projectData))
			return null;

		JSONObject ld = new JSONObject(projectData).GetField("ld");
		if (ld == null)
			return null;

		CampaignData data = new CampaignData { type = type };
		data.Load(ld);
		return data;
	}

	// The campaign object whose children are the logic nodes of the campaign.
	internal static GameObject CreateLogic(string id, CampaignData data)
	{
		GameObject campaign = new GameObject("Campaign_" + id);
		// Missing data still yields an empty named object, so Create never returns null.
		if (data == null)
			Debug.LogError("Campaign data not found: " + id);
		else
			LogicEditorSerializer.CreateLogic(data.logicData, campaign.transform);
		return campaign;
	}
}
