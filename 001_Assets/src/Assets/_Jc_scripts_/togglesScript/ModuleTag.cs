/*
 * Fills one row of the module list for a station ship: the factory name, up to three material
 * icons and counts, and a delete option. DeleteModule asks for confirmation, then removes one
 * matching ship from the docked fleet. It then saves and reloads the base scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ModuleTag : MonoBehaviour {
	public Renderer icon1, icon2, icon3;

	public TextMesh[] texts; // Name - Num - Num - waresneeded

	public GameObject infoButton;
	public GameObject deleteButton;

	private eFactory factory;
	
	public void Setup(eShip ship, int num = 1) {
		factory = FactoryManager.GetFactoryFromShip(ship);

		// Factories at or before mine_uranium in eFactory order cannot be deleted.
		if (deleteButton && factory <= eFactory.mine_uranium) {
			deleteButton.SetActive(false);
		}

		infoButton.SendMessage("Setup", ship);

		if (num > 1) {
			texts[0].text = num + "x ";
		} else {
			texts[0].text = "";
		}
		texts[0].text += FactoryManager.GetFactoryName(factory);
		texts[0].gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

		eWare ware = FactoryManager.GetFactoryMaterial(factory, 0);
		// eWare.num marks an empty material slot, and the parent of that slot's icon is hidden.
		if (ware == eWare.num) {
			icon1.transform.parent.gameObject.SetActive(false);
		} else {
			icon1.material = WareIcons.GetIcon(ware);
		}
		ware = FactoryManager.GetFactoryMaterial(factory, 1);
		if (ware == eWare.num) {
			icon2.transform.parent.gameObject.SetActive(false);
		} else {
			icon2.material = WareIcons.GetIcon(ware);
		}
		ware = FactoryManager.GetFactoryMaterial(factory, 2);
		if (ware == eWare.num) {
			icon3.transform.parent.gameObject.SetActive(false);
		} else {
			icon3.material = WareIcons.GetIcon(ware);
		}

		texts[1].text = num + "";
		texts[2].text = num + "";
		ware = FactoryManager.GetFactoryMaterial(factory, 3);
		texts[3].text = ((int) ware * num) + "";
	}

	public void DeleteModule() {
		StartCoroutine(DeleteQuestion());
	}

	IEnumerator DeleteQuestion() {
		Dialogue.ShowYesNo("tD_DeleteModuleQuestion");
		while (Dialogue.IsVisible()) yield return null;
		if (!Dialogue.result) yield break;
		
		Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
		if (fleet == null) yield break;
		
		// Removes only the first station type whose factory matches and that the fleet can remove.
		// Saving and the scene reload happen even if none matched.
		for (eShip ship = eShip.station_A_farm; ship <= eShip.station_G_landing_hangar; ship++) {
			if (FactoryManager.GetFactoryFromShip(ship) == factory && fleet.TryToRemoveOneShip(ship)) {
				fleet.RemoveEmptyShips();
				break;
			}
		}

		Player.Save();
		SceneManager.LoadScene("base");
	}
}
