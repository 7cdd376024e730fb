/*
 * Keeps the hit points of one damageable object and carries it from alive to destroyed. Awake
 * registers it in the shared HullManager registry and sets HP from maxHP, and both Bum and
 * OnDestroy take it out again. Damage enters through Hit, which subtracts armor and raises radio
 * warnings for the player's ship, then passes to HitNoArmor. HitNoArmor applies the testing
 * overrides, runs the hit callback and calls Bum once HP falls below 1. Bum plays the radio
 * message, effect, wreck and destroy callbacks, then either sinks the object with FallDown or
 * destroys it.
 */
using UnityEngine;
using System.Collections;

public class Hull : MonoBehaviour 
{
	public eParty party = eParty.enemy;
	public eHull type;
	public string myName;
	public int maxHP = 100;
	public bool immune = false;
	public eRadarType radarType;
	public bool destroyOnDead = true;
	public int armor = 0;
	public eFX expl;
	public GameObject destroyedObject;
	public bool hideWreck = false;
	public bool fallDownBuilding = false;
	public bool scaleDestroyed = false;

	public eRadio radioOnDestroyed;

	public float centerUpOffset = 0f;
	[HideInInspector] public bool isObjective = false;
	[HideInInspector] public bool isPlayerShip = false;


	/// <summary>
	/// Current hit points. Awake overwrites this with maxHP, and IncreaseMaxHP raises both values
	/// by the same amount so they stay in step.
	/// </summary>
	int HP = 100;
	/// <summary>
	/// Counts the AI pilots registered through AddAttacker and RemoveAttacker.
	/// HullManager.GetEnemyHullForAI adds twice this count to its score, so targets that already
	/// have attackers are chosen less often.
	/// </summary>
	[HideInInspector] int attackersCnt = 0;

	public delegate void Delegate();
	Delegate hitCallback;
	Delegate destroyCallback;

	public void Awake()
	{
		// The name is translated once here. If it is still null, GetName later falls back to a
		// translated key built from the hull type.
		if(myName != null)
			myName = Trl.Get(myName);

		HullManager.Add(this);

		if(hideWreck && destroyedObject != null)
		{
			destroyedObject.SetActive(false);
		}

		HP = maxHP;
	}

	public bool IsCapitalShip()
	{
		return (this.type == eHull.capital_ship);
	}

	public bool IsSmallShip()
	{
		return (this.type == eHull.smallShip);
	}

	public bool IsShipSystem()
	{
		return (this.type == eHull.ship_system);
	}

	public void Kill()
	{
		// Adding five to the current HP makes the subtraction leave HP at -5, so Bum runs. Armor
		// is bypassed, but immune hulls and the testing immortal mode still block this.
		HitNoArmor (HP + 5);
	}

	public void OnEnable()
	{
	}

	

	public void OnDestroy()
	{
		HullManager.Remove (this);
	}

	public void SetObjective(bool b)
	{
		isObjective = b;
	}

	public void SetParty(eParty p)
	{
		party = p;
	}

	public float GetDamage()
	{
		// Returns the fraction of health lost. For example, maxHP 200 and HP 50 gives 1 - 0.25 =
		// 0.75.
		return 1f - (HP * 1f / maxHP);
	}

	public int GetHP()
	{
		return Mathf.Min (HP, maxHP);
	}

	public float GetHPForRadar()
	{
		// The divisor is at least 160, so small hulls show a shorter bar. HP 80 of maxHP 100 gives
		// 0.5 here instead of 0.8.
		return HP * 1f / Mathf.Max(160, maxHP);
	}

	public void RepairHull()
	{
		HP = maxHP;
	}

	public void SetHP(int i)
	{
		HP = Mathf.Min(i, maxHP);
	}

	public void ApplyDamagePercent(int p)
	{
		// Integer division truncates, and the floor of 1 keeps the hull alive. For example, HP 10
		// with p 95 gives 10*5/100 = 0, which is raised to 1.
		HP = Mathf.Max(1, (HP * (100 - p) / 100));
	}

	public void IncreaseMaxHP(int i)
	{
		HP += i;
		maxHP += i;
	}

	/// <summary>
	/// Runs as a coroutine, so radar registration happens five frames after Start begins rather
	/// than in the first frame.
	/// </summary>
	public IEnumerator Start()
	{
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		this.AddToRadar ();
	}

	public void AddToRadar()
	{
		if(radarType == eRadarType.no_radar)
			return;

		// Radar types at or below no_radar are skipped, and nothing is added while the player is
		// in base.
		if(radarType <= eRadarType.no_radar || Player.IsInBase())
			return;

		// sub systems only appear on radar for enemies
		if (type == eHull.ship_system && party != eParty.enemy)
			return;
		
		// The radar position is lifted along the object's local up axis by centerUpOffset.
		Radar.Add(transform, party, radarType, transform.position + transform.up * centerUpOffset);
	}

	public void AddAttacker(AIPilot p)
	{
		attackersCnt++;
	}

	public void RemoveAttacker(AIPilot p)
	{
		attackersCnt--;
	}

