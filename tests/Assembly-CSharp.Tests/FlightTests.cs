using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class FlightTests
	{
		// The mission scene as the game builds it after an undock at location L1 of a star system where a pirate fleet waits:
		// Player, the mission objects (goal text, fail window button), the generator and the player's squadron.
		internal static Mission MissionScene(int pirates, params eShip[] ships) => MissionScene(pirates, false, ships);

		/// <summary>
		/// Order matters: the star system, its default and location L1 must exist before fleets are
		/// created at L1. Objects kept inactive get their fields set before Awake runs, since Unity
		/// defers Awake on inactive objects.
		/// </summary>
		internal static Mission MissionScene(int pirates, bool station, params eShip[] ships)
		{
			ControllerInput.ForceCreate();	// the input prefab, kept from the menu
			new GameObject("Player").AddComponent<Player>();
			GameObject u = new GameObject("Universe");
			A_AddStarSystem ss = u.AddComponent<A_AddStarSystem>();
			ss.id = "S1"; ss.systemName = "Sol"; ss.farOrbit = 6000;
			ss.LogicAction_Execute();
			A_SetDefaultStarSystem def = u.AddComponent<A_SetDefaultStarSystem>();
			def.id = "S1";
			def.LogicAction_Execute();
			A_AddSpaceLocation loc = u.AddComponent<A_AddSpaceLocation>();
			loc.id = "L1"; loc.distance = 500;
			loc.LogicAction_Execute();
			Player.currentStarSystemID = "S1";
			if (pirates > 0)
				new A_CreateFleet { fleetID = "PIR", createAtLocation = "L1", nation = eNation.pirates, fleetName = "Raiders",
					ships = new[] { eShip.pirate_class_1 }, count = new[] { pirates }, models = new[] { 0 } }.LogicAction_Execute();
			if (station)
				new A_CreateFleet { fleetID = "ST1", createAtLocation = "L1", nation = eNation.neutral, fleetName = "Home",
					ships = new[] { eShip.station_A_capital, eShip.station_A_landing_hangar }, count = new[] { 1, 1 }, models = new[] { 0, 0 } }.LogicAction_Execute();
			foreach (eShip s in ships) Player.AddShip(s);
			// The player starts at the pirate fleet if there is one, else at the station, else at
			// the origin.
			Player.spacePosition = (FleetManager.GetFleetFromAllSystems("PIR") ?? FleetManager.GetFleetFromAllSystems("ST1"))?.GetPosition() ?? Vector3.zero;
			Mission.startFromHangar = false;
			Player.Save();
			new GameObject("Masks").AddComponent<Masks>();
			new GameObject("PlayerSquadron").AddComponent<PlayerSquadron>();
			GameObject cam = new GameObject("PlaneCamera");
			cam.AddComponent<Camera>();
			cam.AddComponent<PlaneCamera>();
			GameObject steer = new GameObject("PlaneSteering");
			steer.SetActive(false);
			PlaneSteering ps = steer.AddComponent<PlaneSteering>();
			ps.ssi = steer.AddComponent<ShipSteeringInterface>();
			ps.ingameUI = new GameObject("ingameUI");
			ps.uiMobile = new GameObject("uiMobile");
			ps.uiPC = new GameObject("uiPC");
			foreach (string w in new[] { "menu", "map", "shipList", "controlsHelp", "pausedMessage" })
			{
				GameObject window = new GameObject(w);
				window.SetActive(false);
				// Fills PlaneSteering's public window fields by name; a name with no such field
				// makes GetField return null and throws.
				typeof(PlaneSteering).GetField(w).SetValue(ps, window);
			}
			steer.SetActive(true);
			new GameObject("MissionGenerator").AddComponent<MissionGenerator>();
			GameObject mg = new GameObject("Mission");
			mg.SetActive(false);
			Mission m = mg.AddComponent<Mission>();
			m.goalText = new GameObject("goal").AddComponent<TextMesh>();
			m.failText = new GameObject("fail").AddComponent<TextMesh>();
			GameObject failWindow = new GameObject("FailWindow");
			failWindow.SetActive(false);
			m.failButton = new GameObject("failButton");
			m.failButton.AddComponent<MUI_click_ShowHideObjects>().objectToShow = new[] { failWindow };
			mg.SetActive(true);
			return m;
		}

		/// <summary>
		/// Scans the hull slots up to num, skipping empty ones.
		/// </summary>
		static List<Hull> Enemies()
		{
			List<Hull> list = new List<Hull>();
			for (int i = 0; i < HullManager.num; i++)
				if (HullManager.data[i] != null && HullManager.data[i].party == eParty.enemy) list.Add(HullManager.data[i]);
			return list;
		}

		// the battle spawns the enemy squadrons and the player's ships; all enemies down: the mission ends,
		// the fleets take the losses and the game is saved
		[Fact]
		public void WonBattleUpdatesTheFleetsAndTheSave()
		{
			TestWorld.Fresh();
			MissionScene(2, eShip.P_interceptor_A, eShip.P_interceptor_A);
			EngineHost.RunFrames(120);
			Assert.Equal(2, Mission.GetTargetsCount());
			Assert.Equal(2, PlayerSquadron.GetPlanes().Length);
			Assert.Equal(2, Enemies().Count);
			Assert.True(Mission.IsAnyEnemyAlive());
			// While the pirates live, their fleet is in the save; after the kills it must be gone.
			Assert.Contains("PIR", SaveWrapper.GetString(Player.GetSaveKey()));
			foreach (Hull h in Enemies()) h.Kill();
			EngineHost.RunFrames(200);
			Assert.False(Mission.IsAnyEnemyAlive());
			Assert.False(FleetManager.GetFleetFromAllSystems("PIR")?.IsAlive() ?? false);
			Assert.DoesNotContain("PIR", SaveWrapper.GetString(Player.GetSaveKey()));
			// Reloads the player from the save, which must no longer hold the fleet and must still
			// hold both planes.
			Player.Init();
			Assert.Null(FleetManager.GetFleetFromAllSystems("PIR"));
			Assert.Equal(2, Player.GetPlanesCount());
		}
	
		// an enemy fighter where a squadron would put one: the registry's prefab, given its party as Squadron does
		internal static Hull EnemyAhead(float distance)
		{
			Transform me = PlayerSquadron.GetPlaneBody().transform;
			GameObject e = Object.Instantiate(ShipsManager.GetPrefab(eShip.pirate_class_1), me.position + me.forward * distance, me.rotation);
			// DontRequireReceiver: a prefab without SetParty raises no error.
			e.SendMessage("SetParty", eParty.enemy, SendMessageOptions.DontRequireReceiver);
			return e.GetComponent<Hull>();
		}

		internal static ShipSteeringInterface Steering() => PlaneSteering.instance.ssi;

		// the fire flag makes the player's plasma gun shoot; the shot flies and hits the enemy ahead
		[Fact]
		public void FireFlagShootsPlasmaThatHitsTheEnemyAhead()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_fighter_A);
			EngineHost.RunFrames(60);
			Hull enemy = EnemyAhead(120);
			// One frame lets the new ship start before its HP is taken as the baseline.
			EngineHost.RunFrames(1);
			int hp = enemy.GetHP();
			Cannon gun = PlayerSquadron.GetPlaneBody().weapons.GetFirstCannon(eCannonType.plasmaGun, false);
			int ammo = gun.GetAmmo();
			Steering().firePlasma = true;
			EngineHost.RunFrames(2);
			Assert.True(gun.GetAmmo() < ammo);
			// 30 frames, half a second, for the shot to cover the 120 m.
			EngineHost.RunFrames(30);
			Assert.True(enemy.GetHP() < hp);
		}
	
		// the next-ship flag hands the player's control to the second ship and the camera follows it;
		// the menu flag opens the menu and pauses
		[Fact]
		public void NextShipFlagSwitchesShipsAndMenuFlagPauses()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A, eShip.P_interceptor_A);
			GameObject count = new GameObject("countParent");
			GameObject countText = new GameObject("count");
			countText.transform.parent = count.transform;
			countText.AddComponent<TextMesh>();
			countText.AddComponent<UI_Display_ShipsCount>();
			// 130 frames for both ships to spawn; the counter then reads "2".
			EngineHost.RunFrames(130);
			PlaneBody first = PlayerSquadron.GetPlaneBody();
			Assert.Equal("2", countText.GetComponent<TextMesh>().text);
			Steering().nextShip = true;
			EngineHost.RunFrames(1);
			PlaneBody second = PlayerSquadron.GetPlaneBody();
			Assert.NotSame(first, second);
			Assert.Equal(ShipInputInterface.eContolledBy.player, second.sii.controlledBy);
			Assert.Equal(ShipInputInterface.eContolledBy.ai, first.sii.controlledBy);
			Assert.True(PlaneCamera.IsPlayer(second.rollNode));

			Steering().openMenu = true;
			EngineHost.RunFrames(1);
			Assert.True(PlaneSteering.instance.menu.activeSelf);
			// The pause is a time scale of 0.
			Assert.Equal(0f, Time.timeScale);
		}

		// next ship with no current ship while every ship has jumped out: none is found, nothing breaks
		[Fact]
		public void NextShipWithNoCurrentShipAndAllJumpedOutFindsNone()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A, eShip.P_interceptor_A);
			EngineHost.RunFrames(130);
			// Both planes go 10000 m out, and the current plane is cleared by reflection, so
			// SelectNextShip starts with no current ship.
			foreach (PlaneBody p in PlayerSquadron.GetPlanes()) p.transform.position = new Vector3(0, 0, 10000);
			typeof(PlayerSquadron).GetField("plane", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			PlayerSquadron.SelectNextShip(true);
			Assert.Null(PlayerSquadron.GetPlaneBody());
		}

		// the ship flies ahead under its own engines, boost raises the throttle and heats the engine
		[Fact]
		public void ShipFliesAheadAndBoostHeatsTheEngine()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			PlaneBody pb = PlayerSquadron.GetPlaneBody();
			Vector3 start = pb.transform.position;
			EngineHost.RunFrames(60);
			// More than 20 m along its own forward in one second.
			Assert.True(Vector3.Dot(pb.transform.position - start, pb.transform.forward) > 20f);
			// Boost is held for 30 frames, half a second.
			for (int i = 0; i < 30; i++)
			{
				Steering().boost = true;
				EngineHost.RunFrames(1);
			}
			Assert.True(pb.GetTrottle() > 1f);
			Assert.True(Accelerate.GetTemperature() > 0f);
		}

		// the player's only ship is destroyed: game over, the fail window opens
		[Fact]
		public void LosingTheOnlyShipEndsInTheFailWindow()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			PlayerSquadron.DestroyPlayerShip();
			// Nine seconds pass before the fail window is expected.
			EngineHost.RunFrames(60 * 9);
			Assert.True(GameObject.Find("FailWindow") != null);
			Assert.Equal("Your ship was destroyed.", Mission.instance.failText.text);
		}

		// an enemy fighter coming at the player's ship beside its line picks it as its target, steers toward it and fires
		[Fact]
		public void EnemyPilotTargetsThePlayerSteersToItAndFires()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			Transform me = PlayerSquadron.GetPlaneBody().transform;
			AIPilot pilot = EnemyAhead(2500).GetComponent<AIPilot>();
			// 60 m to the side and turned back by 180 degrees, the enemy comes head on beside the
			// player's line, not on it.
			pilot.transform.position += me.right * 60f;
			pilot.SendMessage("SetHeading", me.eulerAngles.y + 180f);
			bool fired = false;
			for (int i = 0; i < 60 * 10 && !fired; i++)
			{
				EngineHost.RunFrames(1);
				foreach (Missile m in Object.FindObjectsOfType<Missile>())
					fired |= m.GetShooter() == pilot.gameObject && m.GetParty() == eParty.enemy;
			}
			Assert.True(fired);
			Assert.Same(PlayerSquadron.GetPlayerShipHull(), pilot.target);
			Assert.True((me.position - pilot.transform.position).magnitude < 350f);
			Assert.True(pilot.myJoystick.x < -0.02f);	// turning right, to the player's line
		}

		// an enemy shot at the player's ship is stopped by its shield; the hull keeps its HP
		[Fact]
		public void EnemyShotHitsTheShieldNotTheHull()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			Hull enemy = EnemyAhead(300);
			Hull me = PlayerSquadron.GetPlayerShipHull();
			EnergyShieldGenerator shield = PlayerSquadron.GetEnergyShieldGenerator();
			int hp = me.GetHP();
			// The shot starts 100 m ahead, aimed back at the ship, with no inherited velocity.
			Vector3 from = me.transform.position + me.transform.forward * 100f;
			Missile.Setup(eMissile.plasma, from, Quaternion.LookRotation(me.transform.position - from), Vector3.zero, eParty.enemy, enemy.gameObject);
			EngineHost.RunFrames(30);
			Assert.True(shield.GetDamage() > 0f);
			Assert.Equal(hp, me.GetHP());
		}
	
		// a HUD item as the mission UI holds it: a text inside its button
		static UI_Mission_Item HudItem(eUIMissionItem type)
		{
			GameObject button = new GameObject(type + " button");
			GameObject go = new GameObject(type.ToString());
			go.transform.parent = button.transform;
			// Kept inactive while the TextMesh and type are set, so the item's Awake sees them.
			go.SetActive(false);
			go.AddComponent<TextMesh>();
			UI_Mission_Item item = go.AddComponent<UI_Mission_Item>();
			item.type = type;
			go.SetActive(true);
			return item;
		}

		// the HUD shows the player's rocket count and hides the gun counter of a ship without guns
		[Fact]
		public void HudCountsRocketsAndHidesMissingGuns()
		{
			TestWorld.Fresh();
			UI_Mission_Item rockets = HudItem(eUIMissionItem.ammoRocket);
			UI_Mission_Item guns = HudItem(eUIMissionItem.ammoGun);
			MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(200);
			// The interceptor starts with 8 rockets; one shot leaves 7.
			Assert.Equal("8", rockets._textMesh.text);
			Assert.False(guns.transform.parent.gameObject.activeSelf);
			Steering().fireRocket = true;
			EngineHost.RunFrames(4);
			Assert.Equal("7", rockets._textMesh.text);
		}

		// every ship in the battle gets a radar icon, enemies in the enemy colour; the player's own is hidden
		[Fact]
		public void RadarMarksEnemiesAndHidesThePlayersOwnIcon()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			Hull enemy = EnemyAhead(600);
			EngineHost.RunFrames(8);
			RadarSymbol icon = enemy.GetComponentInChildren<RadarSymbol>();
			Assert.NotNull(icon);
			Assert.Equal(Radar.c[2], icon.GetComponent<Renderer>().material.GetColor("_Color"));	// red
			Assert.True(icon.GetComponent<Renderer>().enabled);
			RadarSymbol mine = PlayerSquadron.GetPlaneBody().GetComponentInChildren<RadarSymbol>();
			Assert.False(mine.GetComponent<Renderer>().enabled);
		}

		// a radio message loads a take of its voice file; the same message again within its delay is dropped
		[Fact]
		public void RadioLoadsATakeOfTheMessage()
		{
			TestWorld.Fresh();
			Radio.ResetDelay(eRadio.Player_Takeoff);	// game time starts again at 0 in each test
			Radio.Message(eRadio.Player_Takeoff);
			// The repeat falls within the delay and is dropped, so nothing is left queued.
			Radio.Message(eRadio.Player_Takeoff);
			EngineHost.RunFrames(5);
			Assert.Equal("Player_Takeoff_01", Radio.audios.clip.name);
			Assert.True(Radio.radioList.Empty());
		}

		// a sound effect near the camera plays from the pool; one too far away is not played
		[Fact]
		public void SoundEffectPlaysNearTheCameraOnly()
		{
			TestWorld.Fresh();
			new GameObject("PlaneCamera").AddComponent<PlaneCamera>();
			GameObject near = new GameObject("near");
			near.transform.position = new Vector3(0, 0, 100);
			GameObject far = new GameObject("far");
			far.transform.position = new Vector3(0, 0, 5000);
			AudioSource a = SoundManager.Play(eSoundFX.shoot_plasma, near);
			Assert.NotNull(a);
			Assert.Equal("shoot_plasma", a.clip.name);
			Assert.Equal(near.transform.position, a.transform.position);
			// 100 m from the camera plays; 5000 m returns no source.
			Assert.Null(SoundManager.Play(eSoundFX.shoot_plasma, far));
		}
	
		// with no enemy around, flying into the station's hangar docks: the player is docked there, saved, and the base loads
		[Fact]
		public void FlyingIntoTheHangarDocksAtTheStation()
		{
			TestWorld.Fresh();
			MissionScene(0, true, eShip.P_interceptor_A);
			EngineHost.RunFrames(60 * 6);
			DockingTrigger trigger = Object.FindObjectOfType<DockingTrigger>();
			Assert.True(trigger.GetComponent<BoxCollider>().enabled);
			PlaneBody me = PlayerSquadron.GetPlaneBody();
			// Facing against the trigger's forward, the plane enters the hangar in the docking
			// direction.
			me.transform.rotation = Quaternion.LookRotation(-trigger.transform.forward);
			trigger.SendMessage("OnTriggerEnter", me.GetComponent<Collider>());
			EngineHost.RunFrames(90);
			Assert.Contains("base", EngineHost.SceneLoads);
			Player.Init();
			Assert.Equal("ST1", Player.GetDockFleetID());
		}
	
		// while an enemy is alive the hangar stays closed
		[Fact]
		public void HangarStaysClosedWhileEnemiesAreAlive()
		{
			TestWorld.Fresh();
			MissionScene(1, true, eShip.P_interceptor_A);
			// Six seconds, as in the docking test, where the hangar had opened by then.
			EngineHost.RunFrames(60 * 6);
			Assert.False(Object.FindObjectOfType<DockingTrigger>().GetComponent<BoxCollider>().enabled);
		}
	}
}
