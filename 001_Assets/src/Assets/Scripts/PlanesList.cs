/*
 * The player's squadron planes are listed as copies of a template tag, stacked down by lineDy *
 * MUI_data.scale. The first build waits one Update after Start, then notifies any
 * ControllerSelectionWindow. After that, OnEnable rebuilds the list. RefreshAll sends UpdateColors
 * to every button of the last started list.
 */
using UnityEngine;

public class PlanesList : MonoBehaviour
{
	public float		lineDy = 1.7f;
	public GameObject	planeTag;
	bool				ready;
	int					stepsToBeReady;
	GameObject[]		buttons;
	static PlanesList 	instance;

	public void Start()
	{
		instance = this;
		planeTag.SetActive(false);
		ready = false;
		// OnEnable runs before Start on first activation; ready is still false then, so Update
		// does the first build.
		stepsToBeReady = 1;
	}

	void Update ()
	{
		if (stepsToBeReady > 0)
		{
			stepsToBeReady --;
			if (stepsToBeReady == 0)
			{
				ready = true;
				BuildButtons();
				ControllerSelectionWindow c = gameObject.GetComponent<ControllerSelectionWindow>();
				if (c != null)
					c.OnChangedContents();
			}
		}
	}

	public void OnEnable()
	{
		BuildButtons();
	}

	public static void RefreshAll()
	{
		if (instance.buttons != null)
		foreach (GameObject b in instance.buttons)
		{
			if (b != null)
				b.SendMessage("UpdateColors");
		}
	}
	
	public void BuildButtons()
	{
		if (!ready)
			return;
		
		if (buttons != null)
		{
			foreach (var b in buttons)
			{
				if (b != null)
				{
					b.SetActive(false);
					Destroy(b);
				}
			}
		}

		PlaneBody[] planes = PlayerSquadron.GetPlanes();

		// Null planes leave null slots, but row advances only for real planes. With three planes
		// and the second null, the tags sit in rows 0 and 1.
		buttons = new GameObject[planes.Length];
		// The template is active only while cloning, so the copies start active.
		planeTag.SetActive(true);

		int row = 0;
		for (int i = 0; i < planes.Length; i ++)
		{
			var p = planes[i];
			if (p == null)
				continue;
			buttons[i] = Instantiate(planeTag, 
			                         planeTag.transform.position + new Vector3(0, -row, 0) * lineDy * MUI_data.scale, 
			                         planeTag.transform.rotation);

			row ++;

			// save scale
			Vector3 scale = buttons[i].transform.localScale;
			buttons[i].transform.parent = planeTag.transform.parent;
			buttons[i].transform.localScale = scale;
			buttons[i].SendMessage("SetPlane", p);
		}

		planeTag.SetActive(false);

		MUI_ClippedScroll scr = base.GetComponentInChildren<MUI_ClippedScroll>();
		if (scr != null)
			scr.AutoAdjustToContents(true);
	}
}
