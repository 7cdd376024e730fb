/*
 * Places the player marker at the player's map position each time the marker is enabled.
 */
using UnityEngine;

public class SpaceMapPlayerIcon : MonoBehaviour{
 void OnEnable(){ InitPos(); }
 public void InitPos(){ transform.localPosition = SpaceMap.Space2Map( Player.spacePosition); }
}