	public int GetAttackersCnt()
	{
		return attackersCnt;
	}

	public bool IsOnGround()
	{
		return type != eHull.smallShip && type != eHull.ship_system;
	}

	public bool IsAlive()
	{
		return HP > 0;
	}

	public void Hit(float dam)
	{
		// Armor is subtracted first, but damage never drops below 1. For example, 10 damage
		// against armor 15 still deals 1.
		dam = Mathf.Max(1f, dam - armor);

		if (immune || HP < 1) return;

		if (isPlayerShip)
		{
			// HP above one fifth of maxHP triggers the normal hit call, as with HP 30 of 100 (150
			// > 100). HP of 20 or less triggers the critical call.
			if(HP*5 > maxHP)
				RadioHelper.HitPlayer();
			else
				RadioHelper.HitPlayerCritical();
		}

		if(dam > 0f)
			gameObject.SendMessage("WasHit", SendMessageOptions.DontRequireReceiver);
		HitNoArmor(dam);
	}

	public void HitNoArmor(float dam)
	{
		// In the testing immortal mode, friendly hulls take no damage. In superStrong mode, every
		// enemy hit deals at least 300.
		if(party == eParty.friend && TestingHelper.instance != null && TestingHelper.instance.immortal)
			return;

		if(party == eParty.enemy && TestingHelper.instance != null && TestingHelper.instance.superStrong)
			dam = Mathf.Max(dam, 300);

		if (immune || HP < 1 || dam < 1f) return;
		// The cast truncates the result, so HP 10 minus 2.5 damage leaves 7.
		HP = (int)(HP - dam);

		// A player-side ship that is not the one currently flown is held at 1 HP instead of being
		// destroyed.
		if(isPlayerShip && PlayerSquadron.IsCurrentPlayerShip(this) == false && HP<1)
			HP = 1;

		if(hitCallback != null) hitCallback();

		// The hit callback has already run before this check, so it also sees the killing hit.
		if (HP < 1) Bum();
	}

	public void SetHitCallback(Delegate del)
	{
		hitCallback = del;
	}

	public void SetDestroyCallback(Delegate del)
	{
		// Destroy callbacks accumulate with +=, while SetHitCallback replaces any earlier hit
		// callback.
		destroyCallback += del;
	}

	/// <summary>
	/// The hull leaves the registry before the effects and wreck are created, so targeting queries
	/// stop returning it.
	/// </summary>
	public void Bum()
	{
		if(party == eParty.enemy)
		{
			// An enemy picks its own destroyed message or the generic one with equal odds.
			if(Random.Range(0, 2) < 1)
				Radio.MessageD(radioOnDestroyed);
			else
				Radio.MessageD(eRadio.Target_Destroyed);
		}

		HullManager.Remove (this);
		
		if(expl != eFX.nothing)
		{
			FX_Effect fx = FX_Effect.Get(expl, transform.position);
			fx.Rotate(transform);
			fx.Follow(transform.parent);
		}

		if(destroyedObject != null)
		{
			GameObject a = Instantiate(destroyedObject, transform.position, transform.rotation);
			// The wreck copies the hull's position, rotation and parent. It is activated here
			// because Awake may have deactivated the same object when hideWreck is set.
			a.transform.parent = transform.parent;
			if(scaleDestroyed)
				a.transform.localScale = transform.localScale;
			if(a != null) a.SetActive(true);
		}

		if(destroyCallback != null) destroyCallback();

		// A falling building is destroyed by FallDown once it drops below y -50, so destroyOnDead
		// is not consulted on that path.
		if (fallDownBuilding)
		{
			StartCoroutine (FallDown ());
		}
		else
		if(destroyOnDead)
			Destroy(gameObject);
	}

	public IEnumerator FallDown()
	{
		float fallSpeed = 8f;
		while(transform.position.y > -50f)
		{
			// The fall starts at 8 units per second and gains 25 units per second every second.
			fallSpeed += Time.deltaTime * 25f;
			Vector3 pos = transform.position;
			pos.y -= fallSpeed * Time.deltaTime;
			transform.position = pos;
			
			yield return null;
		}
		
		Destroy(gameObject);
	}

	public string GetName()
	{
		if(myName == null)
			myName = Trl.Get("t" + type.ToString());
		
		return myName;
	}

	public string GetInfoText()
	{
		return Trl.Get("tHull") + ":     " + HP.ToString();
	}


	public float GetHPPercent()
	{
		return 1f * HP / maxHP;
	}

	public static Hull Get(Transform t0)
	{
		if(t0 == null)
		{
			Debug.LogError("Hull.Get(null)");
			return null;
		}

		Hull h = null;
		Transform t = t0;
		// Checks the given transform first, then each parent, and stops at the first Hull found.
		while(t != null && h == null)
		{
			h = t.GetComponent<Hull>();
			t = t.parent;
		}

		if(h == null && t0 != null)
			Debug.LogError("Hull component not found on object: " + t0.gameObject.name);

		return h;
	}
}
