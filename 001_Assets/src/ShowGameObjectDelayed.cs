/*
 * Activates every listed object once, delayInSeconds after Start.
 */
using UnityEngine;
using System.Collections;

public class ShowGameObjectDelayed : MonoBehaviour
{
	public int delayInSeconds = 3;
	public GameObject[] objectToShow;

	IEnumerator Start () {
		yield return new WaitForSeconds(delayInSeconds);
		for(int i =0; i < objectToShow.Length; i ++) {
			objectToShow[i].SetActive(true);
		}
	}
}
