/*
 * Builds a big ship under this object on Awake through the creator's BigShipBuilder. Random is
 * seeded with Fleet.currentShipModel, so one model gets the same mid-section count, from length up
 * to lengthMax inclusive.
 */
using UnityEngine;

public class CreateBigShip : MonoBehaviour
{
	public int length = 2;
	public int lengthMax = 0;
	public GameObject creator = null;

	public string front = "_Front";
	public string mid = "_Mid";
	public string back = "_Back";

	void Awake()
	{
		int l = length;
		Random.InitState(Fleet.currentShipModel);
		if (lengthMax > length)
		{
			l = Random.Range(length, lengthMax + 1);
		}
		var build = creator.GetComponent<BigShipBuilder>();
		build.midSections = l;
		build.Build(transform, front, mid, back);
		build.body = null;
	}
}
