/*
 * Builds one mesh of cloud quads scattered around the origin and keeps their triangle order sorted
 * from farthest to nearest relative to the camera. Create asks the last-awakened instance for
 * three segments per requested cloud. Every 2.31 s, Update starts a coroutine that recomputes
 * distances and sorts in slices across frames. When the order changed, it rewrites only the
 * triangle indices. The sorting flag allows one sort at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloudArea : MonoBehaviour
{

    public static Transform sun;

    private float spread = 6000f;

    private CloudSegment[] segments;
    private int segmentsCount;

    static CloudArea instance;

    private float time;

    public void Awake()
    {
        instance = this;
        // The first re-sort waits one second.
        time = Time.time + 1f;
    }

    public static void Create(int num)
    {
        if (instance == null)
            return;

        // Zero or negative hides the clouds. Positive counts below 5 are raised to 5.
        if (num < 1)
        {
            Hide();
            return;
        }

        instance.CreateInt(Mathf.Max(5, num));
    }

    public static void Hide()
    {
        if (instance == null)
            return;

        instance.gameObject.SetActive(false);
    }

    private void CreateInt(int num)
    {
        // Create(2) becomes 5, which becomes 15 segments.
        num *= 3;
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);

        // With the object at the origin and unrotated, segment offsets equal world positions,
        // which Sort compares against the camera.
        transform.position = new Vector3(0, 0, 0);
        transform.rotation = Quaternion.identity;
        segmentsCount = num;
        segments = new CloudSegment[num];
        segmentsCount = 0;
        float dd = 100;
        for (int i = 0; i < num; i++)
        {

            // Each axis gets a distance of 100 to 6000 from the centre and a height of 0 to 399.
            Vector3 offset = new Vector3(Random.Range(dd, spread), Random.Range(0, 400), Random.Range(dd, spread));

            // Signs rotate through the quadrants: i=0 gives (-x,-z), 1 gives (+x,-z), 2 gives
            // (-x,+z) and 3 gives (+x,+z).
            if (i % 2 == 0)
                offset.x = -offset.x;
            if (i % 4 < 2)
                offset.z = -offset.z;

            segments[segmentsCount] = new CloudSegment();
            segments[segmentsCount].Init(i, offset);
            segmentsCount++;
        }

		// If a sort is already running, clearing the timer makes Update start a fresh sort as soon
		// as that sort ends.
		if (!sorting)
        	StartCoroutine( Sort() );
		else
			time = 0f;
        GenerateMesh();

        GraphicQuality.clouds = gameObject;
    }

    public void Update()
    {
        if (time > Time.time)
            return;

        if (sorting)
            return;

        time = Time.time + 2.31f;

        StartCoroutine( UpdateClouds() );
    }

    public IEnumerator UpdateClouds()
    {
        yield return StartCoroutine(Sort());

        if(lastSortSuccesful)
            UpdateMesh();
    }

    private bool lastSortSuccesful;

    private bool sorting;
    IEnumerator Sort()
    {
        if (segments == null)
            yield break;

        if (sorting)
            yield break;

        sorting = true;
        lastSortSuccesful = false;

        Vector3 pos = Vector3.zero;
        if (PlaneCamera.t != null)
            pos = PlaneCamera.t.position;
		else
			Debug.LogError("PlaneCamera.t==null");

        foreach (CloudSegment s in segments)
            s.dist = Vector3.SqrMagnitude(s.offset - pos) / 1000;

        // Sorting starts on the next frame.
        yield return null;
        
        int ocount = 0;
        for (int j = 0; j < segmentsCount - 1; j++)
        {
            CloudSegment cur = segments[j];
            for (int i1 = j + 1; i1 < segmentsCount; i1++)
            {
                ocount++;
                CloudSegment s = segments[i1];

                // Larger distances move to the front, so the array ends in descending distance.
                if (cur.dist < s.dist)
                {
                    // Marks a change, so UpdateMesh is skipped when the order was already right.
                    lastSortSuccesful = true;
                    Swap(i1, j);
                    cur = segments[j];
                }                    
            }

            // Checked after each outer pass, so a slice can exceed 200 comparisons before it
            // yields.
            if (ocount > 200)
            {
                ocount = 0;
                yield return null;
            }
        }

        sorting = false;
    }

    private void Swap(int a, int b)
    {
        CloudSegment buf = segments[a];
        segments[a] = segments[b];
        segments[b] = buf;
    }

    private void GenerateMesh()
    {
        Vector3[] vertices = new Vector3[segmentsCount * 4];
        int[] triangles = new int[segmentsCount * 6];
        Vector2[] uv = new Vector2[segmentsCount * 4];
        Color[] colors = new Color[segmentsCount * 4];

        for (int i = 0; i < segmentsCount; i++)
        {
            CloudSegment s = segments[i];
            Vector3 off = s.offset;
            int offv = i * 4;
            // All four corners share the segment's offset and differ only in UV and colour.
            vertices[offv] = off;
            vertices[offv + 1] = off;
            vertices[offv + 2] = off;
            vertices[offv + 3] = off;

            float tun = 0.25f;
            // Odd segments swap the UVs of corners 2 and 3, which mirrors the tile. tun makes each
            // tile a quarter of the texture per axis, starting at s.uv.
            if (i % 2 == 1)
            {
                uv[offv] = s.uv + new Vector2(1, 1)*tun;
                uv[offv + 1] = s.uv;
                uv[offv + 2] = s.uv + new Vector2(1, 0) * tun;
                uv[offv + 3] = s.uv + new Vector2(0, 1) * tun;
            }
            else
            {
                uv[offv] = s.uv + new Vector2(1, 1) * tun;
                uv[offv + 1] = s.uv;
                uv[offv + 3] = s.uv + new Vector2(1, 0) * tun;
                uv[offv + 2] = s.uv + new Vector2(0, 1) * tun;
            }

            colors[offv] = new Color(1f, 0.5f, 1f, 1f);
            colors[offv + 1] = new Color(0.7f, 0.5f, 0f, 0f);
            colors[offv + 2] = new Color(0.9f, 0f, 0.5f, 0.65f);
            colors[offv + 3] = new Color(0.9f, 1, 0.5f, 0.65f);

            // Triangles reach the vertex block through s.triangle, so reordering segments changes
            // only draw order.
            offv = s.triangle * 4;

            int offt = i * 6;
            triangles[offt] = offv;
            triangles[offt + 1] = offv + 3;
            triangles[offt + 2] = offv + 2;
            triangles[offt + 3] = offv + 1;
            triangles[offt + 4] = offv + 2;
            triangles[offt + 5] = offv + 3;
        }

        mesh = GetComponent<MeshFilter>().mesh;
        if (mesh == null)
            mesh = new Mesh();

        GetComponent<MeshFilter>().mesh = null;
        // Clearing first keeps old triangles from referencing vertices outside a new, smaller
        // vertex array.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.colors = colors;
        mesh.RecalculateBounds();

        GetComponent<MeshFilter>().mesh = mesh;
    }

    private Mesh mesh;

    private void UpdateMesh()
    {
        // Only the index order is rebuilt; vertex, UV and colour data stay as GenerateMesh set
        // them.
        int[] triangles = new int[segmentsCount * 6];

        for (int i = 0; i < segmentsCount; i++)
        {
            CloudSegment s = segments[i];
            int offv = s.triangle * 4;

            int offt = i * 6;
            triangles[offt] = offv;
            triangles[offt + 1] = offv + 3;
            triangles[offt + 2] = offv + 2;
            triangles[offt + 3] = offv + 1;
            triangles[offt + 4] = offv + 2;
            triangles[offt + 5] = offv + 3;
        }

        mesh.triangles = triangles;
        GetComponent<MeshFilter>().mesh = mesh;
    }
}
