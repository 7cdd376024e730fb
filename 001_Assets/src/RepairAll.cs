/*
 * Shows the total repair price for ships in the current base and repairs them all on request. When
 * the player confirms, the coroutine charges the price computed at the last OnEnable, then repairs
 * the ships and refreshes the buttons. A static instance lets RepairAllForFree reuse the same
 * coroutine, so the UI updates when the panel is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RepairAll : MonoBehaviour {
	public TextMesh price;
	public GameObject disabledButton;

	int cost = 0;
	static RepairAll instance;

	void Awake() {
		instance = this;
	}
	void Destroy() {
		if( instance == this )instance = null;
	}

	void OnEnable() {
		var pls = Player.GetShipsInCurrentBase();
		cost = 0;
		foreach( var ps in pls ) {
			cost += ps.GetRepairCost();
		}
		cost = GetRepairCost();
		price.text = cost.ToString() + Trl.credits_letter;
		// The price is shown only when there is something to pay, and the disabled button appears
		// when the total is below 1.
		price.transform.parent.gameObject.SetActive( cost>0 );
		disabledButton.SetActive( cost<1 );
	}

	public static int GetRepairCost() {
		var pls = Player.GetShipsInCurrentBase();
		int cost = 0;
		foreach( var ps in pls ) {
			cost += ps.GetRepairCost();
		}
		return cost;
	}

	public void RepairNow() {
		StartCoroutine(RepairCO());
	}

	/// <summary>
	/// With forFree the confirmation and payment are skipped. Otherwise the coroutine stops without
	/// repairing if the player declines or the payment fails.
	/// </summary>
	IEnumerator RepairCO( bool forFree=false ) {
		if( !forFree ) {
			Dialogue.ShowYesNo( "tD_RepairAllQuestion" );
			while( Dialogue.IsVisible() )yield return null;
			if(!Dialogue.result)yield break;
			GoldManager.TryToPay( cost );
			if( GoldManager.PaymentFailed() )yield break;
		}
		RepairAllShips();
		price.transform.parent.gameObject.SetActive( false );
		disabledButton.SetActive( true );
		gameObject.SendMessage("UpdateShipsList");
	}

	public static void RepairAllForFree() {
		// An active instance repairs through its coroutine so the price and buttons refresh.
		// Otherwise the ships are repaired directly with no UI update.
		if( instance != null && instance.gameObject.activeSelf) {
			instance.StartCoroutine( instance.RepairCO(true) );
		}
		else {
			RepairAllShips();
		}
	}

	static void RepairAllShips() {
		var pls = Player.GetShipsInCurrentBase();
		bool repaired = false;
		foreach( var ps in pls ) {
			// Tracks whether any FinishRepair call returned true; the repaired message is shown
			// only in that case.
			if( ps.FinishRepair() )repaired = true;
		}
		PlayerShipsInBase.RefreshPlayerPlane(false);
		if(repaired)Dialogue.Show( "tD_G_Ship_Repaired" );
	}
}
