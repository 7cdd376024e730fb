/*
 * Shows one parameter of the player's ship while docked and sells its upgrade, repair and refuel.
 * Print reads the current ship from PlayerShipsInBase, stores it in plane, and from it sets the
 * two progress values on the bar's material, the name and state texts, and the buttons with their
 * prices. Update calls Print again only when the docked ship is no longer the stored one. Upgrade,
 * Repair and Refuel charge through GoldManager, change the ship, then call Print. Repair and
 * refuel run as coroutines that wait on a yes/no loan dialogue when the player is short of money.
 */
using UnityEngine;
using System.Collections;

public class ParamTag : MonoBehaviour 
{
	public eShipParam param;
	public Renderer progress;
	public GameObject mark;
	
	public TextMesh textName;
	public TextMesh textState;
	public TextMesh textInfo;

	public GameObject upgradeButton;
	public GameObject repairButton;
	public GameObject refuelButton;

	public TextMesh upgradePrice;
	public TextMesh repairPrice;
	public TextMesh refuelPrice;

	public Color color2;	//некоторые индикаторы имеют 2 цвета. color2 - второй цвет для этого индикатора
	public Color colorDamage; //цвет повреждённости корпуса
	
	/// <summary>
	/// Indexed by the current upgrade level, 0 to 2; GetUpgradePrice guards levels above 2.
	/// </summary>
	private readonly int[] upgradePrices = {100, 200, 400};
	
	private PlayerShip plane;

	/// <summary>
	/// Full-scale value for each parameter, indexed by (int)param, so its order must follow
	/// eShipParam; bar values are raw values divided by this.
	/// </summary>
	private static float[] maxParam = new float[] {320, 320, 16, 320, 160, 16, 16, 8, 8, 800, 32, 16, 32};
	
	void OnEnable()
	{
		Print();
	}
	
	void Update()
	{
		// Reprints only when the docked ship changed; OnEnable and each purchase call Print
		// directly.
		if(PlayerShipsInBase.playerPlane == plane) return;
		Print();
	}
	
	void UpdateInfoWindow()
	{
		Dialogue.Show("#MECHANIC\n" + Trl.Get("tShipParamD_" + (int)param), null);
	}
	
	void Print()
	{
		plane = PlayerShipsInBase.playerPlane;
		if (plane == null) return;

		if (mark != null)
		{
			mark.SetActive( param == eShipParam.HP && plane.GetRepairCost() > 0 || param == eShipParam.fuel && plane.NeedRefuel());
		}
			
		if (progress != null)
		{
			// Renderer.material gives this renderer its own material instance, so the values set
			// below touch no other tag's bar.
			Material mat = progress.material;
			
			if (param == eShipParam.HP) mat.SetColor("_Color2", color2);
			
			mat.SetFloat("_progress1", Round( GetProgress1() ));
			mat.SetFloat("_progress2", Round( GetProgress2() ));
			
			// A damaged hull swaps the bars: current HP fills the first, max HP the second, drawn
			// in colorDamage; HP 120 of max 240 on a scale of 320 gives 0.375 and 0.75.
			if (param == eShipParam.HP && plane.IsDamaged())
			{
				mat.SetFloat("_progress1", Round( GetProgressDamagedHP() ));
				mat.SetFloat("_progress2", Round( GetProgress1() ));
				mat.SetColor("_Color2", colorDamage);
			}
		}
		
		if (textName != null)
		{
			textName.text = Trl.Get("tShipParam_" + (int)param);
		}
		
		if (upgradeButton != null)
		{
			upgradeButton.SetActive( plane.CanUpgrade(param) && HasSystem() );
			upgradePrice.text = GetUpgradePrice() + Trl.credits_letter;
		}
		
		if (repairButton != null)
		{
			repairButton.SetActive( param == eShipParam.HP && plane.GetRepairCost() > 0 );
			if (repairPrice != null) repairPrice.text = plane.GetRepairCost() + Trl.credits_letter;
			// Runs after the upgrade button is set, so a pending repair hides the upgrade.
			if (repairButton.activeSelf && upgradeButton) upgradeButton.SetActive(false);
		}
		
		if (refuelButton != null)
		{
			refuelButton.SetActive( param == eShipParam.fuel && plane.missingFuel > 0 );
			if (refuelPrice != null) refuelPrice.text = RefuelAll.GetFuelCost(plane.missingFuel) + Trl.credits_letter;
		}
		
		if (textInfo != null && param == eShipParam.shootTime)
		{
			textInfo.text = GetShootTime() + " " + Trl.Get("tTimeValue_second_short");
		}

		if (textState != null)
		{
			if (!HasSystem())
				textState.text = Trl.Get("tNotMounted");
			else
			if (!plane.CanUpgrade(param))
				textState.text = Trl.Get("tFullyUpgraded");
			else
				textState.text = "";
		}
	}
	
