/*
 * Destroys its object at start unless the current mission has atmosphere.
 */
using UnityEngine;

public class ShowInAtmosphereLocation : MonoBehaviour
{

void Start()
{
	if(!Mission.hasAtmosphere)
	Destroy(gameObject);
}
}
