using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Wingmen orders, aim assist, enemy waves and capital ships, ground units, the flight tutorial.
	// The battle scene is FlightTests.MissionScene.
	public class CombatTests
	{
		static ShipSteeringInterface Steering() => FlightTests.Steering();

		// the ship list window as the game holds it: a PlanesList inside PlaneSteering.shipList with one plane tag to copy
		static PlanesList ShipList()
		{
			// The tag built here is the template the PlanesList copies for each ship.
			GameObject list = PlaneSteering.instance.shipList;
			GameObject tagGo = new GameObject("planeTag");
			tagGo.transform.parent = list.transform;
			PlaneTag tag = tagGo.AddComponent<PlaneTag>();
			GameObject Child(string name)
			{
				GameObject go = new GameObject(name);
				go.transform.parent = tagGo.transform;
				// Every child gets a renderer because hp and the button alphas are read through
				// Renderer.
				go.AddComponent<MeshRenderer>();
				return go;
			}
			tag.tn = Child("name").AddComponent<TextMesh>();
			tag.ts = Child("type").AddComponent<TextMesh>();
			// The buttons used here are 0 for fighter attacks, 2 for guns, 4 for send home and 5
			// for control.
			tag.buttons = new GameObject[6];
			for (int i = 0; i < 6; i++) tag.buttons[i] = Child("button" + i);
			tag.jumpedOutInfo = Child("jumpedOut");
			tag.hp = Child("hp").GetComponent<Renderer>();
			tag.selector = Child("selector").transform;
			PlanesList pl = list.AddComponent<PlanesList>();
			pl.planeTag = tagGo;
			return pl;
		}

		static PlaneTag TagOf(PlaneBody pb)
		{
			foreach (PlaneTag t in Object.FindObjectsOfType<PlaneTag>())
				if (t.gameObject.activeInHierarchy && t.tn.text.StartsWith(pb.GetPlaneName())) return t;
			return null;
		}

		// the list flag opens the ship list with a tag per ship; the wingman's tag switches off its guns
		// and fighter attacks, and "control" hands the player that ship
		[Fact]
		public void WingmanTagGivesOrdersAndTakesControl()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A, eShip.P_interceptor_A);
			ShipList();
			// 130 frames at 60 per second is just past the 2 s after which steering is enabled.
			EngineHost.RunFrames(130);
			PlaneBody[] planes = PlayerSquadron.GetPlanes();
			// The wingman is given a name so TagOf can find its tag.
			planes[1].myName = "Wing";
			Steering().openList = true;
			EngineHost.RunFrames(3);
			Assert.True(PlaneSteering.instance.shipList.activeSelf);
			PlaneTag wing = TagOf(planes[1]);
			Assert.NotNull(wing);
			Assert.True(wing.buttons[4].activeSelf);	// "send home" only for wingmen
			Assert.Contains("(you)", TagOf(planes[0]).tn.text);
			AIPilot pilot = planes[1].GetComponent<AIPilot>();
			bool guns = pilot.useProjectiles, fighters = pilot.attackFighters;
			wing.PressButton(2);
			wing.PressButton(0);
			Assert.Equal(!guns, pilot.useProjectiles);
			Assert.Equal(!fighters, pilot.attackFighters);
			// The order is also stored on the wingman's player ship, as 1 or 0.
			Assert.Equal(pilot.attackFighters ? 1 : 0, planes[1].GetPlayerPlane().attackFighters);
			// A button shows alpha 1 when its order is on and 0.5 when it is off.
			Assert.Equal(pilot.useProjectiles ? 1f : 0.5f, wing.buttons[2].GetComponent<Renderer>().material.GetFloat("_Alpha"));
			wing.PressButton(5);
			Assert.Same(planes[1], PlayerSquadron.GetPlaneBody());
			Assert.Equal(ShipInputInterface.eContolledBy.player, planes[1].sii.controlledBy);
			Assert.False(wing.buttons[4].activeSelf);
		}

		// the crosshair around the aimed target as the mission UI holds it
		static CrosshairAimNew AimCrosshair()
		{
			new GameObject("AimComputer").AddComponent<AimComputer>();
			GameObject go = new GameObject("CrosshairAim");
			CrosshairAimNew c = go.AddComponent<CrosshairAimNew>();
			c.distance = new GameObject("distance").AddComponent<TextMesh>();
			c.right = new GameObject("right").transform;
			c.left = new GameObject("left").transform;
			c.right.parent = c.left.parent = go.transform;
			c.hp = new GameObject("hp").AddComponent<MeshRenderer>();
			c.shield = new GameObject("shield").AddComponent<MeshRenderer>();
			return c;
		}

		// with the aim flag the enemy near the screen centre is locked: the steering is pulled towards it,
		// the crosshair marks it with its distance in green (near) and its HP bar follows the hits
		[Fact]
		public void AimLocksTheEnemyAheadAndSteersTowardsIt()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			CrosshairAimNew cross = AimCrosshair();
			EngineHost.RunFrames(60);
			PlaneBody me = PlayerSquadron.GetPlaneBody();
			Hull enemy = FlightTests.EnemyAhead(150);
			// The AI is off so the enemy stays where it is put.
			enemy.GetComponent<AIPilot>().enabled = false;
			// The enemy is moved 20 m to the side so it is off centre and the steering has to
			// correct.
			enemy.transform.position += me.transform.right * 20f;
			for (int i = 0; i < 5; i++)
			{
				// The aim flag is set again every frame. Without it the lock is let go, as checked
				// below.
				Steering().aim = true;
				EngineHost.RunFrames(1);
			}
			Assert.Same(enemy, AimComputer.GetAimTarget());
			Assert.True(AimComputer.IsAiming());
			Assert.True(AimComputer.ModifyJoystick(Vector2.zero).x < 0f);	// turn right
			Assert.StartsWith("<color=#22FF22>", cross.distance.text);
			Assert.True(cross.right.gameObject.activeSelf);
			enemy.Hit(30f);
			Steering().aim = true;
			EngineHost.RunFrames(1);
			// The HP bar's progress equals the target's damage.
			Assert.Equal(enemy.GetDamage(), cross.hp.material.GetFloat("_progress"));
			Assert.True(enemy.GetDamage() > 0f);
			EngineHost.RunFrames(3);	// no aim flag: the lock is let go and the crosshair hides
			Assert.Null(AimComputer.GetAimTarget());
			Assert.False(cross.right.gameObject.activeSelf);
		}

		// a squadron as Fleet.SpawnSquadrons sets one up; the mission task starts it
		static Squadron SquadronOf(eShip ship, int count, int waveSize, eParty party, Vector3 pos, bool now = true)
		{
			GameObject go = new GameObject("Squadron " + ship);
			go.transform.position = pos;
			Squadron sq = go.AddComponent<Squadron>();
			sq.prefab = ShipsManager.GetPrefab(ship, false);
			sq.countStart = count;
			sq.waveSize = waveSize;
			sq.party = party;
			sq.nation = party == eParty.enemy ? eNation.pirates : eNation.union;
			// The squadron has an empty fleet ID because it belongs to no fleet.
			sq.fleetID = "";
			sq.deployImmediately = now;
			sq.Refresh();
			// Resetting the task is what starts the squadron.
			new Task { type = eTask.destroyEnemy, squadron = sq }.Reset();
			return sq;
		}

		static List<GameObject> Spawned(string prefabName)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (PlaneBody pb in Object.FindObjectsOfType<PlaneBody>())
				if (pb.name.StartsWith(prefabName) && pb.IsAlive()) list.Add(pb.gameObject);
			return list;
		}

		// a squadron sends its ships in waves: the first wave in column, the next one when the first is down
		[Fact]
		public void SquadronSendsWavesInColumn()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			Squadron sq = SquadronOf(eShip.pirate_class_1, 3, 2, eParty.enemy, new Vector3(0, 500, 2000), false);
			sq.formation = eFormation.column;
			// This is 3.25 s, enough for the first delayed wave.
			EngineHost.RunFrames(60 * 3 + 15);
			List<GameObject> wave = Spawned("pirate_class_1");
			Assert.Equal(2, wave.Count);
			// The count includes the ship still to come, not only those flying.
			Assert.Equal(3, sq.GetCount());
			Vector3 d = wave[1].transform.position - wave[0].transform.position;
			Assert.True(Mathf.Abs(Vector3.Dot(d, sq.transform.forward)) > 30f);	// one behind the other, 60 m apart
			Assert.True(Mathf.Abs(Vector3.Dot(d, sq.transform.right)) < 15f);
			// Eliminating the first wave makes the squadron send its last ship.
			sq.Eliminate();
			EngineHost.RunFrames(60 * 4);
			Assert.Equal(1, sq.GetFlyingCount());
			Assert.Equal(1, sq.GetCount());
		}

		// capital ships join their party's formation and sail the naval track of the scene
		[Fact]
		public void CapitalShipsTakeFormationSlotsAndSailTheTrack()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			GameObject trackGo = new GameObject("EnemyTrack");
			TrackBoat track = trackGo.AddComponent<TrackBoat>();
			track.enemyShip = true;
			// The loop is a 4 km square, and its first leg runs east along z = 3000.
			Vector3[] corners = { new Vector3(0, 0, 3000), new Vector3(4000, 0, 3000), new Vector3(4000, 0, 7000), new Vector3(0, 0, 7000) };
			track.point = new Transform[4];
			for (int i = 0; i < 4; i++)
			{
				track.point[i] = new GameObject("node" + i).transform;
				track.point[i].position = corners[i];
			}
			Squadron sq = SquadronOf(eShip.cruiser, 2, 2, eParty.enemy, new Vector3(100, 0, 3200));
			EngineHost.RunFrames(20);
			List<GameObject> ships = Spawned("cruiser");
			Assert.Equal(2, ships.Count);
			Vector3 start0 = ships[0].transform.position;
			Vector3 d = ships[1].transform.position - start0;	// slot 1 is 700 m right and 500 m behind slot 0, the formation heads east
			// Heading east, the slot's 500 m behind gives -x and its 700 m right gives -z.
			Assert.InRange(d.x, -540f, -460f);
			Assert.InRange(d.z, -740f, -660f);
			// Capital ships stay at sea level.
			Assert.Equal(0f, start0.y, 1);
			float v = ships[0].GetComponent<Ship>().GetSpeed();
			Assert.True(v > 0f);	// given the track
			Assert.Equal(0, new Task { type = eTask.destroyEnemy, squadron = sq }.GetInterceptorsCount());	// cruisers are no interceptors
			EngineHost.RunFrames(60 * 5);
			Vector3 moved = ships[0].transform.position - start0;	// sails east along the first leg at its track speed
			// The run lasts 5 s. A window of 4 to 5.5 s of travel at track speed leaves room for
			// the start.
			Assert.InRange(moved.x, v * 4f, v * 5.5f);
			Assert.InRange(Mathf.Abs(moved.z), 0f, v);
			Assert.Equal(0f, ships[0].transform.position.y, 1);
		}

		// two capital ships too close are pushed apart; a friendly carrier with no targets around moves to the centre
		[Fact]
		public void CapitalShipsKeepApartAndTheCarrierIsCentred()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			Squadron carrier = SquadronOf(eShip.carrier, 1, 1, eParty.friend, new Vector3(900, 300, -800));
			EngineHost.RunFrames(10);
			GameObject c = Spawned("carrier")[0];
			Assert.True(new Vector2(c.transform.position.x, c.transform.position.z).magnitude < 50f);	// was 1200 m out
			Squadron cruisers = SquadronOf(eShip.cruiser, 2, 2, eParty.enemy, new Vector3(0, 800, 3000));
			EngineHost.RunFrames(20);
			List<GameObject> ships = Spawned("cruiser");
			// The second cruiser is forced to 100 m from the first.
			ships[1].transform.position = ships[0].transform.position + Vector3.right * 100f;
			EngineHost.RunFrames(60 * 6);
			Assert.True((ships[1].transform.position - ships[0].transform.position).magnitude > 150f);
		}

		// the message box of the mission UI, where the tutorial texts show
		static Message MessageBox()
		{
			GameObject go = new GameObject("Message");
			// The object stays inactive until text and bkg are set.
			go.SetActive(false);
			Message m = go.AddComponent<Message>();
			m.text = new GameObject("text").AddComponent<TextMesh>();
			m.bkg = new GameObject("bkg");
			go.SetActive(true);
			return m;
		}

		// the campaign enables the tutorial; in flight it asks to turn, then to find the enemy, to target it,
		// and ends when the enemy is down; the step goes into the save
		[Fact]
		public void FlightTutorialLeadsFromTurningToTheKill()
		{
			TestWorld.Fresh();
			// Mission 1 has a pirate, which the tutorial uses as its enemy.
			FlightTests.MissionScene(1, eShip.P_interceptor_A);
			new A_EnableTutorial().LogicAction_Execute();
			Message msg = MessageBox();
			new GameObject("AimComputer").AddComponent<AimComputer>();
			new GameObject("Tutorial").AddComponent<Tutorial>();
			EngineHost.RunFrames(60 * 3);	// steering is enabled 2 s into the mission
			Assert.Equal((int)eTutorial.go_for_it, Tutorial.GetStep());
			Assert.Equal("Turn your ship with the mouse", msg.text.text);
			PlaneBody me = PlayerSquadron.GetPlaneBody();
			me.SetHeading(me.heading + 60f);	// what the fly input turns
			EngineHost.RunFrames(12);
			Assert.Equal((int)eTutorial.flying, Tutorial.GetStep());
			Assert.Equal("Fly on and find the enemy", msg.text.text);
			Hull enemy = System.Array.Find(Object.FindObjectsOfType<Hull>(), h => h.party == eParty.enemy);	// the mission's pirate comes near
			enemy.GetComponent<AIPilot>().enabled = false;
			// The pirate is put 300 m ahead with the same heading, within reach for the "enemy
			// near" step.
			enemy.transform.position = me.transform.position + me.transform.forward * 300f;
			enemy.transform.rotation = me.transform.rotation;
			EngineHost.RunFrames(12);
			Assert.Equal((int)eTutorial.enemy_near_targeting, Tutorial.GetStep());
			for (int i = 0; i < 12; i++)
			{
				Steering().aim = true;
				EngineHost.RunFrames(1);
			}
			Assert.Equal((int)eTutorial.find_target, Tutorial.GetStep());
			EngineHost.RunFrames(12);	// the lock let go: back to targeting
			Assert.Equal((int)eTutorial.enemy_near_targeting, Tutorial.GetStep());
			enemy.Kill();
			EngineHost.RunFrames(60 * 2);
			Assert.True(Tutorial.IsFinished());
			// The step is reset after saving, so only the reload through Init can bring "finished"
			// back.
			Player.Save();
			Tutorial.SetStep(eTutorial.start);
			Player.Init();
			Assert.True(Tutorial.IsFinished());
		}

		static Transform[] Nodes(params Vector3[] at)
		{
			Transform[] nodes = new Transform[at.Length];
			for (int i = 0; i < at.Length; i++)
			{
				nodes[i] = new GameObject("node" + i).transform;
				nodes[i].position = at[i];
			}
			return nodes;
		}

		// ground stations of a base are laid out on a hex grid around the first, on the asteroid base in space
		[Fact]
		public void GroundStationsFormAHexLayoutOnTheAsteroidBase()
		{
			TestWorld.Fresh();
			new GameObject("Masks").AddComponent<Masks>();
			// The reset clears the layout, so station 0 lands at the centre.
			GroundStation.Reset();
			GroundStation[] st = new GroundStation[8];
			for (int i = 0; i < st.Length; i++)
				st[i] = new GameObject("station" + i).AddComponent<GroundStation>();
			Assert.NotNull(GameObject.Find("Asteroid_Base(Clone)"));
			Assert.Equal(0f, new Vector2(st[0].transform.position.x, st[0].transform.position.z).magnitude, 1);
			// Stations 1 to 6 form the first hex ring at 250 m, and station 7 opens the second
			// ring at 500 m.
			Assert.Equal(250f, new Vector2(st[3].transform.position.x, st[3].transform.position.z).magnitude, 1);
			Assert.Equal(500f, new Vector2(st[7].transform.position.x, st[7].transform.position.z).magnitude, 1);
			Assert.True(GroundStation.Exist());
		}

		// a vehicle drives its track loop node to node; a boat sails the traffic track (not the warships' one)
		[Fact]
		public void VehiclesAndBoatsFollowTheirLoops()
		{
			TestWorld.Fresh();
			Track road = new GameObject("road").AddComponent<Track>();
			road.point = Nodes(new Vector3(0, 0, 0), new Vector3(0, 0, 100), new Vector3(100, 0, 100));
			TrackVehicle car = new GameObject("car").AddComponent<TrackVehicle>();
			car.transform.position = new Vector3(0, 0, 5);
			// The warships' track is marked enemyShip so that the boat must pick the sea track
			// instead.
			TrackBoat warships = new GameObject("warships").AddComponent<TrackBoat>();
			warships.enemyShip = true;
			warships.point = Nodes(new Vector3(0, 0, 5000), new Vector3(100, 0, 5000));
			TrackBoat sea = new GameObject("sea").AddComponent<TrackBoat>();
			sea.point = Nodes(new Vector3(1000, 0, 0), new Vector3(1000, 0, 800), new Vector3(1800, 0, 800));
			TrackVehicleBoat boat = new GameObject("boat").AddComponent<TrackVehicleBoat>();
			boat.transform.position = new Vector3(1000, 0, 10);
			EngineHost.RunFrames(2);
			// The car starts 5 m from node 0, so it heads for node 1.
			Assert.Same(road.point[1], car.node);
			Assert.Same(sea.point[1], boat.node);
			EngineHost.RunFrames(60 * 10);	// 100 m at 10 m/s: at the second node, heading for the third
			Assert.Same(road.point[2], car.node);
			Assert.True(car.transform.position.z > 80f);
			Assert.True(boat.transform.position.z > 50f);
		}

		// artillery fires its shot animation after its first wait; the army registry gives a nation's equipment
		[Fact]
		public void ArtilleryFiresAndTheArmyGivesEquipment()
		{
			TestWorld.Fresh();
			GameObject gun = new GameObject("artillery");
			// The gun stays inactive until its animation and fields are set.
			gun.SetActive(false);
			Artillery a = gun.AddComponent<Artillery>();
			a.anim = gun.AddComponent<Animation>();
			// The clip is 100 s long, so it is still playing when checked.
			a.anim.clip = new AnimationClip { name = "shoot", length = 100f };
			a.shootAnimName = "shoot";
			a.shootPos = gun.transform;
			gun.SetActive(true);
			// 10 s is under the shortest wait of 15 s.
			EngineHost.RunFrames(60 * 10);
			Assert.False(a.anim.isPlaying);	// waits 15-25 s
			// 26 s in total is past the longest wait of 25 s.
			EngineHost.RunFrames(60 * 16);
			Assert.True(a.anim.isPlaying);
			GameObject fighter = ArmyManager.Get(eNation.pirates, eqType.fighter);
			Assert.StartsWith("pirate_class_", fighter.name);
			Assert.Equal("cruiser", ArmyManager.Get(eNation.pirates, eqType.capitalShip).name);
			Assert.False(ArmyManager.Has(eNation.mars, eqType.station));
			Assert.Null(ArmyManager.Get(eNation.mars, eqType.station));
		}

		// a friendly station's turret finds the enemy fighter above it within its range, turns to it and fires
		[Fact]
		public void StationTurretTurnsToTheEnemyAndFires()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(30);
			GameObject station = new GameObject("GunStation");
			station.SetActive(false);
			Transform me = PlayerSquadron.GetPlaneBody().transform;
			station.transform.position = me.position + me.forward * 600f - Vector3.up * 200f;	// guns fire only within 1.5 km of the camera
			station.AddComponent<Hull>().party = eParty.friend;
			GameObject turret = new GameObject("Turret");
			turret.transform.parent = station.transform;
			turret.transform.localPosition = Vector3.zero;
			GameObject gunGo = new GameObject("PlasmaGun");
			gunGo.transform.parent = turret.transform;
			gunGo.transform.localPosition = Vector3.up * 5f;
			new GameObject("_Barrel").transform.parent = gunGo.transform;
			Cannon gun = gunGo.AddComponent<Cannon>();
			gun.cannonType = eCannonType.plasmaGun;
			gun.missileType = eMissile.plasma;
			CannonAI ai = gunGo.AddComponent<CannonAI>();
			ai.turret = turret.transform;
			ai.barrel = gunGo.transform;
			// The station is activated only after the turret and gun are wired.
			station.SetActive(true);
			// The enemy is 150 m to the side, 150 m up and 80 m ahead of the station.
			GameObject e = Object.Instantiate(ShipsManager.GetPrefab(eShip.pirate_class_1), station.transform.position + new Vector3(-150, 150, 80), Quaternion.identity);
			e.SendMessage("SetParty", eParty.enemy);
			e.GetComponent<AIPilot>().enabled = false;
			e.GetComponent<PlaneBody>().enabled = false;	// hangs there as a target
			int ammo = gun.GetAmmo();
			EngineHost.RunFrames(60 * 7);
			Assert.Same(e.GetComponent<Hull>(), ai.target);
			Vector3 v = e.transform.position - turret.transform.position;
			v.y = 0;
			// The turret must face the target horizontally within about 25 degrees (cos 0.9).
			Assert.True(Vector3.Dot(v.normalized, turret.transform.forward) > 0.9f);
			// Either the gun spent ammo or the target took damage.
			Assert.True(gun.GetAmmo() < ammo || e.GetComponent<Hull>().GetDamage() > 0f);
		}

		// a hint shows only at its own step (or steps), hides while another window covers it,
		// and is removed once the tutorial is past it
		[Fact]
		public void TutorialHintsShowOnlyAtTheirSteps()
		{
			TestWorld.Fresh();
			Tutorial.Activate();
			GameObject one = new GameObject("hintTurn");
			one.AddComponent<MeshRenderer>();
			one.AddComponent<ShowWhenTutorial>().step = eTutorial.go_for_it;
			GameObject many = new GameObject("hintAim");
			many.AddComponent<BoxCollider>();
			ShowWhenTutorials m = many.AddComponent<ShowWhenTutorials>();
			m.steps = new[] { eTutorial.enemy_near_targeting, eTutorial.find_target };
			m.deleteStep = eTutorial.find_target;
			GameObject window = new GameObject("window");
			window.SetActive(false);
			// The hint hides while this window is active.
			m.hideIfObjectActive = new[] { window };
			EngineHost.RunFrames(20);
			Assert.False(one.GetComponent<Renderer>().enabled);	// step start
			Tutorial.SetNextStep();
			EngineHost.RunFrames(20);
			Assert.True(one.GetComponent<Renderer>().enabled);
			Tutorial.SetStep(eTutorial.find_target);
			EngineHost.RunFrames(20);
			Assert.False(one.GetComponent<Renderer>().enabled);
			Assert.True(many.GetComponent<BoxCollider>().enabled);
			window.SetActive(true);
			EngineHost.RunFrames(20);
			Assert.False(many.GetComponent<BoxCollider>().enabled);
			Tutorial.SetStep(eTutorial.finished);
			EngineHost.RunFrames(20);
			// Reaching the deleteStep destroys the hint. Unity's == then reports it as null.
			Assert.True(many == null);
			Assert.True(one != null);	// kept until 5 steps past its own
		}

		// with the tutorial finished (a new game's default) the mission runs no tutorial and shows no text
		[Fact]
		public void FinishedTutorialStaysSilentInFlight()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			Assert.True(Tutorial.IsFinished());
			Message msg = MessageBox();
			new GameObject("Tutorial").AddComponent<Tutorial>();
			EngineHost.RunFrames(60 * 3);
			Assert.False(msg.text.gameObject.activeSelf);
			Assert.True(Tutorial.IsFinished());
		}

		// in back-cannon mode a target ahead of the ship is not kept, and aiming without a ship does nothing
		[Fact]
		public void BackCannonAimKeepsOnlyTargetsBehind()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			new GameObject("AimComputer").AddComponent<AimComputer>();
			EngineHost.RunFrames(60);
			PlaneBody me = PlayerSquadron.GetPlaneBody();
			Hull enemy = FlightTests.EnemyAhead(150);
			enemy.GetComponent<AIPilot>().enabled = false;
			EngineHost.RunFrames(1);
			// Aiming with no ship clears the target and does nothing else.
			AimComputer.Aim(null, false);
			Assert.Null(AimComputer.GetAimTarget());
			// In back-cannon mode the enemy ahead is not taken.
			AimComputer.Aim(me, true);
			Assert.Null(AimComputer.GetAimTarget());
			Assert.False(AimComputer.IsValidPos(AimComputer.GetAimPos()) && AimComputer.IsAiming());
			AimComputer.Aim(me, false);
			Assert.Same(enemy, AimComputer.GetAimTarget());
		}

		// a squadron that has not sent a wave yet counts its ships to come; eliminating it then is harmless;
		// a formation with all slots taken leaves a further ship where it is
		[Fact]
		public void SquadronCountsBeforeDeployAndFullFormationLeavesShipsInPlace()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			Squadron sq = SquadronOf(eShip.pirate_class_1, 4, 2, eParty.enemy, new Vector3(0, 500, 2000), false);
			// Eliminating before any wave has flown leaves all 4 ships counted.
			sq.Eliminate();
			Assert.Equal(4, sq.GetCount());
			Assert.Equal(4, sq.GetInterceptorsCount());
			// Seven cruisers are sent into a formation of six slots.
			Squadron big = SquadronOf(eShip.cruiser, 7, 7, eParty.enemy, new Vector3(0, 0, 9000));
			EngineHost.RunFrames(40);
			List<GameObject> ships = Spawned("cruiser");
			Assert.Equal(7, ships.Count);
			Vector3 first = ships[0].transform.position;
			int inSlots = 0;
			foreach (GameObject s in ships)
				foreach (Vector3 slot in new[] { Vector3.zero, new Vector3(700, 0, -500), new Vector3(-700, 0, -500), new Vector3(0, 0, -1000), new Vector3(1400, 0, -1000), new Vector3(-1400, 0, -1000) })
					if ((s.transform.position - first - slot).magnitude < 60f) inSlots++;
			// Six ships sit in slots, and the seventh stays where it was.
			Assert.Equal(6, inSlots);
		}

		// "send home" asks first; on yes the wingman leaves the battle, its tag shows it jumped out
		// and further orders to it are ignored
		[Fact]
		public void SendingAWingmanHomeAsksAndThenIgnoresOrders()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A, eShip.P_interceptor_A);
			ShipList();
			Dialogue dialogue = EconomyWorld.DialogueBox();
			EngineHost.RunFrames(130);
			PlaneBody[] planes = PlayerSquadron.GetPlanes();
			planes[1].myName = "Wing";
			Steering().openList = true;
			EngineHost.RunFrames(3);
			PlaneTag wing = TagOf(planes[1]);
			wing.PressButton(4);
			EngineHost.RunFrames(1);
			Assert.True(Dialogue.IsVisible());
			// The wingman stays until the question is answered.
			Assert.True(planes[1].gameObject.activeSelf);
			dialogue.Yes();
			EngineHost.RunFrames(2);
			Assert.False(planes[1].gameObject.activeSelf);
			// The ship that left loses its pilot, so later orders have nothing to act on.
			Assert.Null(planes[1].GetComponent<AIPilot>());
			Assert.True(wing.jumpedOutInfo.activeSelf);
			Assert.False(wing.buttons[0].activeSelf);
			wing.PressButton(5);	// ignored: nobody to hand over
			Assert.Same(planes[0], PlayerSquadron.GetPlaneBody());
		}
	}
}
