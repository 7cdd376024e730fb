/*
 * Keeps static track of the player's squadron: a fixed-size array of planes filled by AddPlane,
 * and the one plane currently flown. SetPlane switches to a plane by handing the old one to AI
 * control and pointing the camera, crosshair and UI at the new one. SelectNextShip and GetNextShip
 * choose which slot to fly next, skipping empty, dead and jumped-out ships. The counting, damage
 * and save helpers walk the same array. Awake resets that static state each time an instance
 * wakes, and the component also pauses the game while the Steam overlay is open.
 */
using System;
using UnityEngine;

public class PlayerSquadron : MonoBehaviour
{
    public void Awake()
    {
        // Static state outlives the scene, so it is reset here. AddPlane rebuilds planes, and
        // missionStart makes the first SetPlane afterwards skip MovePlaneToSavePosition.
        planes = null;
        missionStart = true;
        // Unsubscribed in OnDestroy so a destroyed instance is not left on the static event.
        SteamManager.overlayActivated += OnSteamOverlayActivated;
    }

    private void OnDestroy()
    {
        SteamManager.overlayActivated -= OnSteamOverlayActivated;
    }

    public void Start()
    {
        this.countPlanesTime = Time.time + 2f;
    }

    private void OnSteamOverlayActivated(bool pause)
    {
        // Saves the current time scale before freezing it. A value of -1 in
        // timeScaleBeforeSteamOverlay means nothing is saved, so a close event without a saved
        // value leaves the time scale alone, and a saved value is restored only once.
        if (pause)
        {
            this.timeScaleBeforeSteamOverlay = Time.timeScale;
            PauseManager.SetTimeScale(0f);
        }
        else if (timeScaleBeforeSteamOverlay >= 0.0)
        {
            PauseManager.SetTimeScale(this.timeScaleBeforeSteamOverlay);
            this.timeScaleBeforeSteamOverlay = -1f;
        }
    }

    public static PlaneBody GetPlaneBody()
    {
        return plane;
    }

    public static Hull GetPlayerShipHull()
    {
        return playerShipHull;
    }

    public static EnergyShieldGenerator GetEnergyShieldGenerator()
    {
        return energyShieldGenerator;
    }

    public static Vector3 Pos()
    {
        // Returns the zero vector when no plane has been set yet.
        if (plane == null)
	{
            return Vector3.zero;
	}
        return plane.transform.position;
    }

    public static void SetPlane(PlaneBody p)
    {
        // Null is ignored so the current plane stays in control. Any previous plane is handed back
        // to AI before the new one takes the player's input.
        if (p == null)
	{
            return;
	}
        if (plane)
        {
            plane.sii.controlledBy = ShipInputInterface.eContolledBy.ai;
        }
        plane = p;
        plane.sii.controlledBy = ShipInputInterface.eContolledBy.player;
        L_O_D_Fighter componentInChildren = plane.GetComponent<L_O_D_Fighter>();
        if (componentInChildren != null)
        {
            componentInChildren.SetCloseLOD();
        }
        playerShipHull = Hull.Get(p.transform);
        energyShieldGenerator = p.GetComponent<EnergyShieldGenerator>();
        // Only planes taken over later in the mission are moved clear of obstacles; the first
        // plane after Awake keeps its spawn position.
        if (!missionStart)
	{
            MovePlaneToSavePosition(p.transform);
	}
        missionStart = false;
        // Camera, crosshair, acceleration and UI are all re-pointed at the new plane. Player is
        // then told which plane is the default, and SelectNextShip prefers that plane when none is
        // set.
        PlaneCamera.SetTarget(p.rollNode.transform, p.zoom);
        Crosshair.Setup(plane, eCrosshairType.forward);
        PlaneCamera.LookForward();
        Accelerate.Reset();
        PlaneSteering.UpdateUIStatic(plane, true);
        PlaneSteering.UpdateAmmoTextsStatic();
        Player.SetDefaultPlane(p.GetPlayerPlane());
    }

    public static PlaneBody[] GetPlanes()
    {
        return planes;
    }

    public static void AddPlane(PlaneBody p)
    {
        // The array is created once with Player.GetPlanesCount() slots. Each call fills the first
        // empty slot, and when every slot is taken the plane is not stored.
        if (planes == null)
        {
            planes = new PlaneBody[Player.GetPlanesCount()];
        }
        for (int i = 0; i < planes.Length; i++)
        {
            if (planes[i] == null)
            {
                planes[i] = p;
                return;
            }
        }
    }

