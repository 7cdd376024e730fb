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
		static void MissionScene(int extraFleets, string at, eShip ship, System.Action setup = null)
		{
			new GameObject("Player").AddComponent<Player>();
			MapWorld.Build();
			MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital, eShip.station_A_landing_hangar);
			MapWorld.Fleet("fr1", "P4_o", eNation.union, eShip.frigate);
			MapWorld.Fleet("tr1", "P4_lo", eNation.union, eShip.transporter).FlyToFleet("st1");
			for (int i = 0; i < extraFleets; i++) MapWorld.Fleet("x" + i, "P3_lo", eNation.union, eShip.frigate);
			setup?.Invoke();
			Player.AddShip(ship);
			Player.spacePosition = SpaceMap.GetCurrentStarSystem().GetLocation(at).GetSpacePosition();
			SceneObjects(false);
		}

		// the mission scene in the campaign's own world (LOGIC/Universe: Alpha Centauri "S1" and Vega "S2", wormhole W1-W2), as a scene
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

		// the autopilot window shows flight time, fuel, fee and the predicted spot; the jump burns the fuel, passes the time,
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

		// a long cargo flight through a system with enemies is intercepted: the player is warned, pirates wait on the way,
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

		// a gate under construction (logic action) is recorded with price, percent and parts; docked at it the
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

		// flying into a wormhole the first time: the loader places it, the ships take damage, the exploration premium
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
			t.GetField("expanseTendency").SetValue(n, new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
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

		static Fleet[] Settled(string system) => SpaceMap.GetStarSystem(system).fleets.Where(f => f.GetID().StartsWith("EF")).ToArray();

		// a world for the expansion: MapWorld with ground spots on Earth and Mars, the union's expansion module, the logic's first step
		static void ExpanseWorld(int allowedUnits)
		{
			GameObject u = MapWorld.Build();
			MapWorld.Run<A_AddLocation>(u, a => { a.id = "P3_s"; a.parentLocationID = "P3"; a.location = eLocationOn.earth_europe; });
			MapWorld.Run<A_AddLocation>(u, a => { a.id = "P4_s"; a.parentLocationID = "P4"; a.location = eLocationOn.surface_mars; });
			Expanse(eNation.union, allowedUnits);
			LogicManager.StepLogic();                                              // Universe.onReady: the union's first sector is Sol
			new A_EnableAutoExpanse().LogicAction_Execute();
		}

		// each week (168 h) the union settles Sol: an outpost first, then mines, depots and stations (some for sale, a
		// space station with a shipyard), and through a jumped wormhole the next system
		[Fact]
		public void NationExpandsWithOutpostsMinesDepotsAndStations()
		{
			TestWorld.Fresh();
			ExpanseWorld(15);
			JumpedWormholes.Add(SpaceMap.GetWormholeBetween("S0", "S1"));
			Player.PassTime(100);
			Assert.Empty(Settled("S0"));
			Player.PassTime(68);
			Fleet outpost = Assert.Single(Settled("S0"));
			Assert.Equal(eFleetType.outpost, outpost.GetFleetType());
			Assert.Equal(eNation.union, outpost.GetNation());
			Assert.Equal(eLocation.lo_orbit, SpaceMap.GetStarSystem("S0").GetLocation(outpost.GetSpaceLocationID()).location);

			for (int week = 2; week <= 8; week++)
				Player.PassTime(168);
			Fleet[] sol = Settled("S0");
			Assert.Contains(sol, f => f.GetFleetType() == eFleetType.station_G && StationsForSell.Contains(f.GetID()));
			Assert.Contains(sol, f => f.GetFleetType() == eFleetType.depot);
			Fleet station = Assert.Single(sol, f => f.GetFleetType() == eFleetType.station_A || f.GetFleetType() == eFleetType.station_B);
			Assert.NotNull(ShopManager.GetShipShop(station.GetID()));
			Assert.Equal(eFleetType.outpost, Assert.Single(Settled("S1")).GetFleetType());
			Assert.StartsWith("1|1344|", ExpanseModule.GetSaveString());
		}

		// a disabled module or a blocked star builds nothing; the blocked stars and the time are saved; an empty save field is skipped
		[Fact]
		public void ExpansionStopsWhenDisabledOrBlockedAndIsSaved()
		{
			TestWorld.Fresh();
			ExpanseWorld(15);
			new A_DisableAutoExpanse().LogicAction_Execute();
			Player.PassTime(168 * 2);
			Assert.Empty(Settled("S0"));

			new A_EnableAutoExpanse().LogicAction_Execute();
			new A_BlockExpanseStar { starID = "S0", block = true }.LogicAction_Execute();
			Player.PassTime(168);
			Assert.Empty(Settled("S0"));
			string save = ExpanseModule.GetSaveString();
			Assert.Equal("1|168|1" + new string('0', 59) + "|1", save);
			ExpanseModule.LoadFromString("0|0|0|5");
			ExpanseModule.LoadFromString("");
			Assert.Equal("0|0|" + new string('0', 60) + "|5", ExpanseModule.GetSaveString());
			ExpanseModule.LoadFromString(save);
			Assert.Equal(save, ExpanseModule.GetSaveString());

			new A_BlockExpanseStar { starID = "S0", block = false }.LogicAction_Execute();
			Player.PassTime(168);
			Assert.Single(Settled("S0"));
		}

		// the parking fee counts 4-hour blocks, past 12 hours at a quarter; ships at a fleet without nation pay nothing;
		// a flight beyond the fuel is refused
		[Fact]
		public void ParkingFeeAndFuelLimitRules()
		{
			TestWorld.Fresh();
			MissionScene(0, "P3_o", eShip.P_interceptor_A, () => MapWorld.Fleet("free", "P4_ho", eNation._NONE, eShip.depot));
			PlayerShip parked = Player.AddShipToStation(eShip.P_transporter_A, "st1");        // burns 3 a 10 min: 4 a block
			Assert.Equal(8, DockingPayment.GetPrice(8));
			Assert.Equal(14, DockingPayment.GetPrice(20));
			Assert.Equal(4, DockingPayment.GetPricePer4Hours(parked));
			parked.dockFleetID = "free";
			Assert.Equal(0, DockingPayment.GetPrice(20));

			Dialogue dialogue = WideDialogueBox();
			Player.planes[0].missingFuel = 1000;                                               // an empty tank
			JumpManager.SetFleet(FleetManager.GetFleetFromAllSystems("fr1"));
			MUI_data.SetFloat(eSlider.distToJump, 1f);
			FlightSettingsWindow w = MapWindow();
			w.gameObject.SetActive(true);
			Assert.Equal(Color.red, w.thrustTimeValue.color);
			int t0 = Player.GetTime();
			w.Jump();
			EngineHost.RunFrames(120);
			Assert.Equal("Not enough fuel for this flight.", dialogue.textMessage.text);
			Assert.Equal(t0, Player.GetTime());
			Assert.Empty(EngineHost.SceneLoads);
		}

		// no interception with fewer than 5 fleets around, on short flights, without enemies, or right after a short hop;
		// the chance falls with a faster flight but stays at least 1%
		[Fact]
		public void InterceptionChanceAndItsConditions()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			for (int i = 0; i < 4; i++) MapWorld.Fleet("x" + i, "P3_lo", eNation.union, eShip.frigate);
			Player.AddShip(eShip.P_transporter_A);
			Fleet target = FleetManager.GetFleetFromAllSystems("x0");
			Assert.Equal(0, Pirates.GetInterceptChance(0f));
			MapWorld.Fleet("x4", "P4_lo", eNation.union, eShip.frigate);
			Assert.Equal(60, Pirates.GetInterceptChance(0f));                                 // 60 + time % 25 at time 0
			Assert.Equal(20, Pirates.GetInterceptChance(0.5f));
			Assert.Equal(1, Pirates.GetInterceptChance(1f));

			Random.InitState(9);
			Assert.Equal(100, Pirates.TryToIntercept(target, 100));                           // no enemy of the player
			Nations.SetEnemy(eNation.player, eNation.pirates);
			Assert.Equal(14, Pirates.TryToIntercept(target, 14));                             // short flight
			Pirates.DontIntercept();
			Assert.Equal(100, Pirates.TryToIntercept(target, 100));
			Assert.False(Pirates.WasIntercepted());
			Assert.Null(FleetManager.GetFleetByID("fIDPirateInterceptors"));
		}

		// gate records saved and loaded (a finished gate without percent and parts), a gate added twice is kept once,
		// an empty save has no gates; a finished gate shows its last phase, charges for the jump and has no docking
		[Fact]
		public void GateRecordsAndAFinishedGate()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			JumpGates.LoadFromString("G1@200@45@7|G2@50|");
			Assert.True(JumpGates.Get("G2").IsCompleted);
			Assert.Equal(7, JumpGates.Get("G1").GetPartsNum());
			JumpGates.Add(new JumpGate("G2", 80));
			Assert.Equal("G1@200@45@7|G2@50|", JumpGates.GetSaveString());
			JumpGates.LoadFromString("");
			Assert.Null(JumpGates.Get("G1"));
			Assert.Equal("", JumpGates.GetSaveString());

			new A_CreateJumpgate { fleetID = "G3", createAtLocation = "W1", price = 50, percent = 100, nation = eNation.union }.LogicAction_Execute();
			Assert.True(JumpedWormholes.Has(SpaceMap.GetWormholeBetween("S0", "S1")));         // a finished gate opens its wormhole
			Player.spacePosition = FleetManager.GetFleetByID("G3").GetPosition();
			GameObject scene = Go("GateScene");
			scene.SetActive(false);
			JumpGateConstruction c = scene.AddComponent<JumpGateConstruction>();
			c.phases = Enumerable.Range(0, 10).Select(i => Go("Phase" + i, scene.transform)).ToArray();
			c.dockingTrigger = Go("Docking", scene.transform);
			c.jumpGateTrigger = GatePrefab(true).GetComponent<JumpGateTrigger>();
			scene.SetActive(true);
			Assert.True(c.phases[9].activeSelf);
			Assert.False(c.jumpGateTrigger.free);
			Assert.False(c.dockingTrigger.activeSelf);
		}

		// a finished gate (the gate fleet's own prefab) asks for its fee: without the credits it only tells the price;
		// paid, it opens and a squadron led by Bomber A passes it into the other system
		[Fact]
		public void FinishedGateAsksForItsFeeAndIsPassed()
		{
			TestWorld.Fresh();
			MissionScene(0, "W1", eShip.P_interceptor_A, () => {
				new A_CreateJumpgate { fleetID = "G1", createAtLocation = "W1", price = 500, percent = 100, nation = eNation.union }.LogicAction_Execute();
				Player.AddShip(eShip.P_bomber_A);
			});
			Dialogue dialogue = WideDialogueBox();
			GoldManager.Add(400 - GoldManager.Get());
			EngineHost.RunFrames(300);
			JumpGateTrigger gate = Object.FindObjectOfType<JumpGateTrigger>();
			Assert.Equal("The gate's fee is <color=#FFD33B>500cr</color>. You can't pay it.", dialogue.textMessage.text);
			Assert.False(gate.GetComponent<SphereCollider>().enabled);

			Dialogue.Close();
			GoldManager.Add(200);
			gate = Object.Instantiate(ShipsManager.GetPrefab(eShip.jumpGate)).GetComponentInChildren<JumpGateTrigger>();	// back at the gate
			EngineHost.RunFrames(300);
			Assert.StartsWith("Pay the gate's fee", dialogue.textMessage.text);
			dialogue.Yes();
			EngineHost.RunFrames(2);
			Assert.Equal(100, GoldManager.Get());
			Assert.Equal("The gate is open. Fly into it.", dialogue.textMessage.text);
			Dialogue.Close();
			EngineHost.RunFrames(1);
			Assert.True(gate.GetComponent<SphereCollider>().enabled);

			PlaneBody lead = PlayerSquadron.GetPlaneBody();
			Assert.Equal(eShipType.bomber, lead.shipType);
			gate.SendMessage("OnTriggerEnter", lead.GetComponent<Collider>());
			Assert.Equal("S1", Player.currentStarSystemID);
			EngineHost.RunFrames(120);
			Assert.Equal("mission", EngineHost.SceneLoads.Last());
		}
	}
}
