/*
 * Spawns units of one prefab in waves around this object, laid out by a formation table, and
 * tracks how many remain. StartSquadron resets the counters and starts CheckNextWave. That loop
 * polls every 3 seconds and runs Deploy whenever no unit of the current wave is alive, until
 * countStart units have been spawned. Each spawned object is configured through SendMessage. The
 * planes array holds the current wave and is what the counting methods and Eliminate read.
 */
using UnityEngine;

/** Generuje i zarządza eskadrami wrogów, przyjaciół i neutralnych na mapie.
 * Wysyła kolejne fale jednostek w zadanej formacji, gdy poprzednia fala zostanie zniszczona,
 * i udostępnia liczniki jednostek eskadry.
 */

public class Squadron : MonoBehaviour {
    public eParty party = eParty.enemy;
    public eNation nation;
    public GameObject prefab;
    public int countStart = 3;
    /// <summary>
    /// Units still to be spawned; Refresh resets it to countStart, and each Instantiate lowers it
    /// by one.
    /// </summary>
    private int count = 3;
    public int waveSize = 3;
    public eFormation formation;
    public Vector3 spread = new Vector3(40, 0, 60);
    public bool randomXY = false;
    public bool randomR = false;
    public bool onRoad = false;
    public bool deployImmediately = false;
    public bool isStation = false;
    public eRadio radioMsg = eRadio.none;
    public bool ace = false;
    public string fleetID;
    public int model;
    /// <summary>
    /// Holds the current wave and is sized waveSize. Later waves overwrite the same slots, and null
    /// means nothing has spawned since Refresh.
    /// </summary>
    private GameObject[] planes;
    private Coroutine startSquadron;

    /// <summary>
    /// One int array for each eFormation value, read as (x, y) pairs. x is multiplied by spread.x
    /// along right, and y by spread.z along forward.
    /// </summary>
    public static int[][] aFormation = new int[][] {
        new int[] {						// Line Abreast (default for squadrons)
            0, 0, 
            1, 0, -1, 0, 
            2, 0, -2, 0, 
            3, 0, -3, 0, 
            4, 0, -4, 0, 
            5, 0, -5, 0, 
            6, 0, -6, 0
        }, 
        new int[] {						// Column
            0, 0, 
            0, -1, 
            0, -2, 
            0, -3, 
            0, -4, 
            0, -5, 
            0, -6, 
            0, -7,
            0, -8, 
            0, -9, 
            0, -10
        }, 
        new int[] {						// Diagonal
            0, 0, 
            1, -1, 
            -1, -1,
            2, -2, 
            -2, -2,
            3, -3, 
            -3, -3, 
            4, -4, 
            -4, -4, 
            5, -5, 
            -5, -5
        }, 
        new int[] {						// Vanguard
            0, 0, 
            1, 0, 
            0, 1, 
            1, 1, 
            -1, 0, 
            -1, 1, 
            0, 2,
            1, 2, 
            -1, 2, 
            0, 3, 
            1, 3, 
            -1, 3
        }
    };
	
    public void Refresh() {
        count = countStart;
        planes = null;
    }
	
    public void StartSquadron() {
        Refresh();
        Renderer r = GetComponent<Renderer>();
        if (r != null) {
            r.enabled = false;
        }
        // Stopping the earlier polling coroutine keeps a restart from leaving two loops that
        // deploy waves.
        if (startSquadron != null) {
            StopCoroutine(startSquadron);
        }
        startSquadron = StartCoroutine(CheckNextWave());
		
        if (deployImmediately) {
            StartCoroutine(Deploy());
        }
    }

    public System.Collections.IEnumerator CheckNextWave() {
        while (count > 0) {
            yield return new WaitForSeconds(3);
            if (GetFlyingCount() < 1) {
                // Yielding Deploy makes the loop wait until the whole wave has spawned before it
                // polls again.
                yield return Deploy();
            }
        }
    }
	
