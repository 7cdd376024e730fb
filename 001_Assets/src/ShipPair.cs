/*
 * Registers this ship ID and prefab pair with ShipsManager during Awake.
 */
using UnityEngine;

public class ShipPair : MonoBehaviour 
{
	public eShip shipID;
	public GameObject prefab;
	
	void Awake()
	{
		ShipsManager.AddPair(this);
	}
}
