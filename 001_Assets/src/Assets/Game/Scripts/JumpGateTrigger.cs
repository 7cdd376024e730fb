/*
 * Runs a wormhole gate in a space location. The gate starts hidden and without collision, and
 * Start looks up the wormhole for the player's current system and position. A dialog coroutine
 * then either warns and enables a free gate at once, or asks for payment before enabling a paid
 * one. When the player's own plane enters the enabled trigger, a free gate damages or destroys the
 * squadron, any quest is cancelled, a first-visit bonus is paid, and Jump sends the player to the
 * wormhole's other end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Rewired;

public class JumpGateTrigger : MonoBehaviour
{
	/// <summary>
	/// Game time of the most recent jump from any gate, or -1 until one is recorded; ExitedWormhole
	/// compares it with Player.GetTime.
	/// </summary>
	static int lastJumpTime = -1;
	public static int explorationPremiumPayed = 0;

	Transform target;
	Vector3 pos;
	float mul;
	int price;

	public bool free;

	static JumpGateTrigger instance;

	Wormhole wormhole;
	/// <summary>
	/// Set on the first valid trigger entry and never reset, so each gate instance handles at most
	/// one jump.
	/// </summary>
	bool jumping;

	private void OnEnable()
	{
		instance = this;
		GetComponent<Renderer>().enabled = false;
		GetComponent<SphereCollider>().enabled = false;
	}

	public static bool ExitedWormhole()
	{
		return Player.GetTime() == lastJumpTime;
	}

	void Start ()
	{
		if ( Player.IsInBase() ) return;

		wormhole = SpaceMap.GetWormhole( Player.currentStarSystemID, Player.spacePosition );

		if ( free )
		{
			StartCoroutine( JumpGateFreeDialog() );
			ActivateWormhole();
		}
		else
			StartCoroutine( JumpGateDialog() );
	}

	public static bool IsInLocation()
	{
		return instance != null;
	}

	void ActivateWormhole()
	{
		GetComponent<SphereCollider>().enabled = true;
		GetComponent<Renderer>().enabled = true;
	}

	IEnumerator QuestJumpGateDialog()
	{
		while ( Mission.IsAnyEnemyAlive() )
			yield return new WaitForSeconds( 2f );

		while ( Dialogue.IsVisible() )
			yield return null;

		if ( Quest.GetCurrentQuest() != null )
		{
			Dialogue.Show( Trl.GetFormat("tD_JumpGateQuestWarning", "5"), null );
			while ( Dialogue.IsVisible() )
				yield return null;
		}
	}

	IEnumerator JumpGateFreeDialog()
	{
		// Starts true when the mission began from the hangar, and becomes true if any dialogue is
		// showing after the 4 second delay; either case suppresses the first-jump warning.
		bool dialogueWasVisible = Mission.startFromHangar;

		yield return new WaitForSeconds(4f);

		while ( Dialogue.IsVisible() )
		{
			dialogueWasVisible = true;
			yield return null;
		}

		// This matches OnTriggerEnter: a first jump through this wormhole with any ship over 50%
		// damage destroys the player ship, so that case gets the death warning.
		if ( !JumpedWormholes.Has(wormhole) && PlayerSquadron.GetMaxDamagePercent() > 50  )
		{
			Dialogue.Show( Trl.Get("tD_JumpGateDeathWarning"), null );
		}
		else if ( !dialogueWasVisible && !JumpedWormholes.WasAnyWormholeJumped() )
		{
			Dialogue.Show( Trl.GetFormat("tD_JumpGateFreeWarning", "5"), null );
		}

		while ( Dialogue.IsVisible() )
			yield return null;

		yield return StartCoroutine( QuestJumpGateDialog() );
	}
	
	IEnumerator JumpGateDialog()
	{
		yield return new WaitForSeconds(4f);

		yield return StartCoroutine( QuestJumpGateDialog() );

		JumpGate jg = JumpGates.GetCurrent();
		if ( jg == null ) yield break;

		price = jg.GetPrice();
		// A price of 0 skips the gold check but still asks the yes/no question below.
		if ( price > 0 && GoldManager.Get() < price )
		{
		    Dialogue.Show( Trl.GetFormat("tD_JumpGatePriceInfo", "<color=#FFD33B>"+price.ToString()+Trl.credits_letter+"</color>"), null );
			yield break;
		}
		
		Dialogue.ShowYesNo( Trl.GetFormat( "tD_JumpGateQuestion", "<color=#FFD33B>"+price.ToString()+Trl.credits_letter+"</color>"), "", "", null );
		while ( Dialogue.IsVisible() )
			yield return null;
			
		if ( Dialogue.result == false )
			yield break;
		
		GoldManager.TryToPay( price );
		
		Dialogue.Show( Trl.Get("tD_JumpGateActivated"), null );
		while ( Dialogue.IsVisible() )
			yield return null;
			
		ActivateWormhole();		
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if ( jumping ) return;

		PlaneBody pb = other.GetComponent<PlaneBody>();
		if ( pb == null ) return;
		if ( PlayerSquadron.GetPlaneBody() != pb ) return;

		jumping = true;
		Debug.Log(">>>>>>>>>>>>>>>>>>>> JumpGate TriggerEnter");

		if ( free )
		{
			if ( JumpedWormholes.Has(wormhole) )
				PlayerSquadron.DamageAllFlyingShips( 20 );
			else
			{
				if ( PlayerSquadron.GetMaxDamagePercent() > 50 )
				{
					PlayerSquadron.DestroyPlayerShip();
					return;
				}

				PlayerSquadron.DamageAllFlyingShips( 50 );
			}
		}

		if ( Quest.GetCurrentQuest() != null )
			Quest.CancelQuest(5);

		if ( JumpedWormholes.Add(wormhole) )
		{
			// The 300 bonus is paid only when Add reports this wormhole as new, and it is also
			// kept in the static field.
			explorationPremiumPayed = 300;
			GoldManager.Add( explorationPremiumPayed );
		}

		// Travel goes to whichever end the player is not in; if the current system is neither end,
		// the A end is chosen.
		if ( Player.currentStarSystemID == wormhole.system_A_ID )
			Jump( wormhole.system_B_ID, wormhole.location_B_ID );
		else
			Jump( wormhole.system_A_ID, wormhole.location_A_ID );

		target = other.transform;
		pos = target.position;
		mul = 0f;
	}

	void Jump(string ssID, string locID)
	{
		SpaceMap.ShowWormholes();

		Player.currentStarSystemID = ssID;

		FleetManager.ClearTmpFleet();

		Fleet flPlayer = null;

		if ( flPlayer == null )
			flPlayer = FleetManager.GetTmpFleetAfterJumpToNewSystem( new Vector3(500f, 0f, 0f) );

		JumpManager.SetFleet( flPlayer );

		// Recorded just before JumpManager.Jump, so ExitedWormhole is true while game time still
		// equals this value.
		lastJumpTime = Player.GetTime();
		JumpManager.Jump( Player.currentStarSystemID, 0);
	}

	private void Update()
	{
		if ( target == null ) return;
		// mul grows by 0.1 per second and Lerp clamps it at 1, so the plane reaches the gate
		// centre after 10 seconds; after 5 seconds it is halfway from pos.
		target.position = Vector3.Lerp( pos, transform.position, mul ) ;
		mul += Time.deltaTime * 0.1f;
	}
}
