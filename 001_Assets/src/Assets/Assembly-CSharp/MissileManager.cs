/*
 * Keeps one prefab per missile type and a pool of up to 512 missile instances, all in static
 * fields. The first lookup instantiates the manager prefab from Resources, indexes the Missile
 * prefabs found under it, and clears the pool. Get returns an inactive pooled missile of the
 * requested type, or creates one in the next empty slot. The caller activates the missile, and
 * hiding it makes it free again.
 */
using System;
using UnityEngine;

public class MissileManager : MonoBehaviour
{
    private static int missilesNum;

    private static MissileManager instance;

    private static Missile[] data;

    private static Missile[] prefab;

    private static Transform parent;

    private void Awake()
    {
        instance = this;
    }

    private void FillPrefabs(Transform root)
    {
        if (prefab == null)
        {
            prefab = new Missile[92];
        }
        foreach (Transform item in root)
        {
            Missile missile = item.GetComponent<Missile>();
            if ((bool)missile)
            {
                // Indexed by type value, so a later prefab with the same type replaces an earlier
                // one; children of a Missile object are not searched.
                prefab[(int)missile.type] = missile;
            }
            else
            {
                FillPrefabs(item);
            }
        }
    }

    private static void CreateInstance()
    {
        // Instantiating an active object runs its Awake, which sets instance before Initialize
        // uses it.
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate((GameObject)Resources.Load("_PARAMETERS/MissileManager")));
    }

    private static void Initialize()
    {
        CreateInstance();
        instance.FillPrefabs(instance.transform);
        instance.InitializeData();
    }

    private void InitializeData()
    {
        data = new Missile[512];
        missilesNum = 0;
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = null;
        }
    }

    public static Missile[] GetMissilesByGroup(eMissileGroup mg)
    {
        if (instance == null)
        {
            Initialize();
        }
        int count = 0;
        // Two passes: count the matches, then fill an exact-size array in type order; returns null
        // when no prefab is in the group.
        foreach (Missile missile in prefab)
        {
            if ((bool)missile && missile.group == mg)
            {
                count++;
            }
        }
        if (count < 1)
        {
            return null;
        }
        Missile[] result = new Missile[count];
        count = 0;
        foreach (Missile missile in prefab)
        {
            if ((bool)missile && missile.group == mg)
            {
                result[count++] = missile;
            }
        }
        return result;
    }

    public static Missile Get(eMissile type)
    {
        if (parent == null)
        {
            parent = new GameObject().transform;
            UnityEngine.Object.DontDestroyOnLoad(parent.gameObject);
            parent.gameObject.name = "MISSILES";
        }
        if (instance == null)
        {
            Initialize();
        }
        if ((int)type < 0 || (int)type >= 92)
        {
            Debug.LogError("Error wrong missile type: " + type);
            return null;
        }
        if (prefab[(int)type] == null)
        {
            Debug.LogError("Missile Prefab not found:" + type);
            // A missing prefab is logged and replaced by the plasma type.
            return Get(eMissile.plasma);
        }
        if (prefab[(int)type] == null)
        {
            return null;
        }
        // Slots fill in order, so scanning the used slots plus one reaches the first empty slot. A
        // used slot is reused only by a hidden missile of the same type, so once all 512 are taken
        // and none of this type is hidden, the result is null.
        int slotCount = Mathf.Min(missilesNum + 1, data.Length);
        for (int i = 0; i < slotCount; i++)
        {
            Missile missile = data[i];
            if (missile == null)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(prefab[(int)type].gameObject);
                missile = gameObject.GetComponent<Missile>();
                data[i] = missile;
                missilesNum++;
                gameObject.SetActive(value: false);
                gameObject.transform.parent = parent;
                return missile;
            }
            if (missile.type == type && missile.Hidden())
            {
                return missile;
            }
        }
        return null;
    }

    public static bool IsHomingMissile(eMissile type)
    {
        Missile missile = Get(type);
        if (missile == null)
        {
            return false;
        }
        return missile.isHoming;
    }

    public static float GetSpeed(eMissile type)
    {
        if (instance == null)
        {
            Initialize();
        }
        return prefab[(int)type].speed;
    }
    public static float GetDamage(eMissile type)
    {
        if (instance == null)
        {
            Initialize();
        }
        // Sums hull and shield damage, e.g. 10 + 5 gives 15.
        return prefab[(int)type].damage + prefab[(int)type].shieldDamage;
    }
}
