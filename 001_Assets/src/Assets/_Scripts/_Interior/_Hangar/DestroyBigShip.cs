/*
 * Breaks a large ship into two drifting wrecks when its hull is destroyed, and Awake registers
 * Destroy as that hull's callback. Destroy hides the engines, finds the '_ShipHull' body,
 * schedules random-time destruction of its hull sections and blacks out its lights. It then splits
 * the body's children at the middle between a back wreck and a front wreck, puts explosions and
 * damaged walls at the seam, gives both wrecks a BigShipWreck with the ship's velocity, and
 * removes the original.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyBigShip : MonoBehaviour
{
    public eFX explosion = eFX.capitalShipBreakExplosion;

    public Material goodMaterial;
    public Material brokenMaterial;

    public bool outpost = false;
    
    void Awake()
    {
        Hull.Get(transform).SetDestroyCallback(Destroy);
    }

    void Destroy()
    {
        GameObject wreck_f = new GameObject();
        GameObject wreck_b = new GameObject();

        wreck_f.name = "Destroyed f";
        wreck_b.name = "Destroyed b";

        HideEngines(transform);

        Transform body = FindBody(transform);
        TimelyDestroyAllHulls(body);
        LightsOff(body);

        // Split index: with 6 body children, center is 2, so children 0..2 go to the back wreck
        // and 3..5 go to the front. t0 and t1 are the two sections that meet at the seam, so the
        // body needs at least two children.
        int center = body.childCount / 2 - 1;
        Transform t0 = body.GetChild(center);
        Transform t1 = body.GetChild(center+1);
        wreck_b.transform.position = t0.position;
        wreck_b.transform.rotation = t0.rotation;
        wreck_f.transform.position = t1.position;
        wreck_f.transform.rotation = t1.rotation;
        // The back slot of the front section and the front slot of the back section both sit on
        // the seam. Each gets an explosion that turns and moves with it.
        Transform t2 = FindTransform(t1, "_Slot_Back");
        FX_Effect fx;
        fx = FX_Effect.Get(explosion, t2.position);
        fx.Rotate(t2);
        fx.Follow(t2);
        BigShipSlot slot;
        slot = t2.GetComponent<BigShipSlot>();
        if (slot != null)
        {
            GameObject fake;
            fake = Instantiate(slot.damagedWall, t2.position, t2.rotation);
            fake.transform.parent = t2;
            fake.transform.Rotate(0, 180, 0);
        }
        t2 = FindTransform(t0, "_Slot_Front");
        fx = FX_Effect.Get(explosion, t2.position);
        fx.Rotate(t2);
        fx.Follow(t2);
        slot = t2.GetComponent<BigShipSlot>();
        if (slot != null)
        {
            GameObject fake;
            fake = Instantiate(slot.damagedWall, t2.position, t2.rotation);
            fake.transform.parent = t2;
        }

        // Children are collected first and reparented afterwards, because changing parents inside
        // the loop over body would alter the child list being walked.
        List<Transform> AtoReparent = new List<Transform>();
        List<Transform> BtoReparent = new List<Transform>();
        int i = 0;
        foreach(Transform t in body)
        {
            if(i++ <= center)
            {
                AtoReparent.Add(t);
            }
            else
            {
                BtoReparent.Add(t);
            }
        }

        foreach (Transform t in BtoReparent)
        {
            t.parent = wreck_f.transform;

        }
        foreach (Transform t in AtoReparent)
        {
            t.parent = wreck_b.transform;
        }

        Vector3 vel = GetComponent<PlaneBody>().speed * transform.forward;
        // For an outpost the ship's speed is ignored, and both wrecks get an upward velocity of
        // length 1.
        if (outpost)
            vel = Vector3.up;

        BigShipWreck bsw;
        bsw = wreck_f.AddComponent<BigShipWreck>();
        bsw.Setup(vel, true);
        if(outpost)
            bsw.OutpostRotation();
        bsw = wreck_b.AddComponent<BigShipWreck>();
        bsw.Setup(vel, false);
        if (outpost)
            bsw.OutpostRotation();

        // Resolves to Unity's Object.Destroy, not this class's parameterless Destroy, and removes
        // the intact ship now that its sections live under the wrecks.
        Destroy(gameObject);
    }

    Transform FindTransform(Transform t0, string tName)
    {
        foreach(Transform child in t0)
        {
            if (child.gameObject.name == tName)
                return child;
        }
        return null;
    }

    /// <summary>
    /// Deactivates every '_Engines' object below t0 without searching inside it.
    /// </summary>
    void HideEngines(Transform t0)
    {
        foreach (Transform t in t0)
        {
            if(t.gameObject.name == "_Engines")
            {
                t.gameObject.SetActive(false);
            }
            else
            {
                HideEngines(t);
            }
        }
    }

    /// <summary>
    /// Depth-first search that returns the first '_ShipHull' found, testing each child's name
    /// before descending into it; it returns null if there is none.
    /// </summary>
    Transform FindBody(Transform t0)
    {
        foreach (Transform t in t0)
        {
            if (t.gameObject.name == "_ShipHull")
            {
                return t;
            }
            Transform child = FindBody(t);
            if (child != null)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds RandomTimeHullDestroy to the highest objects that carry a Hull; their own children are
    /// not searched.
    /// </summary>
    void TimelyDestroyAllHulls(Transform t0)
    {
        foreach (Transform t in t0)
        {
            if (t.GetComponent<Hull>() != null)
            {
                t.gameObject.AddComponent<RandomTimeHullDestroy>();
            }
            else
            {
                TimelyDestroyAllHulls(t);
            }
        }
    }

    /// <summary>
    /// Sets '_ColorL' to black on every renderer below t0. Renderer.materials gives per-renderer
    /// instances, so other objects sharing the material keep their colour.
    /// </summary>
    void LightsOff(Transform t0)
    {
        foreach (Transform t in t0)
        {
            Renderer r = t.GetComponent<Renderer>();
            if (r != null)
            {
                ChangeShaderColorInMaterials(r, "_ColorL", Color.black);
            }
            LightsOff(t);
        }
    }

    void ChangeShaderColorInMaterials(Renderer r, string id, Color color)
    {
        foreach(Material m in r.materials)
        {
            m.SetColor(id, color);
        }
    }

    void ChangeTextures(Transform t0)
    {
        foreach(Transform t in t0)
        {
            Renderer r = t.GetComponent<Renderer>();
            if(r != null)
            {
                ChangeMaterials(r);
            }
            ChangeTextures(t);
        }
    }

    /// <summary>
    /// sharedMaterials returns a copy of the array, so replacing goodMaterial with brokenMaterial
    /// only takes effect once the array is assigned back.
    /// </summary>
    void ChangeMaterials(Renderer r)
    {
        Material[] mats;
        mats = r.sharedMaterials;
        bool mod = false;
        for(int i = mats.Length; i-- > 0;)
        {
            if(mats[i] == goodMaterial)
            {
                mats[i] = brokenMaterial;
            }
            mod = true;
        }
        if (mod)
            r.sharedMaterials = mats;
    }
}
