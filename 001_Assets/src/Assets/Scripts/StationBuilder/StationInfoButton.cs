/*
 * Stores a ship type, then on Click hides one window, shows another and sends it the type via
 * Setup.
 */
using UnityEngine;

public class StationInfoButton : MonoBehaviour
{
	public GameObject windowToOpen;
	public GameObject windowToClose;
	public eShip ship;

	void Setup(eShip ship)
	{
		this.ship = ship;
	}

	void Click()
	{
		windowToClose.SetActive( false );
		windowToOpen.SetActive( true );
		windowToOpen.SendMessage("Setup", ship );
	}
}
