/*
 * Coroutine that waits one frame and removes itself if a GroundStation exists. Otherwise it spawns
 * the town prefab here at height 20.3, sends it SetSize, waits three frames, sends Generate, and
 * then destroys this loader.
 */
using UnityEngine;
using System.Collections;

public class TownLoader : MonoBehaviour
{
	public GameObject prefab;
	public Vector2 size = new Vector2(3, 3);

	public void Start()
	{

	}

	public IEnumerator StartYielded()
	{
		yield return null;

		if (GroundStation.Exist())
		{
			Destroy(gameObject);
			yield break;
		}

		Vector3 pos = transform.position;
		pos.y = 20.3f;

		GameObject go = Instantiate(prefab, pos, transform.rotation);

		go.SendMessage("SetSize", size);

		yield return null;
		yield return null;
		yield return null;
		go.SendMessage("Generate", size);

		Destroy(gameObject);
	}
}
