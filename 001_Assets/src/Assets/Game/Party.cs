/*
 * An empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class Party : MonoBehaviour 
{
	public void Start () 
	{
	}

	public void Update () 
	{
	}
}
