/*
 * Ship tags are built as copies of a template and stacked by offsetY. In base, ships in the
 * current base come first, then ships elsewhere, marked InOtherBase; on the map, only docked ships
 * are listed. The first build waits 10 frames and sorts the ships. Each tag is then linked to its
 * neighbours, and to its planeState object, for controller navigation.
 */
using UnityEngine;

public class PlanesListBase : MonoBehaviour
{
	public bool			onMap;
	public float		offsetY = -1.25f;
	public GameObject	planeTag;
	bool				ready;
	int					stepsToBeReady;
	GameObject[]		buttons;

	
	public void Start()
	{
		planeTag.SetActive(false);
		ready = false;
		// Ten Update calls pass before ready is set; earlier OnEnable or UpdateShipsList calls are
		// ignored.
		stepsToBeReady = 10;
	}
	
	void Update ()
	{
		if (stepsToBeReady > 0)
		{
			stepsToBeReady --;
			if (stepsToBeReady == 0)
			{
				ready = true;
				Player.SortShips();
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

	public void UpdateShipsList()
	{
		BuildButtons();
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

		PlayerShip[] fromCurrent;
		PlayerShip[] fromOtherBase;
		if (onMap)
		{
			fromCurrent = new PlayerShip[0];
			fromOtherBase = Player.GetDockedShips();
		}
		else
		{
			fromCurrent = Player.GetShipsInCurrentBase();
			fromOtherBase = Player.GetShipsNotInCurrentBase();
		}
		buttons = new GameObject[fromCurrent.Length + fromOtherBase.Length];
		planeTag.SetActive(true);

		float dx = 0;
		float dy = 0;
		for (int i = 0; i < buttons.Length; i ++)
		{
			// i walks both arrays as one: with 2 current ships and 3 others, i = 3 reads
			// fromOtherBase[1].
			PlayerShip ps = (i < fromCurrent.Length) ? fromCurrent[i] : fromOtherBase[i - fromCurrent.Length];
			var prefab = ps.GetPrefab();
			// A ship with no PlaneBody prefab leaves a null slot, and dy does not advance, so no
			// gap shows.
			if (prefab == null || prefab.GetComponent<PlaneBody>() == null)
				continue;
			buttons[i] = Instantiate(planeTag, 
			                         planeTag.transform.position + new Vector3(dx, dy, 0) * MUI_data.scale, 
			                         planeTag.transform.rotation);
			var tag = buttons[i].GetComponent<PlaneTagBase>();

			// save scale
			Vector3 s = buttons[i].transform.localScale;
			buttons[i].transform.parent = planeTag.transform.parent;
			buttons[i].transform.localScale = s;

			tag.SetPlane(ps, prefab);
			if (i >= fromCurrent.Length)
				tag.InOtherBase();

			// save colliders
			BoxCollider collOld = planeTag.GetComponent<BoxCollider>();
			BoxCollider collNew = buttons[i].GetComponent<BoxCollider>();
			if (collOld != null && collNew != null)
			{
				collNew.center = collOld.center;
				collNew.size = collOld.size;
			}

			dy += offsetY;
		}

		for (int i = 0; i < buttons.Length; i ++)
		{
			// Only adjacent non-null slots are linked, so a skipped ship breaks the top/bottom
			// chain.
			if (i > 0 && buttons[i - 1] != null && buttons[i] != null)
			{
				PlaneTagBase ptPrev = buttons[i - 1].GetComponent<PlaneTagBase>();
				PlaneTagBase pt1 = buttons[i].GetComponent<PlaneTagBase>();
				ControllerNextSelection cnsPrev = ptPrev.GetComponent<ControllerNextSelection>();
				ControllerNextSelection cns1 = pt1.GetComponent<ControllerNextSelection>();
				if (cns1 != null)
					cns1.top = ptPrev.gameObject;
				if (cnsPrev != null)
					cnsPrev.bottom = pt1.gameObject;

				// Left/right and the planeState column links are set only when both neighbours
				// have a planeState. The first tag gets none of these here.
				if (ptPrev.planeState != null && pt1.planeState != null)
				{
					ControllerNextSelection cns2 = pt1.planeState.GetComponent<ControllerNextSelection>();
					if (cns1 != null)
						cns1.left = pt1.planeState.gameObject;
					if (cns2 != null)
						cns2.right = pt1.gameObject;

					// cnsPrev and cns1 are reused for the planeState objects, chaining them
					// vertically like the tags.
					cnsPrev = ptPrev.planeState.GetComponent<ControllerNextSelection>();
					cns1 = pt1.planeState.GetComponent<ControllerNextSelection>();
					if (cns1 != null)
						cns1.top = ptPrev.planeState.gameObject;
					if (cnsPrev != null)
						cnsPrev.bottom = pt1.planeState.gameObject;
				}
			}
		}

		// The template is hidden again and the scroll area is resized to the new contents.
		planeTag.SetActive(false);

		MUI_ClippedScroll scr = base.GetComponentInChildren<MUI_ClippedScroll>();
		if (scr != null)
			scr.AutoAdjustToContents(true);
	}
}
