/*
 * Refreshes the player's base plane, passing false, whenever this object is enabled.
 */
using UnityEngine;

public class LoadPlayerShipOnEnable : MonoBehaviour
{
	void OnEnable()
	{
		PlayerShipsInBase.RefreshPlayerPlane( false );
	}
}
