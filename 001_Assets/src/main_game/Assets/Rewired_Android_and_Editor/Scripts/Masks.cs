/*
 * Builds static layer masks for ground, hull, both, and both plus energy shield when the component
 * wakes; until some Masks has woken, each mask is zero.
 */
using UnityEngine;

public class Masks : MonoBehaviour {

    public static LayerMask groundLayerMask;
    public static LayerMask hullLayerMask;
    public static LayerMask hullGroundLayerMask;
    public static LayerMask hullGroundShieldLayerMask;
		
	public void Awake()
	{
		groundLayerMask=LayerMask.GetMask("Ground");
        hullLayerMask=LayerMask.GetMask("Hull");
        hullGroundLayerMask=LayerMask.GetMask("Hull")|LayerMask.GetMask("Ground");
        hullGroundShieldLayerMask=LayerMask.GetMask("Hull")|LayerMask.GetMask("Ground")|LayerMask.GetMask("EnergyShield");
    }
}
