/*
 * Controls a station's docking zone. After a start delay, Update waits until no dialogue, radio
 * message or living enemy blocks docking; it then shows the hangar, enables the trigger colliders
 * and stops the nearest PlaneBody up the hierarchy. When the player's plane enters the zone facing
 * inward, or AutoDock is called, DockNow records the dock, saves the squadron and player, plays a
 * docking radio line and loads the base scene. One static instance serves the static helpers;
 * Start may reassign it, or remove this component from enemy-party hulls after a few frames.
 */
using System.Collections;
using UnityEngine;

public class DockingTrigger : MonoBehaviour
{
    private float time;

    private bool isDockingAllowed;

    public GameObject hangar;

    public GameObject inBase;

    public Transform exitVector;

    public Transform dockedPosition;

    private static DockingTrigger instance;

    private bool enemiesAround;

    private bool isDockingInProgress;

    public bool landFromFrontOnly=true;
	
	private bool playStartRadio = true;

    private void OnEnable()
    {
        instance = this;
        GetComponent<Renderer>().enabled = false;
        // Colliders stay off until Update allows docking, so OnTriggerEnter cannot fire before
        // then.
        this.SetCollidersEnable(false);
        // Delay before the first docking check: 8 s when starting from the hangar, otherwise 1.5 s
        // with auto docking unlocked or 4 s without it.
        if (Mission.startFromHangar)
        {
            time = Time.time + 8f;
        }
        else
        {
            time = Time.time + ((!Player.HasAutoDockingUnlocked()) ? 4f : 1.5f);
        }
        isDockingAllowed = false;
        if ((bool)hangar)
        {
            hangar.SetActive(value: false);
        }
        if (exitVector == null)
        {
            // Without an assigned exit vector, the trigger's own transform serves as the exit
            // direction.
            exitVector = base.transform;
        }
        if (dockedPosition != null)
        {
            dockedPosition.gameObject.SetActive(value: false);
        }
        isDockingInProgress = false;
    }

