/*
 * Builds the language menu by cloning a template button once per available localization and laying
 * the clones out in rows of three, with spacing measured from two marker objects. SetLanguage
 * receives a language code. For a language marked available soon it shows a notice; otherwise it
 * switches the language and moves the highlight to the matching button.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LanguageSelWindow : MonoBehaviour
{
	public GameObject langButtonPrefab;
	public GameObject langButtonPrefabDx;
	public GameObject langButtonPrefabDy;
	public Color colorSelected;
	Color textDefColor;
	
	LocalizationInfo[] localizations = new LocalizationInfo[0];
	List<LanguageSelButton> langButtons= new List<LanguageSelButton>();

	void Start()
	{
		FillButtons();
	}

	void FillButtons()
	{
		// Spacing is the offset of the marker copies from the template; the markers are hidden
		// once measured.
		float dx = langButtonPrefabDx.transform.position.x - langButtonPrefab.transform.position.x;
		float dy = langButtonPrefabDy.transform.position.y - langButtonPrefab.transform.position.y;
		langButtonPrefabDx.SetActive( false );
		langButtonPrefabDy.SetActive( false );


		localizations = GameConfig.GetLocalizationsInfo( true );

		Vector3 pos = langButtonPrefab.transform.position;
		for ( int i = 0; i < localizations.Length; i++ )
		{
			GameObject button = GameObject.Instantiate( langButtonPrefab, pos, langButtonPrefab.transform.rotation, langButtonPrefab.transform.parent );
			// The clone's name holds the language code, and SetLanguage matches names against the
			// current code to move the highlight.
			button.name = localizations[i].languageCode;

			LanguageSelButton bBtn = button.GetComponent<LanguageSelButton>();
			langButtons.Add( bBtn );

			bBtn.click.GetComponent<MUI_click_CallFunction_String>().SetParam( localizations[i].languageCode );

			textDefColor = bBtn.text.color;
			bBtn.text.text = localizations[i].name;

			bBtn.flag.material = Resources.Load("LanguageFlags/UI_languages_flags_" + localizations[i].languageCode) as Material;

			bool isSelected = localizations[i].languageCode.Equals( Trl.GetCurrentLanguageCode(), StringComparison.OrdinalIgnoreCase );
			bBtn.selected.SetActive( isSelected );
			bBtn.text.color = isSelected? colorSelected : textDefColor;

			// After every third button, x returns to the template's x and y steps by dy; for
			// example buttons 0, 1 and 2 sit at x0, x0+dx and x0+2dx, and button 3 starts the next
			// row.
			if ( ( i + 1 ) % 3 == 0 )
			{
				pos.x = langButtonPrefab.transform.position.x;
				pos.y += dy;
			}
			else 
				pos.x += dx;
		}

		langButtonPrefab.SetActive( false );
	}

	void SetLanguage(string lan)
	{
		for ( int i = 0; i < localizations.Length; i++ )
			if ( localizations[i].languageCode.Equals( lan, StringComparison.OrdinalIgnoreCase ) )
			{
				if ( localizations[i].availableSoon )
				{
					string s;
					if ( Trl.Has("tTranslationInProgress_" + localizations[i].languageCode) )
						s = Trl.Get("tTranslationInProgress_" + localizations[i].languageCode);
					else
						s = Trl.Get("tTranslationInProgress");
						
					// The message is formatted only when it contains a brace, so text without a
					// placeholder is shown as it is.
					if ( s.IndexOf('{') >= 0 )
						s = string.Format( s, localizations[i].name );
					Dialogue.Show( s, null );
					return;
				}
				break;
			}
		
		// A code with no match in the list still reaches this switch.
		Trl.SetLanguage( lan, true );

		for ( int i = 0; i < langButtons.Count; i++ )
		{
			bool isSelected = langButtons[i].gameObject.name.Equals( Trl.GetCurrentLanguageCode(), StringComparison.OrdinalIgnoreCase );
			langButtons[i].selected.SetActive( isSelected );
			langButtons[i].text.color = isSelected? colorSelected : textDefColor;
		}
		
		Trl.UpdateUIAfterChangedLanguage();
		
		if ( GameConfig.instance != null )
			GameConfig.instance.CheckUpdateChangedLanguage( lan );
		
		ControllerInput.OnChangedLanguage();
	}
}
