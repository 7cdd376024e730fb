using UnityEngine;

public class DeleteRandomChildren : MonoBehaviour {
	
	public void Awake () {
		int cnt = 0;
		Transform[] children = new Transform[100];
		foreach (Transform c in transform)
			children[cnt++] = c;
		
		if (cnt < 2)
			return;
		
		for (int i = 0; i < cnt; i ++)
				Destroy(children[i].gameObject);
	}
}
