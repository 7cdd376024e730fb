/*
 * Shows or hides wormhole lines on the starmap by editing vertex colors. Awake copies the mesh
 * colors, SetWormholeVisible edits that copy, and Repaint writes it back to the shared mesh. A
 * change is therefore visible only after Repaint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The early execution order lets Awake set instance before scripts with default order run theirs;
/// both static methods depend on instance.
/// </summary>
[DefaultExecutionOrder(-380)]
public class UniverseStarmap : MonoBehaviour {
    
    /// <summary>
    /// Links two system numbers to the first of the four consecutive mesh vertices that draw their
    /// line.
    /// </summary>
    [Serializable]
    public class Connections {
        public int A;
        public int B;
        public int index;

        public Connections(int A, int B, int index) {
            this.A = A;
            this.B = B;
            this.index = index;
        }
    }

    public Connections[] connections;
    
    [SerializeField] private MeshFilter starmapMeshFilter;
    private List<Color> colors;

    private static UniverseStarmap instance;
    
    private void Awake() {
        instance = this;
        colors = new List<Color>(starmapMeshFilter.sharedMesh.vertexCount);
        starmapMeshFilter.sharedMesh.GetColors(colors);
    }

    public static void SetWormholeVisible(Wormhole wh, bool visible) {
        var color = Color.white;
        if (!visible) {
            color.a = 0;
        }

        // Strips the leading letter, so "S12" becomes 12. A connection matches in either
        // direction, and only the first match is recolored; alpha 0 hides it.
        var id1 = int.Parse(wh.system_A_ID.Substring(1));
        var id2 = int.Parse(wh.system_B_ID.Substring(1));
        for (int c = 0; c < instance.connections.Length; ++c) {
            var connection = instance.connections[c];
            if (connection.A == id1 && connection.B == id2
                || connection.A == id2 && connection.B == id1) {
                instance.colors[connection.index] = color;
                instance.colors[connection.index+1] = color;
                instance.colors[connection.index+2] = color;
                instance.colors[connection.index+3] = color;
                break;
            }
        }
    }

    public static void Repaint() {
        instance.starmapMeshFilter.sharedMesh.SetColors(instance.colors);
    }
}
