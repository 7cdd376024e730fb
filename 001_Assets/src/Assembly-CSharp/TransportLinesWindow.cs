/*
 * Lists transport routes as UI tags each time the window is enabled. It destroys the old tags and
 * shows the overview text instead when there are no routes. Otherwise it clones a hidden template
 * tag once per route, stacking each copy downward by offsetY times the UI scale. Four passes set
 * the order: active routes from the player's docked station, inactive ones from it, then active
 * and then inactive routes from elsewhere.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransportLinesWindow : MonoBehaviour
{
	public GameObject tagPrefab;
	
	List<GameObject> tags;
	
	public TextMesh overview;
	public float offsetY = -3.0f;
	
	void OnEnable()
	{
		// The template stays hidden except while it is being cloned, so the clones start out
		// active.
		tagPrefab.SetActive( false );
		Init();
	}
	
	void Init()
	{
		CreateTags();
	}
	
	void CreateTags()
	{
		if (tags == null)
			tags = new List<GameObject>();
		
		if (tags.Count > 0) {
			foreach(GameObject g in tags) {
				Destroy( g );
			}
		}
		tags.Clear();
		
		List<TransportLine> lines = TransportLines.GetLines();
		if (lines == null || lines.Count < 1) {
			overview.gameObject.SetActive( true );
			return;
		}
		
		overview.gameObject.SetActive( false );
		
		tagPrefab.SetActive( true );
		int count = 0;
		for(int i = 0; i < lines.Count; i++)
		{
			if (!lines[i].IsActive())
				continue;
			
			if (lines[i].GetFrom() != Player.GetDockFleetID())
				continue;
			
			// Each clone sits count rows from the template; with offsetY of -3 and a scale of 1,
			// the third tag lands 6 units below it.
			GameObject t = Instantiate( tagPrefab, tagPrefab.transform.position + Vector3.up * count*offsetY * MUI_data.scale, tagPrefab.transform.rotation );
			// Setting the parent keeps the clone's world position, and the clone's scale is the
			// template's multiplied by the UI scale.
			t.transform.parent = tagPrefab.transform.parent;
			t.transform.localScale *= MUI_data.scale;
			t.GetComponent<TransportLineTag>().Setup( lines[i] );
			tags.Add( t );
			count++;
		}

		for(int i = 0; i < lines.Count; i++)
		{
			if (lines[i].IsActive())
				continue;
			
			if (lines[i].GetFrom() != Player.GetDockFleetID())
				continue;
			
			GameObject t = Instantiate( tagPrefab, tagPrefab.transform.position + Vector3.up * count*offsetY * MUI_data.scale, tagPrefab.transform.rotation );
			t.transform.parent = tagPrefab.transform.parent;
			t.transform.localScale *= MUI_data.scale;
			t.GetComponent<TransportLineTag>().Setup( lines[i] );
			tags.Add( t );
			count++;
		}
		
		
		
		for(int i = 0; i < lines.Count; i++)
		{
			if (!lines[i].IsActive())
				continue;
			
			if (lines[i].GetFrom() == Player.GetDockFleetID())
				continue;
			
			GameObject t = Instantiate( tagPrefab, tagPrefab.transform.position + Vector3.up * count*offsetY * MUI_data.scale, tagPrefab.transform.rotation );
			t.transform.parent = tagPrefab.transform.parent;
			t.transform.localScale *= MUI_data.scale;
			t.GetComponent<TransportLineTag>().Setup( lines[i] );
			tags.Add( t );
			count++;
		}
		
		for(int i = 0; i < lines.Count; i++)
		{
			if (lines[i].IsActive())
				continue;
			
			if (lines[i].GetFrom() == Player.GetDockFleetID())
				continue;
			
			GameObject t = Instantiate( tagPrefab, tagPrefab.transform.position + Vector3.up * count*offsetY * MUI_data.scale, tagPrefab.transform.rotation );
			t.transform.parent = tagPrefab.transform.parent;
			t.transform.localScale *= MUI_data.scale;
			t.GetComponent<TransportLineTag>().Setup( lines[i] );
			tags.Add( t );
			count++;
		}
		
		// Hides the template again after the last clone.
		tagPrefab.SetActive(false);
	}
}
