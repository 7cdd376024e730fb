/*
 * Marks a scene's location, exposes the most recently awakened one as a static instance, pushes
 * its beach size to shaders, and maps each eLocation value to its prefab under
 * Resources/LOCATIONS.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;
using System.Linq;

public class Location : MonoBehaviour
{
    public eLocation location;

    static Dictionary<int, string> pairs;

    public static Location  instance;

    public static bool HasTerrain()
    {
        if (instance == null) return false;
        return instance.terrain;
    }

    public bool terrain;

    public float beachSize = 0.5f;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // Clears the static only if no other Location has replaced it since.
        if ( instance == this )
            instance = null;
    }

    public void Start()
    {
        Shader.SetGlobalFloat("_beachSize", Mathf.Clamp(beachSize, 0.1f, 1f));
    }

    public static GameObject GetLocationPrefab( eLocation loc )
    {
        if ( pairs == null )
            pairs = new Dictionary<int, string>();

        // The cache is filled on first use by scanning every prefab in LOCATIONS; Add throws if
        // two prefabs share a location value, and an empty scan means the scan runs again on the
        // next call.
        if ( pairs.Count < 1 )
        {
            GameObject[] prefabs = Resources.LoadAll<GameObject>("LOCATIONS");
            foreach (GameObject a in prefabs)
            {
                if ( a.GetComponent<Location>() == null ) continue;

                pairs.Add( (int) a.GetComponent<Location>().location, a.name );
            }
        }

        if ( !pairs.ContainsKey((int)loc) ) return null;

        string s = pairs[(int)loc];

        return Resources.Load( "LOCATIONS/"+ s ) as GameObject;

    }
}
