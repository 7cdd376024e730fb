/*
 * Turns the back key into a Click on one button: the active MUI_backButton with the smallest z
 * position. Every instance polls the key, so the shared static handledBackTime lets only the first
 * one in a frame act.
 */
using System;
using UnityEngine;

public class MUI_backButton : MonoBehaviour
{
	protected static float handledBackTime;

	private void Update()
	{
		if ( MUI_Input.backKeyCode != KeyCode.None && Input.GetKeyDown( MUI_Input.backKeyCode ) && !IngameUIEditor.IsEditing() )
		{
			if ( handledBackTime == Time.unscaledTime )
				return;

			handledBackTime = Time.unscaledTime;
			MUI_backButton[] backButtons = UnityEngine.Object.FindObjectsOfType( typeof( MUI_backButton ) ) as MUI_backButton[];
			if ( backButtons != null )
			{
				// Starting at 10000 means a button at z 10000 or beyond is never chosen.
				float cloestZ = 10000;
				MUI_backButton choosenBackButton = null;
				for ( int i = 0; i < backButtons.Length; i++ )
				{
					MUI_backButton bb = backButtons[i];
					if ( bb.gameObject.activeInHierarchy && bb.gameObject.transform.position.z < cloestZ )
					{
						cloestZ = bb.gameObject.transform.position.z;
						choosenBackButton = bb;
					}
				}

				if ( choosenBackButton != null )
					choosenBackButton.gameObject.SendMessage( "Click" );
			}
		}
	}
}
