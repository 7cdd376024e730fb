/*
 * Rebuilds the map's fleet icons whenever this object is enabled: it destroys the previous
 * container and clones the template icon once per non-hidden fleet under a fresh "Fleets" parent.
 * Subclasses can choose the fleets and post-process each icon. Afterwards it hands initial
 * selection to a ControllerSelectionWindow, preferring the player fleet's icon, and otherwise the
 * player map marker when joystick UI input is active.
 */
using UnityEngine;

public class FleetInitializer : MonoBehaviour
{
	[SerializeField]
	private GameObject fleetIconGO;

	protected GameObject parent;

	protected virtual void OnBuiltItem(Fleet fleet, FleetIcon go)
	{
	}

	protected virtual Fleet[] GetFleets()
	{
		return FleetManager.GetAllFleets();
	}

	protected virtual void OnEnable()
	{
		// Must run before any icon is built, because SetFleet calls Show, which registers moving
		// fleets into this fresh list.
		FleetsPaths.Prepare();
		Fleet[] allFleets = GetFleets();
		fleetIconGO.SetActive(value: false);
		if (parent != null)
		{
			UnityEngine.Object.Destroy(parent);
		}
		parent = new GameObject();
		parent.name = "Fleets";
		parent.transform.parent = fleetIconGO.transform.parent;
		parent.transform.localPosition = Vector3.zero;
		parent.transform.localScale = new Vector3(1f, 1f, 1f);
		if (allFleets == null)
		{
			return;
		}
		// The template is active only while cloning, so the copies start active while the template
		// itself stays hidden.
		fleetIconGO.SetActive(value: true);
		Fleet playerFleet = FleetManager.GetPlayerFleet();
		GameObject playerIcon = null;
		Fleet[] array = allFleets;
		foreach (Fleet fleet in array)
		{
			if (fleet.IsHidden())
			{
				continue;
			}
			GameObject fleetIconObject = UnityEngine.Object.Instantiate(fleetIconGO);
			fleetIconObject.transform.parent = parent.transform;
			FleetIcon fleetIcon = fleetIconObject.GetComponent<FleetIcon>();
			fleetIcon.SetFleet(fleet);
			fleetIconObject.name = "F";
			OnBuiltItem(fleet, fleetIcon);
			if (playerFleet == fleet)
			{
				playerIcon = fleetIconObject;
			}
		}
		fleetIconGO.SetActive(value: false);
		SpaceMapPlayerIcon playerMapIcon = gameObject.GetComponentInChildren<SpaceMapPlayerIcon>();
		ControllerSelectionWindow selectionWindow = gameObject.GetComponent<ControllerSelectionWindow>();
		if (selectionWindow == null)
		{
			selectionWindow = gameObject.GetComponentInParent<ControllerSelectionWindow>();
		}
		if (selectionWindow == null)
		{
			return;
		}
		if (playerIcon != null)
		{
			selectionWindow.SelectObject(playerIcon);
			if (playerMapIcon != null)
			{
				// The player icon is selected directly, so the marker's click effect is removed.
				MUI_click_Effect clickEffect = playerMapIcon.GetComponent<MUI_click_Effect>();
				if (clickEffect != null)
				{
					UnityEngine.Object.Destroy(clickEffect);
				}
			}
		}
		else if (playerMapIcon != null && ControllerInput.HaveUIInputFromJoystick())
		{
			playerMapIcon.InitPos();
			if (playerMapIcon.GetComponent<MUI_click_Effect>() == null)
			{
				playerMapIcon.gameObject.AddComponent(typeof(MUI_click_Effect));
			}
			selectionWindow.SelectObject(playerMapIcon.gameObject);
		}
	}
}
