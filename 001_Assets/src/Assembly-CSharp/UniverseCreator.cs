/*
 * Sets a planet's ring material parameters from a seed built from the current system and the
 * planet, so the same planet gets the same rings each time.
 */
using Unity.Mathematics;
using UnityEngine;

[ExecuteInEditMode]
public class UniverseCreator : MonoBehaviour {
    private static Unity.Mathematics.Random rnd;

    private const float GAS_MIN_SCALE = 1.3f;
    private const float GAS_MAX_SCALE = 1.5f;

    private static void SetSeed(int systemId, int planetId, int moonId, int offset = 0) {
        // For system 3, planet 2 and moon 0, the seed is 1000000000 + 30000000 + 1000000 =
        // 1031000000.
        var seed = (uint) (1000000000 + systemId * 10000000 + planetId * 500000 + moonId * 25000 + offset);
        rnd.InitState(seed);
    }

    public static void UpdateRingMaterial(SpaceLocation location, Material mat) {
        var systemId = SpaceMap.StarIdFromString(SpaceMap.GetCurrentStarSystem().id);
        var planetId = SpaceMap.PlanetIdFromString(location.id);

        SetSeed(systemId, planetId, 0);
       
        // Scale 1.3 or less gives 0.5 and scale 1.5 or more gives 1.0; for example, 1.4 gives
        // 0.75. The random factor then raises it by up to 20%, and the result is clamped to 1.
        var density = .5f + math.saturate(math.unlerp(GAS_MIN_SCALE, GAS_MAX_SCALE, location.scale))*0.5f;
        density = math.saturate(density * rnd.NextFloat(1.0f, 1.2f));
        mat.SetFloat("_Density", density);
        mat.SetFloat("_Seed", rnd.NextFloat());
    }
}
