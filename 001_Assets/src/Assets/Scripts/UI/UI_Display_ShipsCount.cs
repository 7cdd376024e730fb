/*
 * Writes the ship count from PlayerSquadron.GetShipsCount to a TextMesh, at most once every 1.1
 * seconds.
 */
using UnityEngine;

public class UI_Display_ShipsCount : MonoBehaviour {

	TextMesh tm;
	float time;
	void Start () {
		tm = transform.GetComponent<TextMesh> ();
		Print ();
	}
	
	// Update is called once per frame
	void Update () {
		if (time > Time.time)
			return;
		time = Time.time + 1.1f;

		Print ();
	}

	void Print()
	{
		string total;
		bool onlyPlayer = PlayerSquadron.GetShipsCount (out total) == 1&&!IngameUIEditor.IsEditing();

		if (onlyPlayer) {

			// Deactivating the parent also stops this Update, so the display stays hidden until
			// something reactivates it.
			transform.parent.gameObject.SetActive(false);
			return;
		}

		tm.text = total;
	}
}
