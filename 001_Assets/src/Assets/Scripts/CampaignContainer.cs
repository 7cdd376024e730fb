/*
 * MonoBehaviour that attaches a CampaignData reference to a GameObject.
 */
using UnityEngine;


public class CampaignContainer : MonoBehaviour
{
	public CampaignData data;
}
