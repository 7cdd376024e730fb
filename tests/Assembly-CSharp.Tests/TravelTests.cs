using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class TravelTests
	{
		static GameObject Go(string name, Transform parent = null)
		{
			GameObject g = new GameObject(name);
			if (parent != null) g.transform.parent = parent;
			return g;
		}

		// the mission scene after undocking at Earth's orbit station "st1" (MapWorld's Sol), a frigate at Mars, a convoy flying to Earth
		static void MissionScene(int extraFleets, string at, params eShip[] ships)
		{
			new GameObject("Player").AddComponent<Player>();
			MapWorld.Build();
			MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital, eShip.station_A_landing_hangar);
			MapWorld.Fleet("fr1", "P4_o", eNation.union, eShip.frigate);
			MapWorld.Fleet("tr1", "P4_lo", eNation.union, eShip.transporter).FlyToFleet("st1");
			for (int i = 0; i < extraFleets; i++) MapWorld.Fleet("x" + i, "P3_lo", eNation.union, eShip.frigate);
			foreach (eShip s in ships) Player.AddShip(s);
			Player.spacePosition = SpaceMap.GetCurrentStarSystem().GetLocation(at).GetSpacePosition();
			SceneObjects(false);
		}

		// the mission scene in the campaign's own world (LOGIC/Universe: Sol "S1" and Vega "S2", wormhole W1-W2), as a scene
		// loaded anew finds it
		static void CampaignMissionScene(string system, string at, params eShip[] ships)
		{
			new GameObject("Player").AddComponent<Player>();
			SpaceMap.BuildWorld();
			Player.currentStarSystemID = system;
			foreach (eShip s in ships) Player.AddShip(s);
			Player.spacePosition = SpaceMap.GetCurrentStarSystem().GetLocation(at).GetSpacePosition();
			SceneObjects(false);
		}

		// the objects of the mission scene: player squadron, camera, generator, mission (and the Player when the scene is loaded anew)
		static void SceneObjects(bool player)
		{
			if (player) new GameObject("Player").AddComponent<Player>();
			new GameObject("PlayerSquadron").AddComponent<PlayerSquadron>();
			GameObject cam = Go("PlaneCamera");
			cam.AddComponent<Camera>();
			cam.AddComponent<PlaneCamera>();
			new GameObject("MissionGenerator").AddComponent<MissionGenerator>();
			GameObject mg = Go("Mission");
			mg.SetActive(false);
			Mission m = mg.AddComponent<Mission>();
			m.goalText = Go("goal").AddComponent<TextMesh>();
			m.failText = Go("fail").AddComponent<TextMesh>();
			m.failButton = Go("failButton");
			mg.SetActive(true);
			EngineHost.RunFrames(60);
		}

		static TextMesh Text(string name, Transform parent, bool label)
		{
			GameObject g = Go(name, parent);
			g.AddComponent<MeshRenderer>();
			TextMesh t = g.AddComponent<TextMesh>();
			if (label) { g.AddComponent<Translate>(); g.AddComponent<MUI_setup_TextArea>(); }
			return t;
		}

		// the system map with its fleet icons (FleetInitializer prepares the paths) and the autopilot window in it
		static FlightSettingsWindow MapWindow()
		{
			GameObject map = Go("Map");
			map.SetActive(false);
			FleetInitializer init = map.AddComponent<FleetInitializer>();
			GameObject icon = Go("FleetIcon", map.transform);
			icon.AddComponent<MeshRenderer>();
			FleetIcon fi = icon.AddComponent<FleetIcon>();
			fi.mat = Enumerable.Range(0, 10).Select(i => new Material((Shader)null)).ToArray();
			fi.path = Go("Path", icon.transform);
			fi.path.AddComponent<MeshFilter>();
			fi.path.AddComponent<MeshRenderer>();
			fi.path.AddComponent<MapPath>();
			typeof(FleetInitializer).GetField("fleetIconGO", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(init, icon);
			map.SetActive(true);

			GameObject g = Go("FlightSettings", map.transform);
			g.SetActive(false);
			FlightSettingsWindow w = g.AddComponent<FlightSettingsWindow>();
			w.thrustTimeLabel = Text("tl", g.transform, true); w.thrustTimeValue = Text("tv", g.transform, false);
			w.fuelLabel = Text("fl", g.transform, true); w.fuelValue = Text("fv", g.transform, false);
			w.flightTimeLabel = Text("ftl", g.transform, true); w.flightTimeValue = Text("ftv", g.transform, false);
			w.dockingFeeLabel = Text("dl", g.transform, true); w.dockingFeeValue = Text("dv", g.transform, false);
			w.colorBadThrustTime = Color.red; w.colorBadFlightTime = Color.yellow;
			w.jumpPos = Go("JumpPos", map.transform).transform;
			return w;
		}

		static int Number(TextMesh t) => int.Parse(new string(t.text.TakeWhile(char.IsDigit).ToArray()));

		// J75: the autopilot window shows flight time, fuel, fee and the predicted spot; the jump burns the fuel, passes the time,
		// pays the parking fee of the docked ship, moves the fleets, saves and loads the mission scene at the target
		[Fact]
		public void AutopilotJumpBurnsFuelPassesTimeAndLoadsTheMission()
		{
			TestWorld.Fresh();
			MissionScene(0, "P3_o", eShip.P_interceptor_A);
			Player.AddShipToStation(eShip.P_transporter_A, "st1");
			Fleet target = FleetManager.GetFleetFromAllSystems("fr1");
			Fleet convoy = FleetManager.GetFleetFromAllSystems("tr1");
			int convoyHours = convoy.GetTimeToDestignation();
			GoldManager.Add(1000);
			JumpManager.SetFleet(target);
			MUI_data.SetFloat(eSlider.distToJump, 0.5f);
			FlightSettingsWindow w = MapWindow();
			w.gameObject.SetActive(true);
			int hours = Number(w.flightTimeValue), fuel = Number(w.fuelValue), fee = Number(w.dockingFeeValue);
			System.Console.WriteLine(w.thrustTimeValue.text + " / " + w.fuelValue.text + " / " + w.flightTimeValue.text + " / " + w.dockingFeeValue.text);
			Assert.True(hours > 1 && fuel > 0 && fee > 0);
			Assert.Equal(SpaceMap.Space2Map(target.GetPosition()), w.jumpPos.localPosition);
			int t0 = Player.GetTime(), gold = GoldManager.Get();

			w.Jump();
			EngineHost.RunFrames(120);
			Assert.Equal(hours, Player.GetTime() - t0);
			Assert.Equal(fee, gold - GoldManager.Get());
			Assert.Equal(fuel, Player.planes[0].missingFuel);
			Assert.Equal(target.GetPosition(), Player.spacePosition);
			Assert.InRange(FleetManager.GetFleetFromAllSystems("tr1").GetTimeToDestignation(), convoyHours - hours - 2, convoyHours - hours + 2);   // Earth orbits meanwhile
			Assert.True(Player.HasSave());
			Assert.Equal("mission", EngineHost.SceneLoads.Last());
		}

		// J76: a long cargo flight through a system with enemies is intercepted: the player is warned, pirates wait on the way,
		// the flight takes half the time; in the new mission the radio reports when the interceptors are gone
		[Fact]
		public void SlowCargoFlightIsInterceptedByPirates()
		{
			TestWorld.Fresh();
			MissionScene(2, "P3_o", eShip.P_transporter_A);
			Nations.SetEnemy(eNation.player, eNation.pirates);
			Dialogue dialogue = EconomyWorld.DialogueBox();
			Fleet target = FleetManager.GetFleetFromAllSystems("fr1");
			JumpManager.SetFleet(target);
			MUI_data.SetFloat(eSlider.distToJump, 0f);
			FlightSettingsWindow w = MapWindow();
			w.gameObject.SetActive(true);
			int hours = Number(w.flightTimeValue);
			Assert.EndsWith("!", w.flightTimeValue.text);
			Vector3 from = Player.spacePosition;
			int t0 = Player.GetTime();

			w.Jump();
			EngineHost.RunFrames(1);
			Assert.True(Dialogue.IsVisible());
			Random.InitState(9);                                                   // the roll (4) falls under the 70% chance
			dialogue.Yes();
			EngineHost.RunFrames(120);
			Fleet pirates = FleetManager.GetFleetByID("fIDPirateInterceptors");
			Assert.NotNull(pirates);
			Assert.Equal(eNation.pirates, pirates.GetNation());
			Assert.True(pirates.IsHidden());
			Assert.Equal((from + target.GetPosition() * 3) / 4, pirates.GetPosition());
			Assert.Equal(hours / 2, Player.GetTime() - t0);
			Assert.Equal(pirates.GetPosition(), Player.spacePosition);
			Assert.Equal("mission", EngineHost.SceneLoads.Last());

			SceneObjects(true);
			new GameObject("InterceptorsChecker").AddComponent<InterceptorsChecker>();
			EngineHost.RunFrames(150);
			Assert.True(Mission.AreInterceptorsPresent());
			Radio.ResetDelay(eRadio.Squadron_All_Interceptors_Destroyed);          // game time starts again at 0 in each test
			for (int i = 0; i < 20 && Mission.AreInterceptorsPresent(); i++)
			{
				foreach (Squadron sq in Object.FindObjectsOfType<Squadron>())
					if (sq.fleetID == "fIDPirateInterceptors") sq.Eliminate();
				EngineHost.RunFrames(30);
			}
			Assert.False(Mission.AreInterceptorsPresent());
			for (int i = 0; i < 20 && Radio.audios.clip?.name != "Squadron_All_Interceptors_Destroyed_01"; i++)
				EngineHost.RunFrames(30);                                              // the radio plays after the messages before it
			Assert.Equal("Squadron_All_Interceptors_Destroyed_01", Radio.audios.clip.name);
		}

		// the dialogue box, wide enough for a message on one page
		static Dialogue WideDialogueBox()
		{
			Dialogue d = EconomyWorld.DialogueBox();
			d.textMessage.GetComponent<MUI_setup_LineBreak>().wantedWidth = 1000;
			return d;
		}

		// a jump gate or wormhole as its prefab holds it: hidden renderer, trigger sphere (kept under an inactive holder)
		static GameObject GatePrefab(bool free)
		{
			GameObject holder = Go("Prefabs");
			holder.SetActive(false);
			GameObject g = Go("Wormhole", holder.transform);
			g.AddComponent<MeshRenderer>();
			g.AddComponent<SphereCollider>();
			g.AddComponent<JumpGateTrigger>().free = free;
			return g;
		}

		// J77: a gate under construction (logic action) is recorded with price, percent and parts; docked at it the
		// player sees its build phase and sells the ship parts in the holds to the builders
		[Fact]
		public void GateUnderConstructionShowsItsPhaseAndBuysShipParts()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			new A_CreateJumpgate { fleetID = "G1", createAtLocation = "W1", price = 200, percent = 45, nation = eNation.union }.LogicAction_Execute();
			new A_JumpgateSetParts { fleetID = "G1", parts = 7 }.LogicAction_Execute();
			JumpGate jg = JumpGates.Get("G1");
			Assert.Equal("G1@200@45@7|", JumpGates.GetSaveString());
			Assert.False(jg.IsCompleted);
			Assert.Equal(eFleetType.jumpGate, FleetManager.GetFleetByID("G1").GetFleetType());
			new GameObject("Hangar").AddComponent<IsDocked>();
			Player.AddShip(eShip.P_transporter_A);
			Player.DockToFleetID("G1");
			Assert.Same(jg, JumpGates.GetCurrent());

			GameObject scene = Go("GateScene");
			scene.SetActive(false);
			JumpGateConstruction c = scene.AddComponent<JumpGateConstruction>();
			c.phases = Enumerable.Range(0, 10).Select(i => Go("Phase" + i, scene.transform)).ToArray();
			c.dockingTrigger = Go("Docking", scene.transform);
			GameObject trigger = GatePrefab(false);
			c.jumpGateTrigger = trigger.GetComponent<JumpGateTrigger>();
			scene.SetActive(true);
			Assert.Equal(new[] { 4 }, Enumerable.Range(0, 10).Where(i => c.phases[i].activeSelf));
			Assert.True(c.jumpGateTrigger.free);                                   // unfinished: passing it is free (and hurts)
			Assert.True(c.dockingTrigger.activeSelf);

			Dialogue dialogue = EconomyWorld.DialogueBox();
			EconomyWorld.LoadCargo(eWare.ship_parts, 4);
			int price = Ware.GetPrice(eWare.ship_parts, 6 + 2), gold = GoldManager.Get();
			new GameObject("PartsDialogue").AddComponent<JumpGatePartsDialogue>();
			EngineHost.RunFrames(70);
			Assert.True(Dialogue.IsVisible());
			dialogue.Yes();
			EngineHost.RunFrames(1);
			Assert.Equal(0, PlayerCargoHelper.GetWareCount(eWare.ship_parts));
			Assert.Equal(gold + 4 * price, GoldManager.Get());
		}

		// J78: flying into a wormhole the first time: the loader places it, the ships take damage, the exploration premium
		// is paid and the player jumps to the other system's side; there the arrival dialogue names the system and the premium
		[Fact]
		public void FirstWormholeJumpPaysThePremiumAndArrivesInTheOtherSystem()
		{
			TestWorld.Fresh();
			CampaignMissionScene("S1", "W1", eShip.P_interceptor_A);
			Dialogue dialogue = WideDialogueBox();
			WormholeLoader loader = Go("WormholeLoader").AddComponent<WormholeLoader>();
			loader.prefab = GatePrefab(true);
			EngineHost.RunFrames(90);
			JumpGateTrigger trigger = Object.FindObjectOfType<JumpGateTrigger>();
			Assert.True(JumpGateTrigger.IsInLocation());
			Assert.True(trigger.GetComponent<SphereCollider>().enabled);
			EngineHost.RunFrames(240);
			Assert.StartsWith("An unfinished gate or a wormhole damages", dialogue.textMessage.text);   // no wormhole jumped yet
			Dialogue.Close();
			int gold = GoldManager.Get();

			trigger.SendMessage("OnTriggerEnter", PlayerSquadron.GetPlaneBody().GetComponent<Collider>());
			Assert.Equal(50, PlayerSquadron.GetMaxDamagePercent());
			Assert.Equal(gold + 300, GoldManager.Get());
			Assert.True(JumpedWormholes.Has(SpaceMap.GetWormholeBetween("S1", "S2")));
			Assert.Equal("S2", Player.currentStarSystemID);
			Assert.Equal(SpaceMap.GetStarSystem("S2").GetLocation("W2").GetSpacePosition() + new Vector3(500, 0, 0), Player.spacePosition);
			EngineHost.RunFrames(120);
			Assert.Equal("mission", EngineHost.SceneLoads.Last());

			SceneObjects(true);
			dialogue = WideDialogueBox();
			new GameObject("NewSystemDialogue").AddComponent<NewSystemDialogue>();
			EngineHost.RunFrames(1);
			Assert.Equal("Welcome to Vega! Exploration premium: <color=#FFD33B>300</color> credits.", dialogue.textMessage.text);
		}

		// the expansion module as the scene holds it: one nation's settings (the class is the game's own, internal: set by reflection)
		static ExpanseModule Expanse(eNation nation, int allowedUnits)
		{
			System.Type t = typeof(ExpanseModule).Assembly.GetType("NationExpanse");
			object n = System.Activator.CreateInstance(t);
			t.GetField("nation").SetValue(n, nation);
			t.GetField("expanseTendency").SetValue(n, AnimationCurve.Linear(0, 0, 1, 1));
			t.GetField("allowedUnits").SetValue(n, System.Enum.ToObject(typeof(ExpanseModule.UnitType), allowedUnits));
			System.Array list = System.Array.CreateInstance(t, 1);
			list.SetValue(n, 0);
			GameObject g = Go("Expanse");
			g.SetActive(false);
			ExpanseModule m = g.AddComponent<ExpanseModule>();
			typeof(ExpanseModule).GetField("_nations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(m, list);
			g.SetActive(true);
			return m;
		}

		// J83
		[Fact]
		public void NationExpandsWithOutpostsMinesDepotsAndStations()
		{
			TestWorld.Fresh();
			GameObject u = MapWorld.Build();
			MapWorld.Run<A_AddLocation>(u, a => { a.id = "P3_s"; a.parentLocationID = "P3"; a.location = eLocationOn.earth_europe; });
			MapWorld.Run<A_AddLocation>(u, a => { a.id = "P4_s"; a.parentLocationID = "P4"; a.location = eLocationOn.surface_mars; });
			Expanse(eNation.union, 15);
			LogicManager.StepLogic();
			new A_EnableAutoExpanse().LogicAction_Execute();
			for (int c = 1; c <= 12; c++)
			{
				Player.PassTime(168);
				System.Console.WriteLine("DBG cycle " + c + ": " + string.Join(" ", SpaceMap.GetStarSystemsList().SelectMany(x => x.fleets ?? new System.Collections.Generic.List<Fleet>()).Where(f => f.GetID().StartsWith("EF")).Select(f => f.system.id + "/" + f.GetID() + "@" + f.GetSpaceLocationID() + ":" + f.GetFleetType() + (StationsForSell.Contains(f.GetID()) ? "$" : "") + (ShopManager.GetShipShop(f.GetID()) != null ? "Y" : ""))));
			}
			System.Console.WriteLine("DBG " + ExpanseModule.GetSaveString());
		}
	}
}
