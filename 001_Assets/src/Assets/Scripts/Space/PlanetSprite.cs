using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the current star system's planets nearest the player as background sprites from a fixed
/// renderer pool, lit from the SunFlare direction. Start sorts planets by distance from the player,
/// skips those whose distance from the origin strays too far from the first one, and fills slots in
/// order; slot 0 is the main planet. GetAngle chooses each sprite's yaw and keeps secondary planets
/// clear of the main one. The static rotation array and planetSide are shared by every instance, so
/// the main planet alternates sides from one Start to the next.
/// </summary>
public class PlanetSprite : MonoBehaviour
{
    public Renderer[] sprite;
    public Shader[] shadersHi;
    public Shader[] shadersLo;

    public float mainPlanetAngle = -30f;
    /// <summary>
    /// Main planet's size factor; it also shrinks the minimum main angle in GetAngle and the extra
    /// sun turn.
    /// </summary>
    float mainPlanetScale = 1f;

    void Start()
    {
        // All sprites are hidden first, so any pool slot left unfilled stays invisible.
        foreach (Renderer r in sprite)
            r.enabled = false;

        List<SpaceLocation> ll = SpaceMap.GetCurrentStarSystem().loc;

        SortedDictionary<float, SpaceLocation> sd = new SortedDictionary<float, SpaceLocation>();
        foreach (SpaceLocation slo in ll)
        {
            if (slo.location == eLocation.planet)
            {
                float d = (slo.GetSpacePosition() - Player.spacePosition).magnitude;
                // Keys must be unique, so equal distances are nudged apart: two planets at 1200
                // become 1200 and 1201.
                while (sd.ContainsKey(d))
                    d += 1;

                sd.Add(d, slo);
            }
        }

        float minDist = -1;
        int index = 0;
        foreach (KeyValuePair<float, SpaceLocation> k in sd)
        {
            // Entries come in ascending distance, so return ends all placement once the pool is
            // full or the next planet is beyond 4000.
            if (index >= sprite.Length)
                return;

            if (k.Key > 4000)
                return;

            // minDist is the nearest planet's distance from the origin, not from the player. A
            // later planet at 1500 against a first at 1000 is skipped without using a slot.
            if (minDist < 0)
                minDist = k.Value.GetSpacePosition().magnitude;
            else
            {
                if (Mathf.Abs(minDist - k.Value.GetSpacePosition().magnitude) > 400)
                    continue;
            }

            Renderer r = sprite[index];

            r.material = Resources.Load("Planets/planet_space_" + k.Value.icon) as Material;

            if (index > 0)
            {
                // Secondary planets swap a high shader for the low shader at the same index, so
                // shadersLo must be at least as long as shadersHi.
                Shader s = r.material.shader;
                for (int i = 0; i < shadersHi.Length; i++)
                {
                    if (shadersHi[i] == s)
                    {
                        r.material.shader = shadersLo[i];
                        break;
                    }
                }
            }

            // main planet
            if (index == 0)
                OverwriteSpaceLight.SetIcon(k.Value.icon);
            // Secondaries scale by the planet's scale. The main planet stays full size unless its
            // scale is below 1, when it moves two thirds of the way back toward 1: 0.4 gives
            // (2+0.4)/3 = 0.8. Its size is then capped at 5500.
            if (index > 0)
                r.transform.localScale = r.transform.localScale * k.Value.scale;
            else
                mainPlanetScale = 1f;

            if (index == 0 && k.Value.scale < 1f)
            {
                mainPlanetScale = (2f + k.Value.scale) / 3;
                r.transform.localScale = r.transform.localScale * mainPlanetScale;
            }

            if (index == 0 && r.transform.localScale.x > 5500f)
            {
                r.transform.localScale = new Vector3(1, 1, 1) * 5500;
            }

            r.transform.localPosition = Vector3.zero;
            r.transform.rotation = SunFlare.t.rotation;
            int angle = GetAngle(index, k.Value.HasRing());

            r.transform.Rotate(0, angle + 180, 0);
            r.enabled = true;

            // SunFlare.t is turned temporarily to derive the light direction and restored at the
            // end, since other code shares that transform.
            Quaternion saveRot = SunFlare.t.rotation;

            SunFlare.t.Rotate(0, -r.transform.localEulerAngles.y, 0);
            // GetAngle has already flipped planetSide, so this turn uses the opposite sign from
            // the one applied to the main planet's yaw.
            if (index == 0)
                SunFlare.t.Rotate(0, -mainPlanetScale * 20 * planetSide, 0);

            float dy = r.transform.localEulerAngles.x;
            // Maps the 0 to 360 Euler x into -180 to 180 before halving it.
            if (dy > 180)
                dy -= 360;

            SunFlare.t.Rotate(-dy / 2, 0, 0);
            Vector3 shaderAngle = -SunFlare.t.forward;
            shaderAngle.z *= -1;
            r.material.SetVector("_SunDir", shaderAngle);

            // Nearer slots get higher queues, so planet 0 is 1997. Ring queues are computed after
            // index++, so its front ring gets 1998 and its back ring 1996, bracketing the planet.
            r.material.renderQueue = 1997 - index;
            SunFlare.t.rotation = saveRot;

            // Secondaries get a random tilt from -15 to 14; the main planet is tilted by
            // mainPlanetAngle.
            if (index > 0)
                r.transform.Rotate(Random.Range(-15, 15), 0, 0);
            else
                r.transform.Rotate(-mainPlanetAngle, 0, 0);

            // Each slot sits farther out: 1500 for the main planet, 1750 for the next.
            r.transform.localPosition = r.transform.forward * (1500 + 250 * index);
            index++;

            if (k.Value.HasRing())
            {
                Transform t = r.gameObject.transform.Find("Ring");
                if (t == null)
                    continue;

                // Ring orientation is taken relative to the sun's yaw.
                float deg = r.transform.localEulerAngles.y - SunFlare.t.eulerAngles.y - 90;

                Color cc = r.material.GetColor("_ColDay");
                // The planet's day colour at alpha 0.15 tints random rings.
                cc.a = 0.15f;

                t.GetComponent<RingsCreator2>().Init(deg + 180);
                Renderer rr = t.GetComponent<Renderer>();
                Material ms = Resources.Load("PLANETS/rings_" + k.Value.GetRing()) as Material;
                rr.material = ms;
                rr.material.renderQueue = 1999 - index;

                if (k.Value.GetRing() == eRing.random)
                {
                    UniverseCreator.UpdateRingMaterial(k.Value, rr.material);

                    rr.material.SetColor("_Color", cc);
                }

                t = t.Find("RingBack");
                if (t == null)
                    continue;

                rr = t.GetComponent<Renderer>();
                t.GetComponent<RingsCreator2>().Init(deg);
                rr.material = ms;
                rr.material.renderQueue = 1997 - index;

                if (k.Value.GetRing() == eRing.random)
                {
                    UniverseCreator.UpdateRingMaterial(k.Value, rr.material);

                    rr.material.SetColor("_Color", cc);
                }
            }
        }
    }


