/*
 * Holds a ship's flight, naming and effect settings and sets up its runtime parts. Awake adds
 * input and weapon components, finds the booster and thruster children by name, and hides either
 * the hangar or the mission visuals depending on whether the player is in base. Outside base,
 * Start then moves every child under a new Roll node. ApplyUpgrades reads upgrade levels from the
 * player ship, so SetPlayerPlane must be called first. GetH and GetGroundH measure height over
 * terrain with downward raycasts against the ground layer.
 */
using UnityEngine;
using System.Collections;

public class ShipParams : MonoBehaviour
{
	public string myName = "tSpitfire";
	public int spaceSpeed = 150;
	public int jumpSpeed = 900;
	public int turnSpeed = 2;
	public int overdrive = 4;
	public bool militaryGrade = false;
	public float zoom = 12.0f;
	public bool canFlyInAtmosphere = false;
	public eFX explHit;
	public eFX explGround;

	[HideInInspector]
	public AIPilot aiPilot = null;
	
	[HideInInspector]
	public Weapons weapons = null;
	
	[HideInInspector]
	public ShipInputInterface sii = null;
	
	private PlayerShip playerPlane;
	public Hull hull = null;
	
	protected int cannonShootsThisStep = 0;
	
	
	public void Awake() {

		// These components are added, not looked up, so every Awake attaches a fresh
		// ShipInputInterface and Weapons.
		sii = gameObject.AddComponent<ShipInputInterface>();
		weapons = gameObject.AddComponent<Weapons>();

		aiPilot = GetComponent<AIPilot>();
		
		hull = GetComponent<Hull>();


		// Child names are compared exactly; if a name is absent, the matching field stays null and
		// the later SetActive calls are skipped.
		foreach(Transform child in transform) {
			if(child.gameObject.name == "_Booster") {
				engineBoost = child.gameObject;
			} else if(child.gameObject.name== "_TrusterTurnRight") {
				trusterToRight = child.gameObject;
			} else if(child.gameObject.name== "_TrusterTurnLeft") {
				trusterToLeft = child.gameObject;
			}
			
		}

		if(trusterToRight) {
			trusterToRight.SetActive(false);
		}
		if(trusterToLeft) {
			trusterToLeft.SetActive(false);
		}

		// On a mission the "_InHangar" children are hidden and an L_O_D_Fighter is added; in base
		// only the "_OnMission" children are hidden.
		if(!Player.IsInBase()) {
			foreach( Transform child in transform) {
				if(child.gameObject.name == "_InHangar") {
					child.gameObject.SetActive(false);
				}
			}
			gameObject.AddComponent<L_O_D_Fighter>();
		} else {
			foreach(Transform child in transform) {
				if(child.gameObject.name == "_OnMission") {
					child.gameObject.SetActive(false);
				}
			}
		}

		if(engineBoost)
			engineBoost.SetActive(false);
	}
	private float rollSpeed;
	private Transform rollNode;
	public IEnumerator Start()
	{
		// In base, no roll node is built and rollSpeed keeps its default of zero.
		if (Player.IsInBase()) {
			yield break;
		}
		// The children are copied into an array before any reparenting, because moving a child
		// under rollNode changes the transform's child list and indices.
		int childCount = transform.childCount;
		Transform[] child = new Transform[childCount];
		int i = childCount;
		while(i-->0) {
			child[i] = transform.GetChild(i);
		}
		{
			GameObject resNode = new GameObject();
			resNode.name = "Roll";
			rollNode = resNode.transform;
			rollNode.parent = transform;
			rollNode.localPosition = Vector3.zero;
			rollNode.localRotation = Quaternion.identity;
		}
		i = childCount;
		while(i-->0) {
			child[i].parent = rollNode;
		}
		// Waits one frame before computing rollSpeed.
		yield return null;
		
		// Example: turnSpeed 2 gives max(2, 9) = 9, while turnSpeed 1 fails the check below and
		// rollSpeed becomes 0.
		rollSpeed = Mathf.Max(this.turnSpeed, (float)9);
		if(this.turnSpeed < 2) {
			rollSpeed = 0f;
		}
	}
	
	public Texture2D GetPicture()
	{
		return Resources.Load("PLANE_PICTURES/" + gameObject.name.Replace("(Clone)","")) as Texture2D;
	}

	public void SetPlayerPlane(PlayerShip p)
	{
		playerPlane = p;
	}

