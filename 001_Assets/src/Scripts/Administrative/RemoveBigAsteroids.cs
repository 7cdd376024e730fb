/*
 * On Awake, has the asteroid field remove its big asteroids.
 */
using UnityEngine;

public class RemoveBigAsteroids : MonoBehaviour 
{
	void Awake () 
	{
	    AsteroidField.RemoveBigAstroids();
	}
}
