using UnityEngine;

/**
 * Komponent 'StarsGenerator' generuje siatkę gwiazd tła nieba.
 *
 * -Każda gwiazda to czworokąt (4 wierzchołki w tej samej pozycji, 2 trójkąty) położony losowo na sferze o promieniu `radius`.
 * -Pierwsze 1000 gwiazd jest rozłożonych równomiernie, pozostałe skupiają się w coraz węższych pasach wokół równika.
 * -Pierwsze 15 gwiazd (najjaśniejsze) i kolejne do 150 dostają osobne fragmenty tekstury z `uvArr`, reszta ma losową przezroczystość.
 * -Kolor wierzchołka to `Color(narożnik x, narożnik y, jasność, alpha)`; rozpięcie czworokąta względem kamery wykonuje shader.
 * -Wygenerowana siatka jest zapamiętywana w `cacheMesh` i używana ponownie.
 * -W `Update()` ustawiane są globalne parametry shadera `_cameraUp`, `_cameraRight` i `_starsScale` na podstawie kamery.
 */

public class StarsGenerator : MonoBehaviour {
    private int starsNum = 3000;
    private float radius = 6500f;
    private Vector2[] uvArr = new Vector2[] {
        new Vector2(0f, 0f),
        new Vector2(0.5f, 0f),
        new Vector2(0.5f, 0.5f),
        new Vector2(0f, 0.5f)
    };
    /// <summary>
    /// This static is shared by all instances, so the first one's random layout is reused for the
    /// rest of the process.
    /// </summary>
    private static Mesh cacheMesh;

    public void Awake() {
        if (cacheMesh != null) {
            GetComponent<MeshFilter>().mesh = cacheMesh;
        } else {
            GenerateMesh();
        }

        // The 23-degree tilt leans the band of dense stars.
        transform.localEulerAngles = new Vector3(0f, 0f, 23f);
    }

    public void Update() {
        if (PlaneCamera.t != null) {
            PlayerSquadron.GetPlaneBody();
				
            Shader.SetGlobalVector("_cameraUp", PlaneCamera.t.up);
            Shader.SetGlobalVector("_cameraRight", PlaneCamera.t.right);

            // The star size follows the camera FOV.
            Shader.SetGlobalFloat("_starsScale", PlaneCamera.currentFOV * 4f);
        }
    }

    public void GenerateMesh() {
        Vector3[] vertices = new Vector3[starsNum * 4];
        int[] triangles = new int[starsNum * 6];
        Vector2[] uv = new Vector2[starsNum * 4];
        Color[] colors = new Color[starsNum * 4];

        for (int i = 0; i < starsNum; i++) {
            Vector3 pos = Random.onUnitSphere;
            // Stars 0–999 are uniform. Later groups get y spread over ±0.6, ±0.3, ±0.1 before
            // renormalizing. For example, i = 1050 gives y = 50 × 0.012 - 0.6 = 0, which is on the
            // equator.
            if (i < 1000) {
                pos *= radius;
            } else if (i < 1800) {
                pos.y = (i % 100) * 0.012f - 0.6f;
                pos = pos.normalized * radius;
            } else if (i < 2500) {
                pos.y = (i % 100) * 0.006f - 0.3f;
                pos = pos.normalized * radius;
            } else {
                pos.y = (i % 100) * 0.002f - 0.1f;
                pos = pos.normalized * radius;
            }

            float alpha = 1;
            float color = 0.09f;
            Vector2 uvNum;
            // i % 2 alternates the brightest stars between the first two texture tiles.
            if (i < 15) {
                color = Random.Range(0.5f, 1f);
                uvNum = uvArr[i % 2];
            } else if (i < 150) {
                color = Random.Range(0.2f, 0.4f);
                uvNum = uvArr[2];
            } else {
                uvNum = uvArr[3];
                alpha = Random.Range(0.35f, 1f);
                // Squaring biases stars toward faint: 0.35–1 becomes 0.1225–1.
                alpha *= alpha;
            }
            int ii = i * 4;
            // All four corners share one position. color.r/g mark the corner, which the shader
            // spreads along `_cameraRight` and `_cameraUp`.
            vertices[ii] = pos;
            vertices[ii + 1] = pos;
            vertices[ii + 2] = pos;
            vertices[ii + 3] = pos;
            uv[ii] = uvNum;
            uv[ii + 1] = uvNum + new Vector2(0.5f, 0f);
            uv[ii + 2] = uvNum + new Vector2(0f, 0.5f);
            uv[ii + 3] = uvNum + new Vector2(0.5f, 0.5f);
            colors[ii] = new Color(0, 0, color, alpha);
            colors[ii + 1] = new Color(1, 0, color, alpha);
            colors[ii + 2] = new Color(0, 1, color, alpha);
            colors[ii + 3] = new Color(1, 1, color, alpha);
            int n = i * 6;
            // The two triangles (0, 3, 1) and (0, 2, 3) share the diagonal 0–3.
            triangles[n] = ii;
            triangles[n + 1] = ii + 3;
            triangles[n + 2] = ii + 1;
            triangles[n + 3] = ii;
            triangles[n + 4] = ii + 2;
            triangles[n + 5] = ii + 3;
        }

        cacheMesh = new Mesh();
        cacheMesh.Clear();
        cacheMesh.vertices = vertices;
        cacheMesh.triangles = triangles;
        cacheMesh.uv = uv;
        cacheMesh.colors = colors;
        cacheMesh.RecalculateNormals();
        // Bounds come from the star positions, which all lie on the radius-6500 sphere.
        cacheMesh.RecalculateBounds();

        GetComponent<MeshFilter>().mesh = cacheMesh;
    }
}
