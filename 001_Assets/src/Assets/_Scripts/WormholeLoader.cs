/*
 * After a one-second delay, spawns the prefab at the origin if SpaceMap has a wormhole at the
 * player's position and JumpGateTrigger.IsInLocation is false.
 */
using UnityEngine;
using System.Collections;

public class WormholeLoader : MonoBehaviour 
{
	public GameObject prefab;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(1);
		if(SpaceMap.GetWormhole(Player.currentStarSystemID, Player.spacePosition) == null)
		{
			yield break;
		}

		if(JumpGateTrigger.IsInLocation())
		{
			yield break;
		}

		Instantiate(prefab, Vector3.zero, Quaternion.identity);
	}
}
