/*
 * Hands its transform to StationBuilder_A on Start, as a sector.
 */
using UnityEngine;

public class StationSector : MonoBehaviour
{
	public eSpaceStationModule sectorType;

	private void Start()
	{
		StationBuilder_A.AddSector( transform );
	}
}
