/*
 * A serializable star record that holds only its size.
 */
using System;

[Serializable]
public struct UniverseStar {
    public float size;
}
