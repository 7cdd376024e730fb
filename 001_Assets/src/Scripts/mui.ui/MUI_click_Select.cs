/*
 * On click, moves target to moveTo's position shifted 0.5 units toward negative z, shows it and
 * hides up to two optional objects.
 */
using UnityEngine;

public class MUI_click_Select : MonoBehaviour {

    public Transform target;
    public GameObject hideTarget;
    public GameObject hideTarget2;
	public Transform moveTo;

    public void Click()
    {
		if(target == null)Debug.Log(gameObject.name);
		// Without moveTo, the button's own transform is used and stays assigned.
		if(moveTo == null)
			moveTo = transform;
		target.position = moveTo.position - new Vector3(0,0,0.5f);
        target.gameObject.SetActive(true);
        if (hideTarget != null)
        {
            hideTarget.SetActive(false);
        }
        if (hideTarget2 != null)
        {
            hideTarget2.SetActive(false);
        }
    }
}
