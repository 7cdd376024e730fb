/*
 * At Awake, keeps one randomly chosen direct child and destroys the others; with fewer than two
 * children nothing happens.
 */
using UnityEngine;

public class DeleteRandomChildren : MonoBehaviour {
	
	public void Awake () {
		int cnt = 0;
		Transform[] children = new Transform[100];
		foreach (Transform c in transform)
			children[cnt++] = c;
		
		if (cnt < 2)
			return;
		
		int keep = Random.Range(0, cnt);
		for (int i = 0; i < cnt; i ++)
			if (i != keep)
				Destroy(children[i].gameObject);
	}
}
