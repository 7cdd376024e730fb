using UnityEngine;

/**
 * Komponent 'Speed' odpowiada za dynamiczne animowanie efektu prędkości w grze.
 * 
 * Główne zadania klasy:
 * 
 * -Inicjalizuje mesh (siatkę) używany do wizualizacji efektu.
 * 
 * -Aktualizuje pozycję efektu na podstawie kamery (`PlaneCamera.t`), co zapewnia utrzymanie efektu "przed graczem".
 * 
 * -Dostosowuje offset UV mapowań wierzchołków (dzięki shaderowi) w zależności od prędkości gracza (trottle - odpowiednik gazu samolotu) i czasu.
 * 
 * -Ustawia globalne parametry shadera, m.in. `_SpeedY` i `_SpeedA`, które sterują efektem wizualnym.
 * 
 * Dynamiczna modyfikacja offsetu: Offset zwiększa się proporcjonalnie do prędkości i czasu.
 * Kiedy przekroczy pewien próg (`2`), zostaje pomniejszony o 2, co tworzy efekt przesuwania.
 * 
 * 
 * Tworzenie siatki (Mesh): W metodzie `Init()` komponent generuje prostą geometrię w postaci trójkątów
 * z wierzchołkami losowo rozłożonymi przed graczem (i z offsetami dla uv).
 * 
 * Zarządzanie geometrią: Metoda `UpdateMesh()` przypisuje dane wierzchołków, trójkątów i UV do komponentu `MeshFilter`.
 * 
 * Efekt wizualny: Komponent korzysta z PlaneCamera.t i ustawia efekt pozycyjny bezpośrednio na widoku gracza,
 * co nadaje wrażenie immersji podczas szybkiego ruchu.
 * 
 * Interakcja z innymi komponentami: Komponent korzysta z danych o prędkości gracza z obiektu klasy `PlaneBody`.
 */

public class Speed : MonoBehaviour {
    /// <summary>
    /// The offset runs from 0 to 2 and is passed to the shader as `_SpeedY`, so the streaks scroll
    /// faster at higher throttle.
    /// </summary>
    private float offset = 0;
    private Renderer r;
    private Vector3[] vertices;
    private int[] triangles;
    private Vector2[] uv;
    private int dropsCount = 50;

    public void Awake() {
        r = GetComponent<Renderer>();	
    }
	
    public void Start() {
        Init();
    }
	
    public void LateUpdate() {
        PlaneBody p = PlayerSquadron.GetPlaneBody();
        // At throttle 1.01 or below the effect is hidden, and the shader globals keep their last
        // values.
        if (p == null || p.GetTrottle() < 1.01f) {
            r.enabled = false;
            return;
        }
        r.enabled = true;

        // The mesh copies the camera pose every frame, so the streaks stay fixed in view.
        transform.position = PlaneCamera.t.position;
        transform.rotation = PlaneCamera.t.rotation;

        // While paused (timeScale 0) the offset freezes and the globals are not written.
        if (Time.timeScale > 0) {
            offset += Time.deltaTime * p.GetTrottle();
            // One subtraction wraps the value back into range, e.g. 1.9 + 0.3 = 2.2 becomes 0.2.
            if (offset > 2) {
                offset -= 2;
            }
			
            // The sign flips in back-cannon mode so the streaks scroll the other way.
            Shader.SetGlobalFloat("_SpeedY", offset * (PlaneSteering.IsInBackCannonsMode() ? -1 : 1));
            // This is at least 0.01 here, because lower throttle returned early.
            Shader.SetGlobalFloat("_SpeedA", p.GetTrottle() - 1);
        }
    }

    public void Init() {
        int ns = dropsCount;
        float randomXY = 50f;
        vertices = new Vector3[ns * 3];
        uv = new Vector2[ns * 3];
        triangles = new int[ns * 3];
        for (int i = 0; i < ns; i++) {
            float x = Random.Range(-randomXY, randomXY);
            float y = Random.Range(-randomXY, randomXY) / 2;
            // z lands between 200 and 300 ahead of the camera.
            float z = Random.Range(300f, 200f);
            int ii = i * 3;
            int jj = ii + 1;
            int kk = jj + 1;
            float o = 0.02f;
            vertices[ii] = new Vector3(x, y, z);
            // The two base vertices sit at z = 0 and are offset 2% perpendicular to (x, y). For x
            // = 50, y = 0 they are (50, 1, 0) and (50, -1, 0), giving a thin sliver.
            vertices[jj] = new Vector3(x - y * o, y + x * o, 0);
            vertices[kk] = new Vector3(x + y * o, y - x * o, 0);
            triangles[ii] = ii;
            triangles[jj] = jj;
            triangles[kk] = kk;

            // i % 3 picks one horizontal third of the texture. i % 5 shifts V in steps of 0.7,
            // from 0 to 2.8.
            float tileX = (i % 3) * 0.333f;
            float tileY = (i % 5) * 0.7f;

            uv[ii] = new Vector2(tileX + 0.15f, tileY + 1); 
            uv[jj] = new Vector2(tileX, tileY);
            uv[kk] = new Vector2(tileX + 0.333f, tileY);
        }

        UpdateMesh();
    }

    public void UpdateMesh() {
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf == null) {
            Debug.LogError("MeshFilter not found!");
            return;
        }

        // Each call gives the filter a fresh mesh; sharedMesh then returns that same instance.
        mf.mesh = new Mesh();
        Mesh mesh = mf.sharedMesh;
        if (mesh == null) {
            mesh = new Mesh();
        }

        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
}
