/*
 * Routes campaign text lookups to the standard or the social localization source, depending on the
 * campaign's type. The id-based getters ask Campaign.GetType for the given id, while
 * LoadLogicTranslations goes by the type of Campaign.Current.
 */
using UnityEngine;
using LevelEditor;

public static class CampaignLocalization
{
	public static string GetName(string id)
	{
		if (Campaign.GetType(id) == Campaign.Type.Standard)
		{
			return StandardCampaignLocalization.GetTitleTrl(id);
		}
		return SocialCampaignLocalization.GetTitleTrl(id);
	}
	
	public static string[] GetIntro(string id)
	{
	    string[] r;
		if (Campaign.GetType(id) == Campaign.Type.Standard)
		{
			StandardCampaignLocalization.GetIntroTrl(id, out r);
		}
		else
		{
			SocialCampaignLocalization.GetIntroTrl(id, out r);
		}
		return r;
	}
	
	public static string GetTagline(string id)
	{
		if (Campaign.GetType(id) == Campaign.Type.Standard)
		{
		    string t;
			StandardCampaignLocalization.GetTaglineTrl(id, out t);
			return t;
		}
		else
		{
		    string t;
		    SocialCampaignLocalization.GetTaglineTrl(id, out t);
		    return t;
		}
	}
	
	public static void LoadLogicTranslations(GameObject logic)
	{
	    // Passing true also collects components on inactive children, so inactive logic objects
	    // are renamed too.
	    ILogicIdentifiable[] items = logic.GetComponentsInChildren<ILogicIdentifiable>(true);

        foreach (ILogicIdentifiable item in items)
        {
            string key = item.GetID();

            // The type comes from the current campaign, not from the item. An item whose key has
            // no translation keeps its existing Name.
            if (Campaign.Current.type == Campaign.Type.Standard)
            {
                if (StandardCampaignLocalization.HasTrl(key))
                {
                    item.Name = StandardCampaignLocalization.GetTrl(key);
                }
            }
            else
            {
                if (SocialCampaignLocalization.HasTrl(key))
                {
                    item.Name = SocialCampaignLocalization.GetTrl(key);
                }
            }
        }
	}
}