    public static bool IsPlayer(Hull h)
    {
        if (planes == null)
	{
            return false;
	}
        // Matches by the PlaneBody on the hull's object, so a hull without one never counts as a
        // player ship.
        PlaneBody component = h.gameObject.GetComponent<PlaneBody>();
        if (component == null)
	{
            return false;
	}
        foreach (PlaneBody planeBody in planes)
        {
            if (planeBody == component)
	    {
                return true;
	    }
        }
        return false;
    }

    public static bool IsCurrentPlayerShip(Hull h)
    {
        if (plane == null)
	{
            return false;
	}
        // Looks the hull up again from the current plane rather than reading playerShipHull.
        Hull hull = Hull.Get(plane.transform);
        return hull == h;
    }

    public static int GetMaxDamagePercent()
    {
        if (planes == null)
	{
            return 0;
	}
        // Takes the largest GetDamage over planes that have a Hull, scales it by 100 and
        // truncates, so damages of 0.2 and 0.456 give 45; a missing array gives 0.
        float maxDamage = 0f;
        for (int i = 0; i < planes.Length; i++)
        {
            if (!(planes[i] == null))
	    {
                Hull hull = planes[i].GetComponent<Hull>();
                if (!(hull == null))
	        {
                    maxDamage = Mathf.Max(maxDamage, hull.GetDamage());
	        }
	    }
        }
        return (int)(maxDamage * 100f);
    }

    public static void DestroyPlayerShip()
    {
        // Needs SetPlane to have run first, since playerShipHull is only set there.
        GetPlayerShipHull().HitNoArmor(1E+06f);
    }

    public static void SaveAmmoAndHP()
    {
        if (planes == null)
	{
            return;
	}
        for (int i = 0; i < planes.Length; i++)
        {
            // Only planes with both a Hull and a player plane record are saved.
            if (planes[i] != null && (planes[i].GetComponent<Hull>()) != null && planes[i].GetPlayerPlane() != null)
	    {
                planes[i].GetPlayerPlane().Save_Ammo_HP_Hardpoints(planes[i]);
	    }
        }
    }

    public static void DamageAllFlyingShips(int damagePercent)
    {
        if (planes == null)
	{
            return;
	}
        for (int i = 0; i < planes.Length; i++)
        {
            if (!(planes[i] == null))
	    {
                Hull hull = planes[i].GetComponent<Hull>();
                if (!(hull == null))
	        {
                    hull.ApplyDamagePercent(damagePercent);
	        }
	    }
        }
    }

    public static void RandomDamageAllFlyingShips()
    {
        if (planes == null)
	{
            return;
	}
        for (int i = 0; i < planes.Length; i++)
        {
            if (!(planes[i] == null))
	    {
                Hull hull = planes[i].GetComponent<Hull>();
                if (!(hull == null))
	        {
                    // Random.Range with int bounds excludes the upper one, so each ship takes
                    // between 0 and 29 percent.
                    hull.ApplyDamagePercent(UnityEngine.Random.Range(0, 30));
	        }
	    }
        }
    }

    public static int GetShipsCount()
    {
        int count = 0;
        if (planes == null)
	{
            return 0;
	}
        for (int i = 0; i < planes.Length; i++)
        {
            if (planes[i] != null)
	    {
                count++;
	    }
        }
        return count;
    }

    public static int GetShipsCount(out string text)
    {
        int count = 0;
        int presentCount = 0;
        text = "0";
        if (planes == null)
	{
            return 0;
	}
        for (int i = 0; i < planes.Length; i++)
        {
            if (planes[i] != null)
	    {
                count++;
                if (!IsJumpedOut(planes[i].transform))
	        {
                    presentCount++;
	        }
	    }
        }
        // Jumped-out ships count toward the total but not toward those present. The text is "3"
        // when all three are present and "2/3" when one has jumped out.
        if (count == presentCount)
        {
            text = count.ToString() ?? "";
        }
        else
	{
            text = presentCount.ToString() + "/" + count.ToString();
	}
        return count;
    }

    public static bool IsJumpedOut(Transform t)
    {
        // Jumped-out ships are recognised only by position: a z beyond 9999.
        return t.position.z > 9999f;
    }

