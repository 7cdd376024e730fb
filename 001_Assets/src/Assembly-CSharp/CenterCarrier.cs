/*
 * On terrain maps, the carrier is set to height 400. In a mission with no targets, the first
 * instance to start moves a non-enemy hull to x = 0, z = 0 and keeps its height. An instance with
 * disableCentering sets the static block in Awake, which runs before Start, so no centering
 * happens until that instance is destroyed.
 */
using UnityEngine;

public class CenterCarrier : MonoBehaviour
{
	private static CenterCarrier first;

	public bool disableCentering;

	private static bool blockMove;

	private void Awake()
	{
		if (disableCentering)
		{
			blockMove = true;
		}
	}

	private void Start()
	{
		if (Location.HasTerrain())
		{
			// Moving by the difference leaves y at exactly 400.
			base.transform.Translate(0f, 400f - base.transform.position.y, 0f);
		}
		if (blockMove || first != null)
		{
			return;
		}
		first = this;
		if (Mission.GetTargetsCount() <= 0)
		{
			Hull hull = Hull.Get(base.transform);
			if (!(hull == null) && hull.party != eParty.enemy)
			{
				Debug.Log("<color=green>moving carrier to center</color>");
				Vector3 position = base.transform.position;
				position.x = 0f;
				position.z = 0f;
				base.transform.position = position;
			}
		}
	}

	private void OnDestroy()
	{
		blockMove = false;
	}
}
