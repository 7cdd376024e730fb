/*
 * Sets the menu label to finished, continue or start game from the player's state, then sends
 * TextChanged.
 */
using UnityEngine;
using System.Collections;

public class StartContinue : MonoBehaviour {

TextMesh tm;

void Awake() 
{
	tm = GetComponent<TextMesh>();
}

void OnEnable()
{
	// Writes the label one frame and three frames after enabling, blanking it first each time.
	StartCoroutine(Print(1));
	StartCoroutine(Print(3));
}

IEnumerator Print(int num)
{
	tm.text = "";

	while(num-->0)
	{
		yield return null;
	}

	if(Player.finished)
	{
		tm.text = Trl.Get("tFinished");
	}
	else
	if(Player.HasSave())
	{
		tm.text = Trl.Get("tContinue");
	}
	else
	{
		tm.text = Trl.Get("tStartGame");
	}

	tm.gameObject.SendMessage("TextChanged");
}
}
