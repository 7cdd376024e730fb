/*
 * Drives the jump planning panel. OnEnable takes the target fleet from JumpManager and the
 * squadron's fuel limit. Print turns the distance to that fleet and the jump-distance slider into
 * thrust time, flight time, fuel use and docking fee, lays out the labels, and moves the map
 * marker to where the fleet will be on arrival; Update reprints whenever the slider changes. Jump
 * runs TryJump, which asks for confirmations, burns fuel and hands off to JumpManager.Jump;
 * OnDisable saves the settings and hides the marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlightSettingsWindow : MonoBehaviour
{
    /// <summary>
    /// Widest gap allowed between a label and its value, before scaling by MUI_data.scale.
    /// </summary>
    public float value2labelMaxDist = 0.9f;
    public TextMesh thrustTimeLabel;
    public TextMesh thrustTimeValue;
    public TextMesh fuelLabel;
    public TextMesh fuelValue;
    public TextMesh flightTimeLabel;
    public TextMesh flightTimeValue;
    public TextMesh dockingFeeLabel;
    public TextMesh dockingFeeValue;
    public Color colorBadThrustTime;
    public Color colorBadFlightTime;
    /// <summary>
    /// Flight time is in hours, while thrust times are counted in 10-minute steps, six per hour.
    /// </summary>
    int flightTime = 1;
    int maxThrustTime = 1;

    private Fleet fleet;
    private float slider;
    private int thrustTime;
    private float distance;
    public Transform jumpPos;
    /// <summary>
    /// Originals are captured in Awake so each enable starts from the authored colours and
    /// positions, and the left shifts made in Print do not add up.
    /// </summary>
    Color colorThrustTimeValue_org;
    Color colorFlightTimeValue_org;
    Vector3 posThrustTime_org;
    Vector3 posFuel_org;
    Vector3 posFlightTime_org;
    Vector3 posDockingFeeTime_org;

    void Awake()
    {
        colorThrustTimeValue_org = thrustTimeValue.color;
        colorFlightTimeValue_org = flightTimeValue.color;
        posThrustTime_org = thrustTimeValue.transform.localPosition;
        posFuel_org = fuelValue.transform.localPosition;
        posFlightTime_org = flightTimeValue.transform.localPosition;
        posDockingFeeTime_org = dockingFeeValue.transform.localPosition;
    }

    void OnEnable()
    {
        fleet = JumpManager.GetFleet();
        
        maxThrustTime = GetMaxThrustTime();
        Print(true);
    }

    void OnDisable()
    {
        MUI_data.Save();
        jumpPos.gameObject.SetActive(false);
    }

    void Print(bool fromEnable)
    {
        // Stored before the null check so Update sees it as current and does not reprint every
        // frame when there is no fleet.
        slider = MUI_data.GetFloat(eSlider.distToJump);

        if (fleet == null)
            return;

        distance = (Player.spacePosition - fleet.GetPosition()).magnitude;

        // Worked example: distance 800 gives m = 2. Slider 0.5 then gives thrustTime 6 (1h 00m)
        // and flightTime round(24/6) = 4 hours, while slider 1 gives 12 steps and 2 hours. The
        // lower bound 1/(m*6) keeps at least one step of thrust.
        float m = Mathf.Max(1.0f, Mathf.Sqrt(distance / 200.0f));
        float f = Mathf.Max(1.0f / (m*6.0f), slider);

        thrustTime = Mathf.Max(1, (int)(f * m * 6.0f));
        flightTime = Mathf.RoundToInt(m * m * 6.0f / thrustTime);
        // Thrust is capped at the whole flight's length in steps.
        thrustTime = Mathf.Min(thrustTime, flightTime * 6);

        int fuelBurn = GetFuelBurn(thrustTime);

        int hTrust = thrustTime / 6;
        int mTrust = thrustTime % 6;

        int price = DockingPayment.GetPrice(flightTime);

        // Marks thrust longer than the most limited ship's fuel allows; TryJump refuses the jump
        // in that case.
        if (thrustTime > maxThrustTime)
        {
            thrustTimeValue.color = colorBadThrustTime;
        }
        else
        {
            thrustTimeValue.color = colorThrustTimeValue_org;
        }

        // mTrust counts 10-minute steps, so the appended '0' turns 3 into 30 minutes.
        thrustTimeValue.text = hTrust.ToString() + Trl.Get("tTimeValue_hour_letter") + " " + mTrust.ToString() + "0" + Trl.Get("tTimeValue_minute_letter");
        fuelValue.text = fuelBurn.ToString();
        flightTimeValue.text = flightTime.ToString() + Trl.Get("tTimeValue_hour_letter");
        // These are the same conditions under which TryJump asks the player to confirm the
        // pirate-intercept risk.
        if(flightTime >= 15 && Player.IsCargoShipInFlyingShips() && !Pirates.WasIntercepted() && Pirates.GetInterceptChance(MUI_data.GetFloat(eSlider.distToJump)) > 0)
        {
            flightTimeValue.color = colorBadFlightTime;
            flightTimeValue.text += "!";
        }
        else
        {
            flightTimeValue.color = colorFlightTimeValue_org;
        }
        if (price > 0)
        {
            dockingFeeLabel.gameObject.SetActive(true);
            dockingFeeValue.gameObject.SetActive(true);
            dockingFeeValue.text = price.ToString() + Trl.credits_letter;
        }
        else
        {
            dockingFeeLabel.gameObject.SetActive(false);
            dockingFeeValue.gameObject.SetActive(false);
        }

        // Layout runs only on enable: the labels are translated and recalculated through
        // SendMessage, then each value is pulled left toward its label.
        if (fromEnable)
        {
            thrustTimeValue.transform.localPosition = posThrustTime_org;
            fuelValue.transform.localPosition = posFuel_org;
            flightTimeValue.transform.localPosition = posFlightTime_org;
            dockingFeeValue.transform.localPosition = posDockingFeeTime_org;

            thrustTimeLabel.gameObject.SendMessage("TranslateTextIfNotTranslated");
            thrustTimeLabel.gameObject.SendMessage("Calculate");
            fuelLabel.gameObject.SendMessage("TranslateTextIfNotTranslated");
            fuelLabel.gameObject.SendMessage("Calculate");
            flightTimeLabel.gameObject.SendMessage("TranslateTextIfNotTranslated");
            flightTimeLabel.gameObject.SendMessage("Calculate");
            if (dockingFeeLabel.gameObject.activeSelf)
            {
                dockingFeeLabel.gameObject.SendMessage("TranslateTextIfNotTranslated");
                dockingFeeLabel.gameObject.SendMessage("Calculate");
            }

            float limit = value2labelMaxDist * MUI_data.scale;

            Bounds b1 = thrustTimeLabel.GetComponent<Renderer>().bounds;
            Bounds b2 = thrustTimeValue.GetComponent<Renderer>().bounds;
            float dist1 = b2.min.x - b1.max.x;

            Bounds b3 = fuelLabel.GetComponent<Renderer>().bounds;
            Bounds b4 = fuelValue.GetComponent<Renderer>().bounds;
            float dist2 = b4.min.x - b3.max.x;

            // If both gaps in a row pair exceed the limit, both values move left by the smaller
            // excess so they stay aligned. For example, gaps 1.5 and 1.2 with a limit of 0.9 move
            // both by 0.3.
            if (dist1 > limit && dist2 > limit)
            {
                float move = Mathf.Min(dist1, dist2) - limit;
                Vector3 v = thrustTimeValue.transform.position;
                v.x -= move;
                thrustTimeValue.transform.position = v;
                v = fuelValue.transform.position;
                v.x -= move;
                fuelValue.transform.position = v;
            }

            b1 = flightTimeLabel.GetComponent<Renderer>().bounds;
            b2 = flightTimeValue.GetComponent<Renderer>().bounds;
            dist1 = b2.min.x - b1.max.x;
            if (dockingFeeLabel.gameObject.activeSelf)
            {
                b3 = dockingFeeLabel.GetComponent<Renderer>().bounds;
                b4 = dockingFeeValue.GetComponent<Renderer>().bounds;
                dist2 = b4.min.x - b3.max.x;

                if (dist1 > limit && dist2 > limit)
                {
                    float move = Mathf.Min(dist1, dist2) - limit;
                    Vector3 v = flightTimeValue.transform.position;
                    v.x -= move;
                    flightTimeValue.transform.position = v;
                    v = dockingFeeValue.transform.position;
                    v.x -= move;
                    dockingFeeValue.transform.position = v;
                }
            }
            else
            {
                // With the fee hidden, the flight time value moves alone, by its own excess.
                if (dist1 > limit)
                {
                    float move = dist1 - limit;
                    Vector3 v = flightTimeValue.transform.position;
                    v.x -= move;
                    flightTimeValue.transform.position = v;
                }
            }
        }

        FleetsPaths.Update(flightTime);
        jumpPos.gameObject.SetActive(true);
        // Places the marker at the target fleet's predicted position after flightTime, converted
        // to map coordinates.
        jumpPos.localPosition = SpaceMap.Space2Map(fleet.GetPositionInTime(flightTime, 0));
    }

    /// <summary>
    /// Returns the smallest thrust time any player ship's tank allows with its current missing
    /// fuel. 20000 is the ceiling when no ship qualifies and the result is at least 1, but with no
    /// squadron it is 0, so any thrust counts as too long.
    /// </summary>
    int GetMaxThrustTime()
    {
        PlaneBody[] planes = PlayerSquadron.GetPlanes();
        if (planes == null)
            return 0;

        int maxThrustTime = 20000;

        foreach (PlaneBody pb in planes)
        {
            if (pb == null)
                continue;

            FuelTank fuelTank = pb.GetComponent<FuelTank>();
            if (fuelTank == null)
                continue;

            PlayerShip ps = pb.GetPlayerPlane();
            if (ps != null)
            {
                maxThrustTime = Mathf.Min(maxThrustTime, fuelTank.GetMaxTrustTime(ps.missingFuel));
            }
        }

        return Mathf.Max(1, maxThrustTime);
    }

    void Update()
    {
        if (slider != MUI_data.GetFloat(eSlider.distToJump))
        {
            Print(false);

        }
    }

    /// <summary>
    /// Ignored while a dialog is shown, so repeated presses cannot start overlapping attempts.
    /// </summary>
    public void Jump()
    {
        if (Dialogue.IsVisible())
            return;

        StartCoroutine(TryJump());
    }

    /// <summary>
    /// Checks, in order, enough fuel, pirate-intercept risk and interceptors in the mission. Each
    /// dialog is waited out frame by frame, and a 'no' ends the attempt; fuel is burned only after
    /// all checks pass.
    /// </summary>
    IEnumerator TryJump()
    {
        if (thrustTime > maxThrustTime)
        {
            Dialogue.Show("tD_NotEnougtFuel");
            while (Dialogue.IsVisible())
                yield return null;
            yield break;
        }

        if (flightTime >= 15 && Player.IsCargoShipInFlyingShips() && !Pirates.WasIntercepted())
        {
            int p = Pirates.GetInterceptChance(MUI_data.GetFloat(eSlider.distToJump));
            if (p > 0)
            {
                Dialogue.ShowYesNo(Trl.GetFormat("tD_WarningInterceptPossible", "<color=white>" + p.ToString() + "%</color>"), "", "");
                while (Dialogue.IsVisible())
                    yield return null;
                if (!Dialogue.result)
                    yield break;
            }
        }

        if(Mission.AreInterceptorsPresent())
        {
            Dialogue.ShowYesNo("tD_JumpOutEnemyQuestion", "", "");
            while (Dialogue.IsVisible())
                yield return null;
            if (!Dialogue.result)
                yield break;

            // Leaving with enemies present costs random damage to the flying ships.
            PlayerSquadron.RandomDamageAllFlyingShips();
        }

        BurnFuel();
        DockingTrigger.ClearInstance();
        Radio.Stop();
        // Jumps shorter than 1500 are excluded from pirate interception.
        if (distance < 1500.0f)
        {
            Pirates.DontIntercept();
        }

        JumpManager.Jump(Player.currentStarSystemID, flightTime);
    }

    /// <summary>
    /// Passes 0 as the current missing fuel, whereas BurnFuel passes each ship's real missingFuel
    /// and stores the result.
    /// </summary>
    int GetFuelBurn(int thrustTime)
    {
        int fuelBurn = 0;
        PlaneBody[] planes = PlayerSquadron.GetPlanes();

        if (planes == null)
            return 0;


        foreach (PlaneBody pb in planes)
        {
            if (pb == null)
                continue;

            FuelTank fuelTank = pb.GetComponent<FuelTank>();
            if (fuelTank == null)
                continue;

            PlayerShip playerPlane = pb.GetPlayerPlane();
            if (playerPlane == null)
                continue;

            fuelBurn += fuelTank.GetMissingFuelAfterTrust(thrustTime, 0);
        }

        return fuelBurn;
    }

    /// <summary>
    /// Applies the thrustTime from the last Print to every player ship that has a fuel tank.
    /// </summary>
    void BurnFuel()
    {
        PlaneBody[] planes = PlayerSquadron.GetPlanes();
        if (planes == null)
            return;

        foreach (PlaneBody pb in planes)
        {
            if (pb == null)
                continue;

            FuelTank fuelTank = pb.GetComponent<FuelTank>();
            if (fuelTank == null)
                continue;

            PlayerShip playerPlane = pb.GetPlayerPlane();
            if (playerPlane == null)
                continue;

            playerPlane.missingFuel = fuelTank.GetMissingFuelAfterTrust(thrustTime, playerPlane.missingFuel);
        }
    }


}
