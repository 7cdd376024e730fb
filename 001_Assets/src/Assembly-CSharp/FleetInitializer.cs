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
			GameObject gameObject2 = UnityEngine.Object.Instantiate(fleetIconGO);
			gameObject2.transform.parent = parent.transform;
			FleetIcon component = gameObject2.GetComponent<FleetIcon>();
			component.SetFleet(fleet);
			gameObject2.name = "F";
			OnBuiltItem(fleet, component);
			if (playerFleet == fleet)
			{
				playerIcon = gameObject2;
			}
		}
		fleetIconGO.SetActive(value: false);
		SpaceMapPlayerIcon componentInChildren = gameObject.GetComponentInChildren<SpaceMapPlayerIcon>();
		ControllerSelectionWindow component3 = gameObject.GetComponent<ControllerSelectionWindow>();
		if (component3 == null)
		{
			component3 = gameObject.GetComponentInParent<ControllerSelectionWindow>();
		}
		if (component3 == null)
		{
			return;
		}
		if (playerIcon != null)
		{
			component3.SelectObject(playerIcon);
			if (componentInChildren != null)
			{
				MUI_click_Effect component4 = componentInChildren.GetComponent<MUI_click_Effect>();
				if (component4 != null)
				{
					UnityEngine.Object.Destroy(component4);
				}
			}
		}
		else if (componentInChildren != null && ControllerInput.HaveUIInputFromJoystick())
		{
			componentInChildren.InitPos();
			if (componentInChildren.GetComponent<MUI_click_Effect>() == null)
			{
				componentInChildren.gameObject.AddComponent(typeof(MUI_click_Effect));
			}
			component3.SelectObject(componentInChildren.gameObject);
		}
	}
}