    public static void SelectNextShip(bool next = true)
    {
        if (planes == null)
	{
            return;
	}
        PlaneBody planeBody = null;
        // With no current plane, the first present ship whose player plane is Player's default
        // wins. Failing that, the first present ship in the array is kept as a fallback.
        if (plane == null)
        {
            int i = 0;
            while (i < planes.Length)
            {
                if (planes[i] != null && !IsJumpedOut(planes[i].transform))
	        {
                    if (planes[i].GetPlayerPlane() != null && planes[i].GetPlayerPlane() == Player.GetDefaultPlane())
		    {
                        planeBody = planes[i];
                        break;
		    }
                    if (planeBody == null)
		    {
                        planeBody = planes[i];
		    }
	        }
                i++;
            }
        }
        // Also reached whenever a plane is already flown, so the choice then steps from that plane
        // through GetNextShip.
        if (planeBody == null)
	{
            planeBody = PlayerSquadron.GetNextShip(next);
	}
        // Skipping SetPlane for the plane already flown avoids resetting camera and UI for no
        // change.
        if (planeBody != null && planeBody != plane)
        {
            PlayerSquadron.SetPlane(planeBody);
        }
    }

    private static PlaneBody GetNextShip(bool next = true)
    {
        PlaneBody planeBody = null;
        int i;
        // If the current plane is not in the array, i ends at planes.Length. The wrap below then
        // turns that into slot 0 going forward, or the last slot going back.
        for (i = 0; i < planes.Length; i++)
        {
            if (planes[i] == plane)
            {
                break;
            }
        }
        if (next)
        {
            if (i >= planes.Length - 1)
	    {
                i = 0;
	    }
            else
	    {
                i++;
	    }
        }
        else if (i == 0)
	{
            i = planes.Length - 1;
	}
        else
	{
            i--;
	}
        // Scans every slot once from the stepped index, wrapping around. With 4 slots and the
        // current plane at 3, forward checks 0, 1, 2 and then 3, so the current plane is tried
        // last and is returned only if no other ship is alive and present.
        for (int j = 0; j < planes.Length; j++)
        {
            int shipIndex;
            if (next)
	    {
                shipIndex = i + j;
                if (shipIndex >= planes.Length)
	        {
                    shipIndex -= planes.Length;
	        }
	    }
            else
	    {
                shipIndex = i - j;
                if (shipIndex < 0)
	        {
                    shipIndex += planes.Length;
	        }
	    }
            if (planes[shipIndex] != null && planes[shipIndex].IsAlive() && !IsJumpedOut(planes[shipIndex].transform))
	    {
                planeBody = planes[shipIndex];
                break;
	    }
        }
        // Null is returned after the log when no ship qualifies, and SelectNextShip then leaves
        // the current plane as it is.
        if (planeBody == null)
	{
            Debug.LogError("Ship not found");
	}
        return planeBody;
    }

    private static void MovePlaneToSavePosition(Transform t)
    {
        RaycastHit hitInfo = default(RaycastHit);
        int attempts = 0;
        // Keeps stepping the plane 600 units back along its heading while either of two casts
        // finds hull or ground. The first is a 50-radius sphere cast ahead within 600; the second
        // is a cast back from 600 ahead that hits something other than the plane itself.
        while (Physics.SphereCast(t.position, 50f, t.forward, out hitInfo, 600f, Masks.hullGroundLayerMask) || (Physics.SphereCast(t.position + 600f * t.forward, 50f, -t.forward, out hitInfo, 600f, Masks.hullGroundLayerMask) && hitInfo.transform != t))
        {
            // If the path behind is clear at radius 80, one last step back is taken and the search
            // ends. Otherwise the plane steps back and retries, giving up after eleven steps.
            if (!Physics.SphereCast(t.position, 80f, -t.forward, out hitInfo, 600f, Masks.hullGroundLayerMask))
            {
                t.position += t.forward * -600f;
                return;
            }
            t.position += t.forward * -600f;
            attempts++;
            if (attempts > 10)
	    {
                break;
	    }
        }
    }

    /// <summary>
    /// The plane the player is currently flying; null until SetPlane first runs.
    /// </summary>
    private static PlaneBody plane;

    private static Hull playerShipHull;

    private static EnergyShieldGenerator energyShieldGenerator;

    private const float COUNT_PLANES_TIME = 1.33f;

    private float countPlanesTime;

    /// <summary>
    /// Squadron slots; null until the first AddPlane after Awake, and may contain null gaps.
    /// </summary>
    private static PlaneBody[] planes;

    private static bool missionStart = true;

    /// <summary>
    /// Time scale saved when the Steam overlay opened; a negative value means none is saved.
    /// </summary>
    private float timeScaleBeforeSteamOverlay = -1f;
}
