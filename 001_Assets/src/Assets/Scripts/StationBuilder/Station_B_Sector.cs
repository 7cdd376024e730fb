/*
 * Hands its transform to StationBuilder_B on Start, as a sector.
 */
using UnityEngine;

public class Station_B_Sector : MonoBehaviour
{
	private void Start()
	{
		StationBuilder_B.AddSector( transform );
	}
}
