using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class FlightTests
	{
		// The mission scene as the game builds it after an undock at location L1 of a star system where a pirate fleet waits:
		// Player, the mission objects (goal text, fail window button), the generator and the player's squadron.
		static Mission MissionScene(int pirates, params eShip[] ships)
		{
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
			foreach (eShip s in ships) Player.AddShip(s);
			Player.spacePosition = FleetManager.GetFleetFromAllSystems("PIR")?.GetPosition() ?? Vector3.zero;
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
				typeof(PlaneSteering).GetField(w).SetValue(ps, window);
			}
			steer.SetActive(true);
			new GameObject("MissionGenerator").AddComponent<MissionGenerator>();
			GameObject mg = new GameObject("Mission");
			mg.SetActive(false);
			Mission m = mg.AddComponent<Mission>();
			m.goalText = new GameObject("goal").AddComponent<TextMesh>();
			m.failText = new GameObject("fail").AddComponent<TextMesh>();
			m.failButton = new GameObject("failButton");
			mg.SetActive(true);
			return m;
		}

		// J123
		[Fact]
		public void BattleSpawnsTheSquadronsAndThePlayerShips()
		{
			TestWorld.Fresh();
			MissionScene(2, eShip.P_interceptor_A, eShip.P_interceptor_A);
			EngineHost.RunFrames(120);
			Assert.Equal(2, Mission.GetTargetsCount());
			Assert.NotNull(PlayerSquadron.GetPlaneBody());
			Assert.Equal(2, PlayerSquadron.GetPlanes().Length);
		}
	
		static List<Hull> Enemies()
		{
			List<Hull> list = new List<Hull>();
			for (int i = 0; i < HullManager.num; i++)
				if (HullManager.data[i] != null && HullManager.data[i].party == eParty.enemy) list.Add(HullManager.data[i]);
			return list;
		}

		// J123: all enemies down: the mission ends, the fleets take the losses and the game is saved
		[Fact]
		public void WonBattleUpdatesTheFleetsAndTheSave()
		{
			TestWorld.Fresh();
			MissionScene(2, eShip.P_interceptor_A);
			EngineHost.RunFrames(120);
			Assert.Equal(2, Enemies().Count);
			Assert.True(Mission.IsAnyEnemyAlive());
			Assert.Contains("PIR", SaveWrapper.GetString(Player.GetSaveKey()));
			foreach (Hull h in Enemies()) h.Kill();
			EngineHost.RunFrames(200);
			Assert.False(Mission.IsAnyEnemyAlive());
			Assert.False(FleetManager.GetFleetFromAllSystems("PIR")?.IsAlive() ?? false);
			Assert.DoesNotContain("PIR", SaveWrapper.GetString(Player.GetSaveKey()));
			Player.Init();
			Assert.Null(FleetManager.GetFleetFromAllSystems("PIR"));
			Assert.Equal(1, Player.GetPlanesCount());
		}
	
		// an enemy fighter where a squadron would put one: the registry's prefab, given its party as Squadron does
		static Hull EnemyAhead(float distance)
		{
			Transform me = PlayerSquadron.GetPlaneBody().transform;
			GameObject e = Object.Instantiate(ShipsManager.GetPrefab(eShip.pirate_class_1), me.position + me.forward * distance, me.rotation);
			e.SendMessage("SetParty", eParty.enemy, SendMessageOptions.DontRequireReceiver);
			return e.GetComponent<Hull>();
		}

		static ShipSteeringInterface Steering() => PlaneSteering.instance.ssi;

		// J124/J130/J131: the fire flag makes the player's plasma gun shoot; the shot flies and hits the enemy ahead
		[Fact]
		public void FireFlagShootsPlasmaThatHitsTheEnemyAhead()
		{
			TestWorld.Fresh();
			MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			Hull enemy = EnemyAhead(120);
			EngineHost.RunFrames(1);
			int hp = enemy.GetHP();
			Cannon gun = PlayerSquadron.GetPlaneBody().weapons.GetFirstCannon(eCannonType.plasmaGun, false);
			int ammo = gun.GetAmmo();
			Steering().firePlasma = true;
			EngineHost.RunFrames(2);
			Assert.True(gun.GetAmmo() < ammo);
			EngineHost.RunFrames(30);
			Assert.True(enemy.GetHP() < hp);
		}
	}
}