	public PlayerShip GetPlayerPlane()
	{
		return playerPlane;
	}
	
	public void ApplyUpgrades()
	{
		if (hull == null) {
			hull = Hull.Get(transform);
		}
		if (hull == null) {
			return;
		}
		
		// Each HP upgrade level adds 20, so level 3 raises maxHP by 60; shield also gains 20 per
		// level, while cargo gains 1 per level.
		hull.maxHP += playerPlane.GetUpgrade(eShipParam.HP) * 20;
		
		EnergyShieldGenerator shield = GetComponent<EnergyShieldGenerator>();
		if (shield) {
			shield.maxCapacity += playerPlane.GetUpgrade(eShipParam.shield) * 20;
		}
		
		CargoHold hold = GetComponent<CargoHold>();
		if (hold) {
			hold.maxCapacity += playerPlane.GetUpgrade(eShipParam.cargo);
		}

		this.turnSpeed += playerPlane.GetUpgrade(eShipParam.speed_turn);

		this.overdrive += playerPlane.GetUpgrade(eShipParam.boost);
		
		// Each shootTime level extends plasma and laser shooting by 5 apiece (level 2 gives 10
		// each); each ion level adds 4 to the ion cannon.
		weapons.ExtendShootTime(eCannonType.plasmaGun, playerPlane.GetUpgrade(eShipParam.shootTime) * 5);
		weapons.ExtendShootTime(eCannonType.laserGun, playerPlane.GetUpgrade(eShipParam.shootTime) * 5);
		
		weapons.ExtendShootTime(eCannonType.ionCannon, playerPlane.GetUpgrade(eShipParam.ion) * 4);		
	}
	
	public string GetPlaneName()
	{
		return Trl.Get(myName);
	}
	
	public string GetPlaneNameShort()
	{
		// Uses the "_S" variant of the translation key when one exists, otherwise the full name.
		if(Trl.Has(myName+"_S")) {
			return Trl.Get(myName+"_S");
		}
		return Trl.Get(myName);
	}
	
	private GameObject engineBoost;
	private GameObject trusterToRight;
	private GameObject trusterToLeft;
	
	private float lastGetHTime = 0.0f;
	private float lastGetH;
	public void ResetGetH()
	{
		lastGetHTime = 0.0f;
	}
	/// <summary>
	/// Returns the cached height if the last measurement is under 0.1 seconds old; ResetGetH zeroes
	/// the timestamp so the next call measures again.
	/// </summary>
	public float GetH()
	{
		if (transform == null) {
			return 0;
		}
		
		if (Time.time - lastGetHTime < 0.1f) {
			return lastGetH;
		}
		lastGetHTime = Time.time;

		// Without terrain, or when the ray finds no ground within 2000 units, the height is
		// reported as 2000.
		if (!Location.HasTerrain()) {
			lastGetH = 2000;
			return 2000;
		}

		RaycastHit hit;
		if(Physics.Raycast(transform.position, -Vector3.up, out hit, 2000, Masks.groundLayerMask)) {
			lastGetH = transform.position.y - hit.point.y;
			return lastGetH;
		}
		lastGetH = 2000;
		return 2000;
	}
	
	public float GetGroundH(float front)
	{
		if (transform == null) {
			return 0;
		}
		
		if (!Location.HasTerrain()) {
			return -1000;
		}

		Vector3 a = transform.position;
		// The ray starts at y = 2001, shifted front units along the ship's forward axis, and is
		// cast 2000 units down; this returns -1000 without terrain and 0 when nothing is hit.
		a.y = 2001;
		
		RaycastHit hit;
		if(Physics.Raycast(a + transform.forward * front, -Vector3.up, out hit, 2000, Masks.groundLayerMask)) {
			return hit.point.y;
		}
		return 0;
	}
	
	///
	/// Return first find ShipParams ascends the tree structure looking for it at the parents
	///
	public static ShipParams GetShipParams(Transform parent)
	{
		// The search starts on the given transform itself and then climbs the parents until a
		// ShipParams is found or the root is passed, returning null in that case.
		ShipParams result = parent.gameObject.GetComponent<ShipParams>();
		parent = parent.parent;
		while (result == null && parent != null) {
			result = parent.gameObject.GetComponent<ShipParams>();
			parent = parent.parent;
		}
		return result;
	}
}
