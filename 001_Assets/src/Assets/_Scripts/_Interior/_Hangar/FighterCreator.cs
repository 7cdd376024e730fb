/*
 * Edit-mode tool that runs when applyNow is ticked. It wraps each direct child of the listed
 * directories that lacks a PlaneBody by placing a copy of it under a new prefab instance at the
 * same position. The instance is named '__' plus the child's name, and the copy is rotated by
 * angles.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class FighterCreator : MonoBehaviour
{
    public bool applyNow = false;
    public GameObject prefab = null;
    public Transform[] directories;
    public Vector3 angles = new Vector3(0, -90, 0);
    
    void Update()
    {
        if (!applyNow)
            return;

        // Cleared first so that one tick runs the conversion once rather than on every editor
        // update.
        applyNow = false;

        List<Transform> list = new List<Transform>();

        foreach(Transform t in directories)
        {
            foreach(Transform child in t)
            {
                if (!child.gameObject.GetComponent<PlaneBody>())
                {
                    list.Add(child);
                }
            }
        }

        foreach(Transform t in list)
        {
            GameObject body = Instantiate(prefab, t.position, Quaternion.identity);
            GameObject go = Instantiate(t.gameObject, t.position, Quaternion.identity);
            body.name = "__" + t.gameObject.name;
            go.transform.parent = body.transform;
            go.transform.localEulerAngles = angles;

            Transform shield = body.transform.Find("Shield");
            if(shield)
            {
                // Sizes the shield to the copy's world-space renderer bounds, so the child must
                // have a Renderer whenever the prefab has a 'Shield'.
                shield.localScale = go.GetComponent<Renderer>().bounds.size;
            }
        }
    }
}
