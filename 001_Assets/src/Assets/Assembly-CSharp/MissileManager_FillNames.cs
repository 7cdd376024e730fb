/*
 * Editor helper: ticking updateNames renames every Missile object under this one to its type name
 * once, then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MissileManager_FillNames : MonoBehaviour
{
    public bool updateNames;

    private void Update()
    {
        if (updateNames)
        {
            updateNames = false;
            UpdateMissileNamesOnAllChildren(base.transform);
        }
    }

    private void UpdateMissileNamesOnAllChildren(Transform root)
    {
        foreach (Transform item in root)
        {
            Missile missile = item.GetComponent<Missile>();
            if ((bool)missile)
            {
                // Objects with a Missile are renamed but not searched further, matching how
                // MissileManager indexes prefabs.
                item.gameObject.name = missile.type.ToString() ?? "";
            }
            else
            {
                UpdateMissileNamesOnAllChildren(item);
            }
        }
    }
}
