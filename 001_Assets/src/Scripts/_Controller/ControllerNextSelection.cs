/*
 * Two data-only components, each holding four public GameObject references, one for each
 * direction: left, right, top and bottom.
 */
using Rewired;
using UnityEngine;

public class ControllerNextSelection : MonoBehaviour
{
	public GameObject left;
	public GameObject right;
	public GameObject top;
	public GameObject bottom;
}
public class ControllerNextBlockedSelection : MonoBehaviour
{
	public GameObject left;
	public GameObject right;
	public GameObject top;
	public GameObject bottom;
}