	float Round(float val)
	{
		return val;
	}
	
	float GetProgressDamagedHP()
	{
		return plane.HP / maxParam[(int)param];
	}

	int GetShootTime()
	{
		return PlayerShipsInBase.planeBody.shootTime + plane.GetUpgrade(param);
	}

	/// <summary>
	/// First bar: the current value as a fraction of maxParam, 0 when the system is not mounted,
	/// and 0 for parameters not listed here.
	/// </summary>
	float GetProgress1()
	{
		if (!HasSystem()) return 0f;

		float max = maxParam[(int)param];
		switch (param)
		{
			case eShipParam.HP:
				return PlayerShipsInBase.currentShip.GetComponent<Hull>().maxHP / max;
			case eShipParam.shield:
				return GetShield() / max;
			case eShipParam.cargo:
				return GetCargo() / max;
			case eShipParam.speed_battle:
				return PlayerShipsInBase.planeBody.maxSpeed / max;
			case eShipParam.speed_turn:
				return PlayerShipsInBase.planeBody.turnSpeed / max;
			case eShipParam.boost:
				return PlayerShipsInBase.planeBody.overdrive / max;
			case eShipParam.shootTime:
				return (PlayerShipsInBase.planeBody.shootTime + plane.GetUpgrade(param)) / max;
			case eShipParam.fuel:
				// Fuel on board is capacity minus what is missing.
				return (GetMaxFuel() - plane.missingFuel) / max;
			default:
				return 0f;
		}
	}

	/// <summary>
	/// Second bar, the ceiling. Fuel, and cargo when planeBody has a CargoHold, return capacity
	/// over the full scale. Otherwise each remaining upgrade adds 1/16, or 1/8 when the enum index
	/// is 7 or more: with a first bar of 0.25 at level 1 below index 7, 0.25 + 2/16 = 0.375.
	/// </summary>
	float GetProgress2()
	{
		float max = maxParam[(int)param];
		if (param == eShipParam.fuel) return GetMaxFuel() / max;

		if (param == eShipParam.cargo)
		{
			CargoHold hold = PlayerShipsInBase.planeBody.GetComponent<CargoHold>();
			if (hold) return hold.maxCapacity / max;
		}

		if (!HasSystem()) return GetProgress1();

		// Cargo that reaches here divides by a fixed 16, not by maxParam.
		if (param == eShipParam.cargo) return GetCargoMax() * 1f / 16f;

		float steps = 16f;
		if ((int)param >= 7) steps = 8f;
		return GetProgress1() + 1f / steps * (3 - plane.GetUpgrade(param));
	}

	float GetMaxFuel()
	{
		FuelTank tank = PlayerShipsInBase.planeBody.GetComponent<FuelTank>();
		if (tank == null) return 0f;
		return tank.maxCapacity;
	}

	float GetCargo()
	{
		PlayerShip ship = PlayerShipsInBase.playerPlane;
		// An empty save string means an empty hold, and it is not parsed.
		if (ship.cargoSaveString.Length < 1) return 0f;
		Shop cargo = new Shop(ship.cargoSaveString, true);
		return cargo.GetAllWaresNum();
	}

	float GetCargoMax()
	{
		CargoHold hold = PlayerShipsInBase.currentShip.GetComponent<CargoHold>();
		if (hold == null) return 0f;
		return hold.maxCapacity;
	}

	float GetShield()
	{
		EnergyShieldGenerator shield = PlayerShipsInBase.currentShip.GetComponent<EnergyShieldGenerator>();
		if (shield == null) return 0f;
		return shield.maxCapacity;
	}

