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

    private void UpdateMissileNamesOnAllChildren(Transform t0)
    {
        foreach (Transform item in t0)
        {
            Missile component = item.GetComponent<Missile>();
            if ((bool)component)
            {
                item.gameObject.name = component.type.ToString() ?? "";
            }
            else
            {
                UpdateMissileNamesOnAllChildren(item);
            }
        }
    }
}
