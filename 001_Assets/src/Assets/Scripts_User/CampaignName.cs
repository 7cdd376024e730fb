/*
 * Shows the localized campaign name on a TextMesh. When the object is active, two coroutines blank
 * the text and write the name after one and three frames, each time sending TextChanged. When it
 * is inactive, the name is written at once from Campaign.Current.name.
 */
using UnityEngine;
using System.Collections;

public class CampaignName : MonoBehaviour {
	TextMesh			tm;

	void Awake() {
		tm = GetComponent<TextMesh>();
	}

	void OnEnable() {
		UpdateText();
	}

	public void UpdateText() {
		if(gameObject.activeInHierarchy) {
			StartCoroutine(Print(1));
			StartCoroutine(Print(3));
			return;
		}

		tm.text = Trl.Get(Campaign.Current.name);
		MUI_setup_TextArea ta = tm.gameObject.GetComponent<MUI_setup_TextArea>();
		if(ta != null) ta.TextChanged();
	}

	IEnumerator Print(int num) {
		tm.text = "";
		while(num-- > 0) yield return null;

		tm.text = Trl.Get(CampaignLocalization.GetName(Campaign.CurrentId));
		tm.gameObject.SendMessage("TextChanged");
	}
}
