/*
 * Hands its transform to StationBuilder_G, queuing a rebuild on its next Update.
 */
using UnityEngine;

public class Station_G_Sector : MonoBehaviour
{
	private void Start()
	{
		StationBuilder_G.AddSector( transform );
	}
}
