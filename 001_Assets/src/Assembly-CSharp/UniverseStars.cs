/*
 * Asset that holds the universe's star systems, together with a comparer that orders stars by
 * size.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "UniverseStarList", menuName = "Universe/UniverseStar")]
public class UniverseStars : ScriptableObject {
    public UniverseStarSystem[] systems;
}

/// <summary>
/// Sorts larger stars first: a star of size 5 comes before one of size 2, and equal sizes compare
/// as 0.
/// </summary>
public struct UniverseStarComparer : IComparer<UniverseStar> {
    public int Compare(UniverseStar x, UniverseStar y) {
        if (x.size > y.size) {
            return -1;
        }

        if (x.size < y.size) {
            return 1;
        }

        return 0;

    }
}
