using UnityEngine;

/**
 * Komponent implementuje symulację ruchu reflektora (spotlight turret).
 * Odpowiada za obrót lufy (`barrel`) w pionie (góra-dół) oraz wieży (`turret`) w poziomie (360°)
 * z losowym i płynnym ruchem.
 * 
 * W metodzie `Start()`, początkowe obroty:
 * 
 * -lufy: losowy kąt w przedziale od -80 do -40 stopni.
 * 
 * - wieży: losowy kąt od 0 do 360 stopni.
 * 
 * W metodzie `Update()`, co jakiś czas (5-15 sekund) są nadawane losowe prędkości obrotowe dla lufy (w pionie)
 * i wieży (w poziomie).
 * 
 * Wpływ zmiany kierunku (`dir`):
 * 
 * Jeśli lufa porusza się w dół i jej kąt jest mniejszy niż 290 stopni, wtedy kierunek ruchu zmienia się na przeciwny (`dir = 1`).
 * Jeśli lufa porusza się w górę i kąt jest większy niż 320 stopni, kierunek ruchu również zostaje zmieniony (`dir = -1`).
 * 
 * Obraca lufę i wieżę w przestrzeni za pomocą zadanych prędkości i czasu delta.
 */

public class SpotlightTurret : MonoBehaviour {
    public Transform turret;
    public Transform barrel;
    private Vector3 speedX;
    private Vector3 speedY;
    private float time;
    private float dir = 1;

    private void Start() {
        // The int overload excludes the max, so this gives -80 to -41. Unity reads these back as
        // 280 to 319 degrees.
        barrel.localEulerAngles = new Vector3(Random.Range(-80, -40), 0, 0);
        turret.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

        // Set one second in the past, so the first Update picks speeds at once.
        time = Time.time - 1;
        speedX = Vector3.zero;
        speedY = Vector3.zero;
    }

    // Update is called once per frame
    void Update() {
        if (time < Time.time) {
            // Int ranges exclude the max: the interval is 5–14 s, the yaw -50 to 49 deg/s, the
            // pitch 1–4 deg/s.
            time = Time.time + Random.Range(5, 15);
            speedY.y = Random.Range(-50, 50);
            speedX.x = Random.Range(1, 5);
        }

        // The comparisons use the 0–360 read-back angles, so the barrel swings between 290 and 320
        // (-70 and -40 degrees).
        if (dir < 0 && barrel.localEulerAngles.x < 290) {
            dir = 1;
        }
        else if (dir > 0 && barrel.localEulerAngles.x > 320) {
            dir = -1;
        }

        barrel.localEulerAngles += speedX * Time.deltaTime * dir;
        turret.localEulerAngles += speedY * Time.deltaTime;
    }
}
