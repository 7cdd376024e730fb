/*
 * Edit-mode tool that runs when findNow is ticked: it walks everything below this object and logs
 * a warning for each MeshFilter with no mesh assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FindMissingMeshes : MonoBehaviour
{
    public bool findNow = false;

    void Update()
    {
        if (!findNow)
            return;

        // Reset so that one tick gives one scan.
        findNow = false;

        FindIn(transform);
    }

    void FindIn(Transform t0)
    {
        foreach(Transform t in t0)
        {
            if (HasMissingMesh(t))
            {
                PrintName(t);
            }
            FindIn(t);
        }
    }

    bool HasMissingMesh(Transform t)
    {
        MeshFilter f = t.GetComponent<MeshFilter>();
        if (f == null)
            return false;

        if (f.sharedMesh != null)
            return false;

        return true;
    }

    void PrintName(Transform t)
    {
        string path = t.gameObject.name;
        // Builds the path up to, but not including, this object, e.g. 'Body/Wing/Flap'.
        for(Transform t2 = t.parent; t2 != null && t2 != transform; t2 = t2.parent)
        {
            path = t2.gameObject.name + "/" + path;
        }

        Debug.LogWarning("Missing mesh in: " + path);
    }
}