    private System.Collections.IEnumerator Deploy() {
        if (count < 1) {
            yield break;
        }
        // Only the first wave after Refresh allocates the array, and every later wave plays the
        // radio message.
        if (planes == null) {
            planes = new GameObject[waveSize];
        }
        else if (radioMsg != eRadio.none) {
            Radio.Message(radioMsg);
        }
        Fleet.currentShipModel = model;
        for (int i = 0; i < waveSize && count > 0; i++) {
            int formationX = 0;
            int formationY = 0;
            int rowIndex = i;
            // Slots past the end of the table reuse its last pair and shift both x and y by
            // i*2+1-(Length-1). For Column (22 ints), slot 11 adds 2 to the pair (0,-10), giving
            // (2,-8), and slot 12 gives (4,-6).
            if (i * 2 + 1 >= aFormation[(int)formation].Length) {	//for large fleets we will setup escorts in multiply rows
                formationY += i * 2 + 1 - (aFormation[(int)formation].Length - 1);
                formationX += i * 2 + 1 - (aFormation[(int)formation].Length - 1);
                rowIndex = aFormation[(int)formation].Length / 2 - 1;
            }
            formationY += aFormation[(int)formation][rowIndex * 2 + 1];
            formationX += aFormation[(int)formation][rowIndex * 2];
            
            // The vertical position of each unit is randomized within ±spread.y.
            planes[i] = Instantiate(
                prefab,
                transform.position
				+ Vector3.up * Random.Range(-1.0f, 1.0f) * spread.y
				+ transform.forward * formationY * spread.z
				+ transform.right * formationX * spread.x, 
                transform.rotation);
            if (fleetID != "") {
                planes[i].SendMessage("SetFleetID", fleetID, SendMessageOptions.DontRequireReceiver);
            }

            planes[i].SendMessage("SetParty", party, SendMessageOptions.DontRequireReceiver);
            planes[i].SendMessage("SetNationColor", FleetColor.GetNation(fleetID, nation), SendMessageOptions.DontRequireReceiver);
            planes[i].SendMessage("SetHeading", transform.eulerAngles.y, SendMessageOptions.DontRequireReceiver);
            if (ace) {
                planes[i].SendMessage("SetAce");
            }
            if (onRoad == false) {
                planes[i].SendMessage("DestroyRoadVechicle", SendMessageOptions.DontRequireReceiver);
            }
            if (randomXY) {
                planes[i].transform.position += new Vector3(Random.Range(-0.5f, 0.5f) * spread.x, 0, Random.Range(-0.5f, 0.5f) * spread.z);
            }
            if (randomR) {
                planes[i].transform.Rotate(0, Random.Range(0, 36) * 10, 0);
            }
			
            // The loop stops mid-wave once count reaches zero, so the last wave can be smaller
            // than waveSize.
            count--;
            yield return new WaitForSeconds(Random.Range(0.02f, 0.1f));
        }
    }

    public int GetFlyingCount() {
        if (planes == null) {
            return 0;
        }
        int n = 0;
        // Destroyed objects compare equal to null in Unity and are skipped, while objects without
        // a PlaneBody count as flying.
        foreach (GameObject plane in planes) {
            if (plane != null) {
                PlaneBody pb = plane.GetComponent<PlaneBody>();
                if (pb == null || pb.IsAlive()) {
                    n++;
                }
            }
        }

        return n;
    }

    public int GetStartCount() {
        return countStart;
    }

    public int GetCount() {
        // Units not yet spawned plus those alive now.
        return count + GetFlyingCount();
    }

    public int GetInterceptorsCount() {
        // Only the prefab is checked, so either all units of the squadron count as interceptors or
        // none do.
        if (prefab == null) return 0;
        PlaneBody pb = prefab.GetComponent<PlaneBody>();
        if (pb == null) return 0;
        if (!pb.IsInterceptor()) return 0;
        return GetCount();
    }
	
    public void Eliminate() {
        if (planes == null) {
            return;
        }
        for (int i = planes.Length - 1; i >= 0; i--) {
            if (planes[i] == null) continue;
            Hull h = planes[i].GetComponent<Hull>();
            if (h == null) continue;
            h.HitNoArmor(float.MaxValue); //float.MaxValue - niszczy maksymalnie
        }
    }
}
