/*
 * A serializable star system type that holds no data.
 */
using System;

[Serializable]
public class UniverseStarSystem {
}
