/*
 * Static registry that resolves campaign ids to CampaignData, tracks the current campaign and
 * routes text lookups by campaign type. Ids shorter than StandardIdLength go to the standard
 * loader and longer ones to the social loader; Find, GetType and Factory.Create all apply this
 * same length split. SetCurrent updates CurrentId and Current together and loads the dialog
 * characters of the campaign it found. HasLeaderboard and the text methods read Current.type or
 * its flags, so they need a campaign that Find actually returned.
 */
using System;
using UnityEngine;
using LevelEditor;



public static class Campaign
{
	static readonly StandardCampaignLoader standardCampaignLoader = new StandardCampaignLoader();
	static readonly SocialCampaignLoader socialCampaignLoader = new SocialCampaignLoader();

	/// <summary>
	/// Current is filled by a Find on the default id during static initialization, which runs after
	/// the two loader fields because they are declared earlier.
	/// </summary>
	public static CampaignData Current { get; private set; } = Find("2");
	public static string CurrentId { get; private set; } = "2";


	public const int StandardIdLength = 8;
	public const string DefaultCampaign = "2";


	public static class Factory
	{
		public static GameObject Create(string id)
		{
			// SetCurrent runs before the loader is called, so Current and CurrentId already name
			// this id while the campaign object is built.
			SetCurrent(id);

			GameObject campaignGameObject;

			if(id.Length < StandardIdLength)
				campaignGameObject = standardCampaignLoader.Create(id);
			else
				campaignGameObject = socialCampaignLoader.Create(id);

			campaignGameObject.AddComponent<LogicManager>();
			// DontDestroyOnLoad keeps the campaign object, with its LogicManager, alive across
			// scene loads.
			UnityEngine.Object.DontDestroyOnLoad(campaignGameObject);

			return campaignGameObject;
		}
	}



	public enum IntroType { Black, Stars, StarsWithPlanet, Num }
	
	public enum Type { Standard, Social, Num }


	public static void SetCurrent(string id)
	{
		CurrentId = id;
		Current = Find(id);

		// When Find returns null, Current stays null and only an error is logged, so callers that
		// read Current afterwards rely on the id being valid.
		if(Current != null)
			DialogCharacterList.LoadFromString(Current.characters);
		else
			Debug.LogError($"Campaign not found {id}");
	}


	public static bool HasLeaderboard()
	{
		return Current.useLeaderboard;
	}


	public static void ReloadSocial()
	{
		if (socialCampaignLoader == null)
			return;
		
		socialCampaignLoader.Reload();
	}


	public static string GetDialogueText(string textID)
	{
		if(Current.type == Type.Social)
			return SocialCampaignLocalization.GetTrl(textID);
		
		return StandardCampaignLocalization.GetTrl(textID);
	}
	

	public static string GetText(string textID)
	{
		if(Current.type == Type.Social)
			return SocialCampaignLocalization.GetTrl(textID);

		return StandardCampaignLocalization.GetTrl(textID);
	}


	public static bool HasText(string textID)
	{
		if(Current.type == Type.Social)
			return SocialCampaignLocalization.HasTrl(textID);

		return StandardCampaignLocalization.HasTrl(textID);
	}


	public static CampaignData Find(string id)
	{
		if(standardCampaignLoader == null)
			Debug.LogError("standardCampaignLoader is null");

		if(socialCampaignLoader == null)
			Debug.LogError("socialCampaignLoader is null");

		// Example: id "2" has length 1 and goes to the standard loader; "Social__123" has length
		// 11 and goes to the social loader.
		if(id.Length < StandardIdLength)
			return standardCampaignLoader.GetData(id);
		else
			return socialCampaignLoader.GetData(id);
	}


	public static Type GetType(string id)
	{
		if(id.Length < StandardIdLength)
			return Type.Standard;

		return Type.Social;
	}


	public static string[] GetActiveCampaigns(Type type)
	{
		if(type == Type.Standard)
			return StandardCampaignLoader.GetCampaignList();

		if(type == Type.Social)
			return SocialCampaignWrapper.GetCampaignList();

		if(type == Type.Num)
		{
			string[] standardCampaigns = StandardCampaignLoader.GetCampaignList();
			string[] socialCampaigns = SocialCampaignWrapper.GetCampaignList();

			// With Num, standard ids come first and social ids follow: 3 standard and 2 social
			// give 5 entries, with the social ones at indexes 3 and 4.
			string[] ret = new string[standardCampaigns.Length + socialCampaigns.Length];

			for(int i = 0; i < standardCampaigns.Length; i++)
				ret[i] = standardCampaigns[i];

			for(int j = standardCampaigns.Length; j < ret.Length; j++)
				ret[j] = socialCampaigns[j - standardCampaigns.Length];

			return ret;
		}

		return new string[0];
	}
}
