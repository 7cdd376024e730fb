/*
 * Opens the stored address on Click unless it is empty; in Awake, a value such as "#key" is
 * replaced by GameConfig's value for "key".
 */
using System;
using UnityEngine;

public class MUI_click_OpenUrl : MonoBehaviour
{
	public string url = "https://play.google.com/store/apps/developer?id=Sample+Studio";

	private void Awake()
	{
		if ( url.StartsWith( "#" ) )
		{
			url = GameConfig.GetConfigValue( url.Substring( 1 ) );
		}
	}

	void Click()
	{
		if ( url != "" )
			OpenUrl.Open( url );
	}

	void SetUrl( string val )
	{
		url = val;
	}
}
