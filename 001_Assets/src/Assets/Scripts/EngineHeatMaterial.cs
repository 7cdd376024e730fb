/*
 * Hands out one heat-shader copy per source material. The copy is cached in a static dictionary,
 * so every caller passing the same material gets the same copy. The shader comes from a prefab
 * loaded from Resources on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class EngineHeatMaterial : MonoBehaviour
{
    private static readonly Dictionary<Material, Material> engines = new Dictionary<Material, Material>();

    public Shader heatShader;

    private static EngineHeatMaterial instance;

    public static Material Get(Material fromMaterial)
    {
        if (instance == null)
        {
            instance = ((GameObject)Resources.Load("_PARAMETERS/EngineHeatMaterial")).GetComponent<EngineHeatMaterial>();
        }
        if (!engines.TryGetValue(fromMaterial, out var value))
        {
            value = new Material(fromMaterial);
            value.shader = instance.heatShader;
            value.name += " Heat";
            engines.Add(fromMaterial, value);
        }
        return value;
    }
}
