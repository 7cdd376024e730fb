/*
 * Once splitTime seconds have passed since enabling, spawns num warheads with the parent's party
 * and shooter, side by side along the right axis and fanned 4 degrees apart, then hides the
 * parent. The timer is pushed far ahead so the split happens once per enable.
 */
using UnityEngine;

public class ClusterMissile : MonoBehaviour
{
	public eMissile warhead = eMissile.small_missile_auto_aim;

	public int num = 6;

	public float splitTime = 1f;

	private Missile missile;

	private float time;

	private void Start()
	{
		missile = GetComponent<Missile>();
	}

	private void OnEnable()
	{
		time = Time.time + splitTime;
	}

	private void Update()
	{
		if (!(time > Time.time))
		{
			time = Time.time + 10000f;
			eParty party = missile.GetParty();
			// Turns back 2*num degrees first, then steps 4 degrees per warhead: for num 6 the
			// headings run from -12 to +8, and the side offsets from -3 to 2.
			base.transform.Rotate(0f, -2 * num, 0f);
			for (int i = 0; i < num; i++)
			{
				Missile.Setup(warhead, base.transform.position + base.transform.right * 1f * (i - num / 2), base.transform.rotation, Vector3.zero, party, missile.GetShooter());
				// Set after each Setup, so only the first warhead's sound plays.
				Missile.muteSound = true;
				base.transform.Rotate(0f, 4f, 0f);
			}
			Missile.muteSound = false;
			missile.Hide();
		}
	}
}
