/*
 * Draws a flat textured strip between two points, using one reusable four-vertex quad mesh built
 * in Awake. Draw projects both points onto the XZ plane and offsets them sideways by width to form
 * the four corners. It writes those corners into the mesh's X and Y, with Z fixed at zero. The U
 * coordinate runs from 0 to the line length divided by width, so a repeating texture tiles along
 * the strip.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
	public class LineMaker : MonoBehaviour
    {
        private Vector3 lastPos;
        private Vector3 lastPosTarget;
        public float width = 1;

        private List<Vector3> vertices;
        private List<Vector2> uv;
        MeshRenderer renderer;
        MeshFilter mf;
        Mesh mesh;

        void Awake()
        {
            renderer = GetComponent<MeshRenderer>();
            mf = GetComponent<MeshFilter>();
            Allocate();
        }

        void OnDestroy()
        {
            if (mesh != null)
            {
                // The mesh was created in code, so it is destroyed here together with the
                // component.
                Destroy(mesh);
            }
            if (vertices != null)
            {
                vertices.Clear();
            }
            if (uv != null)
            {
                uv.Clear();
            }
        }

        public void ToggleVisible(bool toggle)
        {
            renderer.enabled = toggle;
        }

        void Allocate()
        {
            // The lists are pre-filled with four entries because Draw assigns by index, and a List
            // indexer needs the element to exist already.
            vertices = new List<Vector3>(4);
            uv = new List<Vector2>(4);
            for (int i = 0; i < vertices.Capacity; i++)
            {
                vertices.Add(new Vector3());
            }
            for (int i = 0; i < uv.Capacity; i++)
            {
                uv.Add(new Vector2());
            }

            // Creates a derivedMesh of 4 vertices
            mesh = new Mesh();
            mesh.SetVertices(vertices);

            // The indices for the two triangles
            mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };

            // Dummy
            mesh.RecalculateNormals();

            mf.sharedMesh = mesh;
        }

        public void Draw(float3 p, float3 q)
        {
            Vector3 fhr = new Vector3();
            Vector2 fuv = new Vector2();
            float2 hr;
            float2 path = new float2(p.x - q.x, p.z - q.z);
            // Dir is the direction vector from the start to the endpointof the line
            float pathLength = math.length(path);
            // Example: p=(0,0,0), q=(0,0,4) and width 1 give path (0,-4), length 4 and cycles 4.
            // The unit path is (0,-1) and hr is (-1,0). The corners become (1,0), (-1,0), (-1,4),
            // (1,4), with UVs (0,0), (0,1), (4,1), (4,0).
            float cycles = pathLength / width;

            path /= pathLength;

            // hr is Normal to u, but in XZ
            hr.x = path.y;
            hr.y = -path.x;

            fhr.z = 0;

            // Each corner lies width away from the centre line, so the strip is twice width
            // across.
            fhr.x = p.x - hr.x * width;
            fhr.y = p.z - hr.y * width;
            vertices[0] = fhr;

            fhr.x = p.x + hr.x * width;
            fhr.y = p.z + hr.y * width;
            vertices[1] = fhr;

            fhr.x = q.x + hr.x * width;
            fhr.y = q.z + hr.y * width;
            vertices[2] = fhr;
            fhr.x = q.x - hr.x * width;
            fhr.y = q.z - hr.y * width;
            vertices[3] = fhr;

            fuv.x = fuv.y = 0;
            uv[0] = fuv;

            fuv.x = cycles;
            fuv.y = 1;
            uv[2] = fuv;

            fuv.x = 0;
            uv[1] = fuv;

            fuv.y = 0;
            fuv.x = cycles;
            uv[3] = fuv;

            mesh.SetVertices(vertices);
            mesh.SetUVs(0, uv);

            mesh.RecalculateBounds();
        }
    }
}