    private IEnumerator Start()
    {
        // A trigger belonging to the fleet the player is docked at claims the static instance
        // immediately.
        if (Player.IsDockedToBase() && FleetID.GetFleetID(base.transform) == Player.GetDockFleetID())
        {
            instance = this;
        }
        yield return null;
        if (Player.IsInBase())
        {
            if ((bool)hangar)
            {
                hangar.SetActive(value: false);
            }
            if ((bool)inBase)
            {
                inBase.SetActive(value: true);
            }
            yield break;
        }
        if ((bool)hangar)
        {
            hangar.SetActive(value: false);
        }
        if ((bool)inBase)
        {
            inBase.SetActive(value: false);
        }
        // Four frames pass before the hull lookup; an enemy hull loses this component, and any
        // other case, including no hull, claims the instance.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        Hull hull = Hull.Get(base.transform);
        if ((bool)hull && hull.party == eParty.enemy)
        {
            Object.Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    public static void AutoDock()
    {
        // AutoDock does nothing without an instance, before docking is allowed, or while a dock is
        // already underway.
        if (!instance)
        {
            return;
        }
        if (!IsDockingAllowed())
        {
            return;
        }
        if (instance.isDockingInProgress)
        {
            return;
        }
        instance.DockNow();
    }

    public static Transform GetDockedPos()
    {
        if (!instance)
        {
            return null;
        }
        return instance.dockedPosition;
    }

    public static Transform GetExitVector()
    {
        if (instance == null)
        {
            return null;
        }
		// Asking for the exit vector suppresses this instance's first docking radio message.
		instance.playStartRadio = false;
        return instance.exitVector;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isDockingInProgress)
        {
            return;
        }
        PlaneBody planeBody = other.GetComponent<PlaneBody>();
        if (planeBody == null)
        {
            return;
        }
        // Only the body returned by PlayerSquadron.GetPlaneBody can trigger docking; other planes
        // are ignored.
        if (PlayerSquadron.GetPlaneBody() != planeBody)
        {
            return;
        }
        // The dot product of the two forward axes must be at most -0.3, so the plane must roughly
        // face against the trigger's forward. A head-on approach gives -1 and docks; a 90-degree
        // approach gives 0 and is ignored.
        if (landFromFrontOnly  && Vector3.Dot(base.transform.forward, planeBody.transform.forward) > -0.3f)
        {
            return;
        }
        DockNow();
    }

    private void DockNow()
    {
        if (isDockingInProgress)
        {
            return;
        }
        string fleetID = FleetID.GetFleetID(base.transform);
        Fleet fleetByID = FleetManager.GetFleetByID(fleetID);
        // With no fleet registered under this trigger's fleet ID, docking aborts and the
        // in-progress flag stays clear, so a later attempt can retry.
        if (fleetByID == null)
        {
            return;
        }
        // Set before saving and loading, so a repeated trigger entry or AutoDock during the
        // transition does nothing.
        isDockingInProgress = true;
        // The dock fleet, squadron ammo and HP, and fleet state are all updated before Player.Save
        // runs.
        Player.DockToFleetID(fleetID);
        PlayerSquadron.SaveAmmoAndHP();
        FleetManager.UpdateFleetsAfterBattle();
        DevLog.Log("Game: Dock->Save");
        Player.Save();
		
		Radio.Stop();
        if (fleetByID.GetNation() == eNation.player)
        {
			Radio.Message(eRadio.NPC_Docking_Start_Player_Station);
		}
		else
        {
			Radio.Message(eRadio.NPC_Docking_Start);
		}

        MUI_click_LoadScene_Fade.LoadScane("base", 1f, true);
        PlaneSteering.steeringEnabled = false;
        if (PlayerSquadron.GetPlaneBody() != null)
        {
            PlayerSquadron.GetPlaneBody().Stop();
        }
    }

    /// <summary>
    /// Deactivates the instance's object; if it is reactivated, OnEnable closes the zone again and
    /// restarts the delay.
    /// </summary>
    public static void ClearInstance()
    {
        if ((bool)instance)
        {
            instance.gameObject.SetActive(value: false);
        }
    }

    private void Update()
    {
        // Checks run only once per 1.37 s interval and stop once docking is allowed. Because time
        // is pushed forward before the early returns, every blocked check waits for the next
        // interval.
        if (time < Time.time && !isDockingAllowed)
        {
            time = Time.time + 1.37f;
            if (DialogueHolder.IsActive())
            {
                return;
            }
            if (Player.IsInBase())
            {
                return;
            }
            if (Radio.IsPlaying())
            {
                return;
            }
            if (!DockingPermission.CanDock())
            {
                return;
            }
            // Only the current instance speaks, and only once. It reports nearby enemies, or that
            // docking is possible, with separate lines for a squadron and a lone ship.
            if (playStartRadio && instance == this)
            {
				playStartRadio = false;
                enemiesAround = Mission.IsAnyEnemyAlive();
			   if (enemiesAround)
                {
                    Radio.Message(eRadio.NPC_Docking_Enemies);
                }
                else if (PlayerSquadron.GetShipsCount() > 1)
                {
                    Radio.Message(eRadio.NPC_Docking_Possible);
                }
                else
                {
                    Radio.Message(eRadio.NPC_Docking_Possible_Solo);
                }
            }
            if (Mission.IsAnyEnemyAlive())
            {
                return;
            }
            // If enemies were reported at first, their clearing is announced once before docking
            // opens.
            if (enemiesAround)
            {
                enemiesAround = false;
                Radio.Message(eRadio.NPC_Docking_Possible_No_Enemies);
            }
            isDockingAllowed = true;
            if ((bool)hangar)
            {
                hangar.SetActive(value: true);
            }
            SetCollidersEnable(b: true);
            // Walks from this object up through its parents and stops the first PlaneBody found.
            PlaneBody planeBody = base.gameObject.GetComponent<PlaneBody>();
            Transform parent = base.transform.parent;
            while (planeBody == null && parent != null)
            {
                planeBody = parent.gameObject.GetComponent<PlaneBody>();
                parent = parent.parent;
            }
            if (planeBody != null)
            {
                planeBody.Stop();
            }
        }
        // An active dialogue closes docking again; a later interval check reopens it once the
        // dialogue ends, without repeating the opening radio.
        if (isDockingAllowed && DialogueHolder.IsActive())
        {
            isDockingAllowed = false;
        }
    }

    private void SetCollidersEnable(bool b)
    {
        CapsuleCollider capsuleCollider = GetComponent<CapsuleCollider>();
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if ((bool)capsuleCollider)
        {
            capsuleCollider.enabled = b;
        }
        if ((bool)boxCollider)
        {
            boxCollider.enabled = b;
        }
    }

    private void LateUpdate()
    {
        if (isDockingAllowed)
        {
            RadarArrows.AddNearestHangar(base.transform);
        }
    }

    public static bool IsDockingAllowed()
    {
        if (instance == null)
        {
            return false;
        }
        return instance.isDockingAllowed;
    }
}