	/// <summary>
	/// Shield and cargo need their component on currentShip, and shootTime needs an energetic
	/// weapon; any other parameter counts as mounted.
	/// </summary>
	public bool HasSystem()
	{
		switch (param)
		{
			case eShipParam.shield:
				return PlayerShipsInBase.currentShip.GetComponent<EnergyShieldGenerator>() != null;
			case eShipParam.cargo:
				return PlayerShipsInBase.currentShip.GetComponent<CargoHold>() != null;
			case eShipParam.shootTime:
				return PlayerShipsInBase.planeBody.weapons.HasEnergetic();
			default:
				return true;
		}
	}

	public int GetUpgradePrice()
	{
		int currentUpgrade = plane.GetUpgrade(param);
		// Returns 0 from level 3 on, where the price table has no entry.
		if (currentUpgrade > 2) return 0;
		int upgradePriceModified = Skills.ModifyUpgradePrice(upgradePrices[currentUpgrade]);
		return upgradePriceModified;
	}

	public void Upgrade()
	{
		if (!plane.CanUpgrade(param)) return;

		if (NoShipyard())
		{
			Dialogue.Show("tD_NoShipyardNoUpgrade", null);
			return;
		}

		// The upgrade is added only if the payment went through.
		GoldManager.TryToPay(GetUpgradePrice());
		if (GoldManager.PaymentFailed())
			return;
		plane.AddUpgrade(param);
		PlayerShipsInBase.planeBody.ApplyUpgrades();
		// An HP upgrade refills the hull to the new maximum, read after ApplyUpgrades.
		if (param == eShipParam.HP) 
			plane.HP = PlayerShipsInBase.currentShip.GetComponent<Hull>().maxHP;

		PlayerShipsInBase.RefreshPlayerPlane(false);
		Skills.AddExperienceNotFromBattle();
		Print();
	}
	
	public void Repair()
	{
		StartCoroutine( RepairCO() );
	}
	
	IEnumerator RepairCO()
	{
		int price = plane.GetRepairCost();

		if (price > GoldManager.Get())
		{
			// A negative balance counts as zero. The price grows by the shortfall: price 500 with
			// 200 gold gives missing 300 and a charge of 800.
			int missing = price - Mathf.Max(0, GoldManager.Get());
			
			Dialogue.ShowYesNo( Trl.GetFormat("tD_NoMoneyLoanQuestion", "<color=#FFD33B>" + missing + Trl.credits_letter + "</color>"), "", "", null );
			while(Dialogue.IsVisible()) yield return new WaitForSeconds(0.5f);
			if (!Dialogue.result) yield break;
			
			price += missing;
		}
		
		GoldManager.Pay(price);

		plane.FinishRepair();
		Dialogue.Show(Trl.Get("tD_G_Ship_Repaired"), null);
		PlayerShipsInBase.currentShip.SendMessage("RepairHull");
		Print();
	}
	
	public void Refuel()
	{
		StartCoroutine( RefuelCO() );
	}
	
	IEnumerator RefuelCO()
	{
		int price = RefuelAll.GetFuelCost(plane.missingFuel);

		// Same loan flow as the repair, priced from the fuel that is missing.
		if (price > GoldManager.Get())
		{
			int missing = price - Mathf.Max(0, GoldManager.Get());
			
			Dialogue.ShowYesNo( Trl.GetFormat("tD_NoMoneyLoanQuestion", "<color=#FFD33B>" + missing + Trl.credits_letter + "</color>"), "", "", null );
			while(Dialogue.IsVisible()) yield return new WaitForSeconds(0.5f);
			if (!Dialogue.result) yield break;
			
			price += missing;
		}
		
		GoldManager.Pay(price);
		
		plane.missingFuel = 0;
		Print();
	}
	
	public int GetMaxAmmoCount()
	{
		return 0;
	}
	
	public int GetCannonsNum()
	{
		return PlayerShipsInBase.planeBody.weapons.GetBarrelsNum(eCannonType.plasmaGun);
	}

	public int GetIonNum()
	{
		return PlayerShipsInBase.planeBody.weapons.GetBarrelsNum(eCannonType.ionCannon);
	}
	
	/// <summary>
	/// True when the fleet the player is docked at has no shipyard factory; Upgrade then refuses.
	/// </summary>
	bool NoShipyard()
	{
		Fleet pl_fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
		return !FactoryManager.IsFactoryInFleet(eFactory.shipyard, pl_fleet);
	}
}
