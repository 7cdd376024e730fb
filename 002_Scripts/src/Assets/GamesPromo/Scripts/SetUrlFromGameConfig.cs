/*
 * Looks up its key through the GameConfig delegate once Init has run, and sends the value to a
 * SetUrl handler on this object.
 */
using UnityEngine;

public class SetUrlFromGameConfig : MonoBehaviour 
{
	public string key;

	void Start ()
	{
		if (GamesPromoConfig.GameConfig_GetConfigValue != null)
		{
			SendMessage ("SetUrl", GamesPromoConfig.GameConfig_GetConfigValue (key));
		}
	}
}
