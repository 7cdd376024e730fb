/*
 * Flies one ship each frame. It reads joystick and throttle from the attached ShipInputInterface,
 * steers pitch, heading and a separate roll child, and moves the transform forward at a speed that
 * eases toward a throttle-scaled maximum. Awake adds the input and weapons components, finds the
 * booster and truster children and builds engine-heat copies. Start runs only off base: it hooks
 * the hull's death and hit callbacks and reparents the children under a new "Roll" node that
 * Rotate then tilts. Update avoids obstacles with raycasts ahead, and crashes the player's ship
 * when auto-avoid is off; after the hull reports death, FallDown replaces Rotate until Bum spawns
 * the explosion and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlaneBody : MonoBehaviour
{
    public string myName = "tSpitfire";
    public string myClass = "";
    public eShipType shipType;

    /// <summary>
    /// Copied into maxSpeed in Awake, so this is the top speed before ApplyUpgrades adds to
    /// maxSpeed.
    /// </summary>
    public int spaceSpeed = 150;
    [HideInInspector]
    public int maxSpeed = 100;
    /// <summary>
    /// Scales pitch, heading and truster turning in Rotate; in Start a value of 1 also switches
    /// roll off.
    /// </summary>
    public int turnSpeed = 2; //1-3
    float rollSpeed = 7;
    [HideInInspector]
    public float climbAngle = 30;
    float climbAngleAI = 30;
    public int overdrive = 4;

    public int shootTime = 5;
    public float zoom = 12;
    public float zoomBase = 12;
    public Transform mainBone;
    /// <summary>
    /// Rotate uses the _player pair for the player's ship and this pair for all others, blocking
    /// further climb or dive beyond them.
    /// </summary>
    public static readonly float maxH = 1000;
    public static readonly float minH = -700;
    public static readonly float maxH_player = 1200;
    public static readonly float minH_player = -900;
    public int decalsNum = 0;//number of useds decals
    GameObject engineBoost;
    GameObject trusterToRight;
    GameObject trusterToLeft;
    Vector2 joystick = Vector2.zero;
    Vector2 avoidJoystick = Vector2.zero;
    /// <summary>
    /// trottle chases newTrottle, and Update pulls newTrottle back toward 1 every frame, so a
    /// throttle request lasts only while input keeps sending it.
    /// </summary>
    float trottle = 1;
    float newTrottle = 1;
    Vector3 lastCollisionNormal = Vector3.up;
    bool avoidCollisions = true;
    /// <summary>
    /// Blend weight that grows while an obstacle is ahead and decays otherwise; Update lerps the
    /// joystick toward -avoidJoystick by it.
    /// </summary>
    float avoidMul = 0;
    public eFX explHit;
    public eFX explGround;
    [HideInInspector]
    public PlaneSmoke smoke;
    [HideInInspector]
    public float speed;
    float roll;
    [HideInInspector]
    public float pitch;
    [HideInInspector]
    public float heading;
    AudioSource audios;
    bool dead;
    PlayerShip playerPlane;
    Hull hull;
    public bool initLOD = false;
    [HideInInspector]
    public Weapons weapons;
    [HideInInspector]
    public ShipInputInterface sii;
    bool landing;
    [HideInInspector]
    public Transform rollNode;

    /// <summary>
    /// Time and value of the last real GetH raycast, reused for 0.1 s.
    /// </summary>
    float lastGetHTime;
    float lastGetH;

    /// <summary>
    /// Next game time at which the player's tree collision is tested.
    /// </summary>
    float timeTree;

    /// <summary>
    /// Sideways truster drift, kept near the range -1..1, which turns the heading and shifts
    /// rollNode forward in Rotate.
    /// </summary>
    float trustersSpeed = 0;
    float deadTime;
    bool dontFlyWhenDead;
	/// <summary>
	/// Set when the first "_Engines" node is found, so FindEngines merges only that one.
	/// </summary>
	bool firstEngineParentMerge;

	public void Awake()
    {
        // Created here on every ship; Update, Rotate and ApplyUpgrades use sii and weapons without
        // null checks.
        sii = gameObject.AddComponent<ShipInputInterface>();
        weapons = gameObject.AddComponent<Weapons>();
        // The missing-smoke warning appears only for ship types ordered before b17 in eShipType.
        if (smoke == null)
            if (shipType < eShipType.b17)
                Debug.LogWarning(myName + " smoke slot not attached, ship will not show smoke");
        audios = GetComponent<AudioSource>();
        if (audios)
        {
            audios.Stop();
            audios.volume = 0;
        }
        maxSpeed = spaceSpeed;
        // The inspector value of climbAngle is replaced by 70, and the AI variant is capped at 35.
        climbAngle = 70;
        climbAngleAI = Mathf.Min(climbAngle, 35);
        // Children are matched by exact name; if two share a name, the later one wins.
        foreach (Transform child in transform)
        {
            if (child.gameObject.name == "_Booster")
                engineBoost = child.gameObject;
            else
            if (child.gameObject.name == "_TrusterTurnRight")
                trusterToRight = child.gameObject;
            else
            if (child.gameObject.name == "_TrusterTurnLeft")
                trusterToLeft = child.gameObject;
        }

		//merge engines and add engine heat
		if (shipType != eShipType.station)
		{
			// Searches the whole hierarchy for "_Engines"; stations skip this step.
			FindEngines(transform);
			if (!firstEngineParentMerge)
				Debug.LogWarning("Cannot find _Engines in ship " + gameObject, gameObject);
		}

		//hide
		if (trusterToRight)
            trusterToRight.SetActive(false);
        if (trusterToLeft)
            trusterToLeft.SetActive(false);

        // In base the "_OnMission" children are hidden; on a mission the "_InHangar" children are
        // hidden.
        if (Player.IsInBase())
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject.name == "_OnMission")
                    child.gameObject.SetActive(false);
            }
        } else
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject.name == "_InHangar")
                    child.gameObject.SetActive(false);
            }
        }

        if (initLOD)
        {
            gameObject.AddComponent<L_O_D_Fighter>().SetCloseLOD();
        }

        // Kept hidden until Update shows it on friendly ships whose throttle exceeds 1.01.
        if(engineBoost)
            engineBoost.SetActive(false);
    }

    public void Stop()
    {
        // For friendly ships, Update then only slows down, levels the nose and glides, skipping
        // input and collision checks.
        landing = true;
    }

    public IEnumerator Start()
    {
        // In base there are no hull callbacks and no Roll node, which matches Update returning
        // early in base.
        if (Player.IsInBase())
            yield break;

        hull = GetComponent<Hull>();
        hull.SetDestroyCallback(new Hull.Delegate(CallbackDie));
        hull.SetHitCallback(new Hull.Delegate(CallbackHit));
        // Destruction is left to Dead and Bum instead of the hull.
        hull.destroyOnDead = false;

        //all childs to roll node
        int n = transform.childCount;
        // Children are collected first because reparenting them inside the loop would shift the
        // GetChild indices.
        Transform[] objs = new Transform[n];
        for (int i = n; i-- > 0;)
        {
            objs[i] = transform.GetChild(i);
        }
        // The Roll node is created after collecting, so it is never moved under itself.
        GameObject ab = new GameObject();
        ab.name = "Roll";
        rollNode = ab.transform;
        rollNode.parent = transform;
        rollNode.localPosition = Vector3.zero;
        rollNode.localRotation = Quaternion.identity;
        for (int i = n; i-- > 0;)
        {
            objs[i].parent = this.rollNode;
        }

        speed = 0;
        yield return null;

        // Any turnSpeed of 9 or less gives rollSpeed 9, for example 3 gives 9, and turnSpeed 1
        // then turns roll off with 0.
        rollSpeed = Mathf.Clamp((float)turnSpeed, 9, 12);
        if (turnSpeed == 1)
            rollSpeed = 0;
    }

    public void CallbackDie()
    {
        StartCoroutine(Dead());
    }

    public void CallbackHit()
    {
        // On each hit, smoke starts once the hull damage exceeds 0.6.
        if(hull.GetDamage() > 0.6f)
            ActivateSmoke();
        // Only the player's ship shakes the camera and notifies the controller.
        if(sii.controlledBy == ShipInputInterface.eContolledBy.player)
        {
            PlaneCamera.Shake(8);
            ControllerInput.OnPlaneHit();
        }
    }

    public Texture2D GetPicture()
    {
        // Strips "(Clone)" so instantiated copies load the picture named after their prefab.
        return Resources.Load("PLANE_PICTURES/" + gameObject.name.Replace("(Clone)", "")) as Texture2D;
    }

    public void SetPlayerPlane(PlayerShip p)
    {
        playerPlane = p;
        AIPilot ai = GetComponent<AIPilot>();
        if (ai != null)
            ai.SetPlayerPlane(p);
    }

    public PlayerShip GetPlayerPlane()
    {
        return playerPlane;
    }

    public void ApplyUpgrades()
    {
        // Falls back to Hull.Get when Start has not set hull yet; playerPlane must already be set
        // through SetPlayerPlane.
        if (hull == null)
            hull = Hull.Get(transform);
        if (hull == null)
            return;
        // Bonuses are added to the current values, so each call stacks again; for example, 3 HP
        // levels add 60 maxHP.
        hull.maxHP += playerPlane.GetUpgrade(eShipParam.HP) * 20;
        EnergyShieldGenerator esg = GetComponent<EnergyShieldGenerator>();
        if (esg)
            esg.maxCapacity += playerPlane.GetUpgrade(eShipParam.shield) * 20;
        CargoHold ch = GetComponent<CargoHold>();
        if (ch)
            ch.maxCapacity += playerPlane.GetUpgrade(eShipParam.cargo);
        maxSpeed += playerPlane.GetUpgrade(eShipParam.speed_battle) * 10;
        turnSpeed += playerPlane.GetUpgrade(eShipParam.speed_turn);
        overdrive += playerPlane.GetUpgrade(eShipParam.boost);
        weapons.ExtendShootTime(eCannonType.plasmaGun, playerPlane.GetUpgrade(eShipParam.shootTime) * 5);
        weapons.ExtendShootTime(eCannonType.laserGun, playerPlane.GetUpgrade(eShipParam.shootTime) * 5);
        weapons.ExtendShootTime(eCannonType.ionCannon, playerPlane.GetUpgrade(eShipParam.ion) * 4);
    }

    public float GetZoome()
    {
        // Zoom grows only above throttle 2: at throttle 1.5 the factor is 1, at throttle 3 it is
        // 2.
        return zoom * Mathf.Max(1, trottle - 1);
    }

    public string GetPlaneName()
    {
        // An empty myClass gives the name alone; otherwise class and name appear on two lines.
        if (myClass != "")
            return Trl.Get(myClass) + "\n" + Trl.Get(myName);
        return Trl.Get(myName);
    }

    public string GetPlaneNameShort()
    {
        // Uses the "_S" translation key when one exists, else the full name.
        if (Trl.Has(myName + "_S"))
            return Trl.Get(myName + "_S");
        return GetPlaneName();
    }

    public void SetHeading(float h)
    {
        this.heading = h;
    }

    public void ResetGetH()
    {
        // Forces the next GetH call to raycast again.
        lastGetHTime = 0;
    }

    public float GetH()
    {
        if (transform == null)
            return 0;
        if (Time.time - lastGetHTime < 0.1f)
            return lastGetH;
        lastGetHTime = Time.time;
		// Without terrain, 2000 is returned, the same value as a ray that misses, meaning far
		// above ground.
		if(!Location.HasTerrain()) 
		{
			lastGetH = 2000;
			return 2000;
		}
        RaycastHit hit;
        hit = new RaycastHit();
        // Height above ground under the ship; for example y 300 over ground at 50 gives 250.
        if (Physics.Raycast(transform.position, -Vector3.up, out hit, 2000, Masks.groundLayerMask))
        {
            lastGetH = transform.position.y - hit.point.y;
            return lastGetH;
        }
        lastGetH = 2000;
        return 2000;
    }

    public float GetGroundH(float front) //ground height ahead, terrain only
    {
        if (transform == null)
            return 0;
		// Returns -1000 without terrain, and 0 when the ray finds nothing.
		if(!Location.HasTerrain()) 
			return -1000;
		Vector3 pos = transform.position;
		// The ray starts at y 2001 and reaches 2000 down, so it covers ground from 2001 down to 1;
		// lower ground counts as a miss.
		pos.y = 2001;
		RaycastHit hit;
        hit = new RaycastHit();
        if (Physics.Raycast(pos + transform.forward * front, -Vector3.up, out hit, 2000, Masks.groundLayerMask))
        {
            return hit.point.y;
        }
        return 0;
    }

    public float GetPitch()
    {
        return pitch;
    }

    public float GetTrottle()
    {
        return trottle;
    }

    /// <summary>
    /// The right truster shows while steering left (joystick.x &lt; 0) and the left one while
    /// steering right, only when b is true.
    /// </summary>
    void Trusters(bool b)
    {
        if (trusterToRight)
            trusterToRight.SetActive(b && joystick.x < 0);
        if (trusterToLeft)
            trusterToLeft.SetActive(b && joystick.x > 0);
    }

    public void DisableColissionCheck()
    {
        avoidCollisions = false;
    }

    bool IsAutoAvoiding()
    {
        // The player's ship avoids only with the autoAvoid option or an open dialogue; other ships
        // always avoid.
        if (this == PlayerSquadron.GetPlaneBody())
            return MUI_data.Get(eCheck.autoAvoid) || Dialogue.IsVisible();
        return true;
    }

    public void Update()
    {
        if (Player.IsInBase() || (shipType == eShipType.station))
            return;

        // Published before this frame's speed change and move.
        sii.vSpeed = transform.forward * speed;

        // The booster and landing glide apply only to friendly ships.
        if(hull && hull.party == eParty.friend)
        {
            if(engineBoost)
            {
                engineBoost.SetActive(trottle > 1.01f);
                if (trottle > 1.01f)
                {
                    // Booster length follows the excess throttle; for example, throttle 1.5 gives
                    // a z scale of 0.6.
                    Vector3 s = new Vector3(1, 1, 0.1f + (trottle - 1));
                    engineBoost.transform.localScale = s;
                }
            }
            if (landing)
            {
                // Speed loses its own fraction per second, and pitch is steered toward level
                // (pitch 25 gives stick y -1).
                speed -= speed * Time.deltaTime;
                joystick = new Vector2(0, -pitch / 25);
                Rotate();
                transform.position += transform.forward * speed * Time.deltaTime;
                return;
            }
        }
        
        ReadJoystickAndTrottleFromSII();

        if(sii.controlledBy == ShipInputInterface.eContolledBy.player)
            Trusters(sii.trusters);

        if (Time.deltaTime > 0 && hull)
            {
            //crash when not auto avoiding
            if(avoidCollisions)
            {
                // Only the player's ship without auto-avoid can crash. The ray covers three frames
                // of travel, and any hit other than itself kills the hull, explodes in the air and
                // destroys the ship through Bum.
                if ( !IsAutoAvoiding())
                    if(this == PlayerSquadron.GetPlaneBody())
                        {
                        RaycastHit hitLength;
                        hitLength = new RaycastHit();
                        Vector3 position = transform.position;
                        if (!dead && Physics.Raycast(position, transform.forward, out hitLength, speed*3 * Time.deltaTime, Masks.hullGroundLayerMask) && hitLength.transform != null && hitLength.transform.gameObject != gameObject)
                        {
                            hull.Kill();
                            dontFlyWhenDead = true;
                            Bum(null, false);
                            if (smoke != null)
                                smoke.HideNow();
                            smoke = null;
                            speed = 0;
                            return;
                        }
                    }
            }
            if (avoidCollisions)
            {
                if (IsAutoAvoiding())
                {
                    RaycastHit hitLength;
                    hitLength = new RaycastHit();
                    Vector3 position = transform.position;
                    // The ray covers about two seconds of travel at the current speed, since speed
                    // is in units per second.
                    if (!dead && Physics.Raycast(position, transform.forward, out hitLength, speed * 2, Masks.hullGroundLayerMask) && hitLength.transform != null && hitLength.transform.gameObject != gameObject)
                    {
                        float length = Vector3.Magnitude(transform.position - hitLength.point);
                        if (this == PlayerSquadron.GetPlaneBody())
                        {
                            // Within 50 units the aim computer lets go.
                            if (length < 50)
                                AimComputer.Disengage();
                            //fly up down
                            float testLength = speed * 2;

                            if (!Physics.Raycast(position, transform.forward + transform.up, testLength, Masks.hullGroundLayerMask))
                            {
                                lastCollisionNormal = transform.up;
                            }
                            else if (!Physics.Raycast(position, transform.forward - transform.up, testLength, Masks.hullGroundLayerMask))
                            {
                                lastCollisionNormal = -transform.up;
                            }
                            else if (!Physics.Raycast(position, transform.forward + transform.right, testLength, Masks.hullGroundLayerMask))
                            {
                                lastCollisionNormal = transform.right;
                            }
                            else if (!Physics.Raycast(position, transform.forward - transform.right, testLength, Masks.hullGroundLayerMask))
                            {
                                lastCollisionNormal = -transform.right;
                            }
                        }
                        else
                            lastCollisionNormal = hitLength.normal;

                        // Closer than three frames of travel, the ship is turned to face the
                        // surface normal with random jitter of ±30°, its roll is zeroed and it
                        // stops. The player's ship takes speed times head-on damage, for example
                        // 100 at speed 100 straight into a wall.
                        if (length < speed * Time.deltaTime * 3)
                        {
                            if (!dead && this == PlayerSquadron.GetPlaneBody())
                                gameObject.SendMessage("HitNoArmor", speed * Mathf.Abs(Vector3.Dot(hitLength.normal, transform.forward)));

                            transform.rotation = Quaternion.LookRotation(hitLength.normal);
                            transform.Rotate(new Vector3(UnityEngine.Random.Range(-30, 30), UnityEngine.Random.Range(-30, 30), 0));
                            Vector3 vvv = transform.localEulerAngles;
                            vvv.z = 0;
                            transform.localEulerAngles = vvv;
                            pitch = vvv.z;
                            heading = vvv.y;
                            speed = 0;
                        }
                        // The escape normal expressed on the ship's right and up axes; the
                        // joystick later blends toward its negative.
                        avoidJoystick.x = Vector3.Dot(lastCollisionNormal, transform.right);
                        avoidJoystick.y = Vector3.Dot(lastCollisionNormal, transform.up);
                        if (avoidMul < 1 && speed > 0)
                        {
                            // Rises faster the nearer the obstacle; at speed 100 and length 50 it
                            // grows by 4.5 per second, at length 200 by 0.
                            avoidMul += Time.deltaTime * 3 * ((speed * 2 - length) / speed);
                        }
                    }
                    else
                    {
                        if (avoidMul > 0)
                        {
                            // Decays by 1 per second once the way is clear.
                            avoidMul -= Time.deltaTime;
                        }
                    }
                }
            }

            if(!dead && this == PlayerSquadron.GetPlaneBody()) //only player check tree collisions
                if(timeTree < Time.time)
                {
                    // Tested at most every 0.3 s; each tree hit costs 5 through HitNoArmor.
                    timeTree = Time.time + 0.3f;
                    if(TreeCollision.Check(transform.position))
                    {
                        gameObject.SendMessage("HitNoArmor", 5);
                        SoundManager.Play(eSoundFX.gun_hit, gameObject);
                    }
                }
        }

        //move joystick
        if(avoidMul > 0)
        {
            // Lerp clamps its weight, so avoidMul at 1 or above replaces the stick input entirely.
            joystick = Vector3.Lerp(joystick, -avoidJoystick, avoidMul);
        }

        if (!dead)
        {
            Rotate();
        } else
            if (FallDown())
                return;

        // Speed settles where speed equals maxSpeed*trottle; for example max 100, throttle 1 and
        // speed 50 gain 100-25=75 per second.
        speed += (maxSpeed * trottle - (speed * speed) / (maxSpeed * trottle)) * Time.deltaTime;

        // Never drops below 20, even after the stop on impact above.
        speed = Mathf.Max(speed, 20);
        trottle += Time.deltaTime * (newTrottle - trottle) * 2;
        // newTrottle relaxes toward 1 at rate 2 while trottle chases it at the same rate.
        newTrottle += Time.deltaTime * (1 - newTrottle) * 2;

        float moveMul = speed;
        transform.position += transform.forward * moveMul * Time.deltaTime;

    }

    public void Rotate()
    {
        float v0 = joystick.x;
        float v1 = joystick.y;
        // The stick is consumed here, so input must be supplied again every frame.
        joystick = Vector2.zero;


        // Above the ceiling, negative stick and negative pitch (nose up in Unity's x angle) are
        // removed: climb input is zeroed and pitch eases toward 0.
        if (transform.position.y > (this == PlayerSquadron.GetPlaneBody() ? maxH_player : maxH))
        {
            //too high
            if (v1 < 0)
                v1 = 0;
            if (pitch < 0)
                pitch -= pitch / 45 * Time.deltaTime * turnSpeed * 2;
        }
        else if (transform.position.y < (this == PlayerSquadron.GetPlaneBody() ? minH_player : minH))
        {
            //too low
            if (v1 > 0)
                v1 = 0;
            // Below the floor, nose-down pitch eases back toward 0 the same way.
            if (pitch > 0)
                pitch -= pitch / 45 * Time.deltaTime * turnSpeed * 2;
        }

        //pitch
        pitch += v1 * Time.deltaTime * turnSpeed * 8;

        //clamp
        pitch = Mathf.Clamp(pitch, -70, 70);

        //roll
        float diffRoll = roll - Mathf.Clamp(v0, -1f, 1f) * rollSpeed * 5;
        // Roll eases toward the clamped stick times rollSpeed*5; for example, rollSpeed 9 and full
        // stick target 45.
        roll -= diffRoll * Time.deltaTime * rollSpeed * 0.2f;

        //heading
        heading += (-v0) * Time.deltaTime * turnSpeed * 5;
        // Roll stays out of the transform's angles; the visible bank comes only from rollNode.
        transform.localEulerAngles = new Vector3(pitch, heading, 0);

        //trusters
        if (sii.trusters)
        {
            // Trusters build drift toward the side of v0's sign, up to about 1. The flag is
            // cleared, so it must be set each frame; otherwise the drift decays by 0.5 per second.
            if (Mathf.Abs(trustersSpeed) < 1)
            {
                trustersSpeed += Mathf.Sign(v0) * Time.deltaTime * 1f;
            }
            sii.trusters = false;
        }
        else
        {
            if (Mathf.Abs(trustersSpeed) > 0.01f)
            {
                trustersSpeed -= Mathf.Sign(trustersSpeed) * Time.deltaTime * 0.5f;
            }
        }

        heading -= Time.deltaTime * trustersSpeed * turnSpeed * 6;
        float zOffset = 25;
        // Drift moves rollNode forward by up to 25 units.
        rollNode.transform.localPosition = new Vector3(0f, 0f, zOffset) * Mathf.Abs(trustersSpeed);
        // The visual bank combines roll and drift, clamped to ±60 degrees.
        rollNode.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(roll * rollSpeed * 1.3f / 12f - trustersSpeed * rollSpeed * 3, -60, 60));
    }

    public bool FallDown()
    {
        if (!dead)
            return false;
        if (dontFlyWhenDead)
            return true;
        // After 3 s of falling, the ship explodes in the air.
        if (Time.time > deadTime + 3)
        {
            Bum(null, false);
            return true;
        }
        // Ground within two frames of travel ahead triggers the ground explosion.
        if (Physics.Raycast(transform.position, transform.forward, speed * 2 * Time.deltaTime, Masks.groundLayerMask))
        {
            Bum(null, true);
            return true;
        }
        // The nose drops toward 70 and the ship spins when turnSpeed exceeds 1; here roll goes
        // straight into the transform's angles.
        if (pitch < 70)
            pitch += Time.deltaTime * turnSpeed;
        if (turnSpeed > 1)
            roll += Time.deltaTime * turnSpeed * 20;
        transform.localEulerAngles = new Vector3(pitch, heading, roll);
        return false;
    }

    public void Bum(Collider hit, bool onGround)
    {
        if (smoke != null)
            smoke.Detatch();

        if (!onGround)
        {
            FX_Effect effect = FX_Effect.Get(explHit, transform.position);
        }
        else
        {
            // Below y 5 counts as water, and the splash is placed at y 0.
            if (transform.position.y < 5)
            {
                Vector3 p = transform.position;
                p.y = 0;
                FX_Effect.Get(eFX.waterBigExplosion, p);
            } else
            {
                if (explGround != eFX.nothing)
                {
                    FX_Effect.Get(explGround, transform.position);
                }
            }
        }

        audios = null;
        // The ship is destroyed here, so callers return right after Bum.
        Destroy(gameObject);
    }

    void ReadJoystickAndTrottleFromSII()
    {
        //all funcs called before drone update
        joystick = sii.joystick;
        //dont fly straight down
        {
            // Pitch over 60 blocks further nose-down input, and pitch below -climbAngle blocks
            // further climbing.
            if(pitch > 60 && joystick.y > 0)
                joystick.y = 0;
            if (pitch < -climbAngle && joystick.y < 0)
                joystick.y = 0;
        }

        newTrottle = sii.trottle;
        // Reset after reading, so a throttle request is one-shot unless sent again.
        sii.trottle = 1;
        joystick.x += sii.turn;
        // The extra turn input fades by the frame's fraction each frame.
        sii.turn = Mathf.Lerp(sii.turn, 0, Time.deltaTime);
    }

    public void ActivateSmoke()
    {
        if (smoke != null)
        {
            smoke.Smoke1();
        }
    }

    public bool IsAlive()
    {
        return !dead;
    }

    public IEnumerator Dead()
    {
        // A second death call does nothing.
        if (dead)
            yield break;
        if (explHit != eFX.nothing)
        {
            FX_Effect effect = FX_Effect.Get(explHit, transform.position, speed * transform.forward);
            effect.Rotate(transform);
        }
        if (smoke != null)
        {
            smoke.Smoke2();
        }
        dead = true;
        deadTime = Time.time;
        // When SetupWreck returns true the ship is removed at once; otherwise it keeps falling
        // under FallDown.
        if (PlaneDestroyed.SetupWreck(this))
            Destroy(gameObject);
    }

    void FindEngines(Transform _t)
    {
        // Recursion stops at an "_Engines" node, and only the first such node is merged.
        foreach (Transform childTransform in _t)
        {
            if (childTransform.gameObject.name == "_Engines")
            {
				if (!firstEngineParentMerge)
				{
					MergeMesh mergeMesh = childTransform.gameObject.AddComponent<MergeMesh>();
					mergeMesh.maxObjectsToMerge = 32;
					mergeMesh.mergeOnStart = false;
					mergeMesh.vertexColors = false;
					firstEngineParentMerge = true;

					int n = 0;
					for(int i=0;i< childTransform.childCount; i++)
					{
						if (CreateEngineHeat(childTransform.GetChild(i).gameObject)) n++;
					}
					if (n>0)
					{
						mergeMesh.MergeMeshNow();
					}
					else
					{
						Debug.LogWarning("Found _Engines but no engines inside in " + gameObject, gameObject);
					}
				}
			}
			else
            {
                FindEngines(childTransform);
            }
        }
    }

    bool CreateEngineHeat(GameObject engine)
    {
        MeshRenderer mr = engine.GetComponent<MeshRenderer>();
        if(mr == null)
            return false;
        if(mr.sharedMaterial == null)
            return false;
        // Only meshes whose shared material uses the "Custom/Engine_animated" shader get a heat
        // copy.
        if (mr.sharedMaterial.shader.name != "Custom/Engine_animated")
            return false;
        // The copy is placed beside the original, doubled in scale, with a heat material derived
        // from the original's.
        GameObject newObj = Instantiate(engine, engine.transform.parent);
        newObj.transform.localScale *= 2;
        mr = newObj.GetComponent<MeshRenderer>();
        mr.sharedMaterial = EngineHeatMaterial.Get(mr.sharedMaterial);
        return true;
    }

    /// <summary>
    /// Checks this object first, then ancestors, and returns the nearest PlaneBody or null.
    /// </summary>
    public static PlaneBody GetPlaneBody(Transform parent)
    {
        PlaneBody p = parent.gameObject.GetComponent<PlaneBody>();
        parent = parent.parent;
        while(p == null && parent != null)
        {
            p = parent.gameObject.GetComponent<PlaneBody>();
            parent = parent.parent;
        }
        return p;
    }

    public bool IsInterceptor()
    {
        return shipType == eShipType.interceptor;
    }

    public string GetShipTypeName()
    {
        // The translation key is "tShipType_" plus the enum name.
        return Trl.Get("tShipType_" + shipType.ToString());
    }

    public static string GetShipTypeName(eShipType shipType)
    {
        return Trl.Get("tShipType_" + shipType.ToString());
    }
}
