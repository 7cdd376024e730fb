using Unity.Mathematics;
using UnityEngine;

// Level-editor grid of 1 unit. Snap(v) puts a point on a grid corner; Snap(v, size) puts an object of
// size cells so that its edges lie on the grid (a node of size 1 sits in the middle of a cell).
public static class SnapToGrid
{
    public static Vector3 Snap(Vector3 v)
    {
        return Snap(v, 0);
    }

    public static Vector3 Snap(Vector3 v, int size)
    {
        return new Vector3(SnapValue(v.x, size), SnapValue(v.y, size), v.z);
    }

    public static float3 Snap(float3 v)
    {
        return new float3(SnapValue(v.x, 0), SnapValue(v.y, 0), v.z);
    }

    private static float SnapValue(float x, int size)
    {
        float half = size * 0.5f;
        return Mathf.Floor(x - half + 0.5f) + half;
    }
}