    /// <summary>
    /// Slot 0 keeps the main planet's yaw, which later slots are compared against.
    /// </summary>
    static int[] rotation = new int[] { -20, 30, 40, 50, 60, 70, 80, 90 };
    static int planetSide = 1;

    int GetAngle(int i, bool ring)
    {
        int min = 20;
        // Minimum separation from the main planet: 70 degrees scaled, so a main scale of 0.8 gives
        // 56.
        int rlimit = (int)(70f * mainPlanetScale);
        if (i == 0)
        {
            min = rlimit;
        }

        // The integer Range excludes its upper bound, so angles run up to 139.
        rotation[i] = Random.Range(min, 140);

        if (i == 0)
        {
            rotation[i] *= planetSide;
            planetSide *= -1;
        }
        else
        {
            if (Random.Range(0, 2) < 0)
            {
                rotation[i] *= -1;
            }
        }

        if (i > 0)
        {
            // A secondary closer than rlimit to the main yaw is pushed out to rotation[0] ± (i*5 +
            // rlimit). Ringed planets use a limit 25 larger. With a main yaw of 80 and rlimit 70,
            // slot 1 at 100 becomes 80+75 = 155.
            int d = rotation[i] - rotation[0];

            if (ring)
                rlimit += 25;

            if (Mathf.Abs(d) < rlimit)
            {
                rotation[i] = rotation[0] + (i * 5 + rlimit) * (int)Mathf.Sign(d);
            }

            if (ring)
                rlimit -= 25;

            // A yaw under 20 degrees in magnitude is moved 180 degrees around.
            if (Mathf.Abs(rotation[i]) < 20)
                rotation[i] += 180;
        }

        return rotation[i];
    }
}
