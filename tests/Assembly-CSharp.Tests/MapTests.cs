/*
 * Tests of the space map: the world built from the campaign's universe, map and space scaling,
 * planet orbits, location names and jumped wormholes, the map scene's components (solar-system and
 * galaxy views, fleet and jump-spot icons, fleet window, marked-fleet line, wheel zoom), and fleet
 * travel with save and load. Every test begins with TestWorld.Fresh(), and most then call
 * MapWorld.Build() and add fleets through MapWorld.Fleet. Scene objects are built by hand: most
 * are created inactive, their fields are wired (private ones by reflection), and then they are
 * activated, because Unity runs a component's start-up callbacks on activation. Static state such
 * as Player, JumpedWormholes, FleetMapSelection and FleetManager carries data between the world
 * and the components, and EngineHost.RunFrames advances frames where a result appears only after
 * an update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class MapTests
	{
		/// <summary>
		/// a named GameObject, parented only when a parent is given, so scene roots and children
		/// come from one helper.
		/// </summary>
		static GameObject Go(string name, Transform parent = null)
		{
			GameObject g = new GameObject(name);
			if (parent != null) g.transform.parent = parent;
			return g;
		}

		// an icon template as the map scene holds it: renderer, label child
		static GameObject Icon(string name, Transform parent)
		{
			GameObject g = Go(name, parent);
			g.AddComponent<MeshRenderer>();
			// the label is the icon's first child, which is where the assertions on the map look
			// for the text.
			Go("Label", g.transform).AddComponent<TextMesh>();
			return g;
		}

		// the galaxy map's line mesh: 4 vertex colours per wormhole connection
		static UniverseStarmap Starmap()
		{
			GameObject g = Go("Starmap");
			// kept inactive until the mesh filter is set, so the component never starts without
			// its mesh.
			g.SetActive(false);
			// eight vertices hold two connections of four each, so colors[0] belongs to the first
			// connection and colors[4] to the second; every alpha starts at 1.
			Mesh mesh = new Mesh { vertices = new Vector3[8], colors = Enumerable.Repeat(Color.white, 8).ToArray() };
			MeshFilter mf = g.AddComponent<MeshFilter>();
			mf.sharedMesh = mesh;
			UniverseStarmap sm = g.AddComponent<UniverseStarmap>();
			sm.connections = new[] { new UniverseStarmap.Connections(5, 6, 4), new UniverseStarmap.Connections(1, 0, 0) };
			// starmapMeshFilter is not public, so it is set by reflection before activation.
			typeof(UniverseStarmap).GetField("starmapMeshFilter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(sm, mf);
			g.SetActive(true);
			return sm;
		}

		// the world built from the campaign's Universe prefab; map/space scale; planets orbit with game time; names
		[Fact]
		public void WorldIsBuiltFromTheUniverseAndPlanetsOrbitWithTime()
		{
			TestWorld.Fresh();
			Player.Init();
			SpaceMap.BuildWorld();
			List<StarSystem> systems = SpaceMap.GetStarSystemsList();
			// a wormhole joins two systems, so at least two are needed for the loop below to mean
			// anything.
			Assert.True(systems.Count >= 2);
			foreach (Wormhole w in SpaceMap.GetWormholesList())
			{
				// both ends of every wormhole must resolve to wormhole locations in their own
				// systems.
				Assert.True(SpaceMap.GetStarSystem(w.system_A_ID).GetLocation(w.location_A_ID).IsWormhole);
				Assert.True(SpaceMap.GetStarSystem(w.system_B_ID).GetLocation(w.location_B_ID).IsWormhole);
			}
			Player.currentStarSystemID = SpaceMap.defaultStarSystemID;
			StarSystem ss = SpaceMap.GetCurrentStarSystem();
			SpaceLocation planet = ss.loc.First(l => l.orbit);
			// a planet's orbit spot has the planet's id with the suffix "_o".
			SpaceLocation orbit = ss.GetLocation(planet.id + "_o");
			SpaceLocation wormhole = ss.loc.First(l => l.IsWormhole);
			Vector3 p0 = planet.GetSpacePosition(), o0 = orbit.GetSpacePosition(), w0 = wormhole.GetSpacePosition();
			float a0 = planet.angle;

			// two days of game time, so the orbiting planet has a visible change of angle.
			Player.PassTime(48);
			SpaceMap.OrbitPlanets();
			Assert.NotEqual(p0, planet.GetSpacePosition());
			// the orbit spot's earlier angle is taken from its earlier position with Atan2; its
			// change must match the planet's to three decimals.
			Assert.Equal(planet.angle - a0, orbit.angle - (Mathf.Atan2(o0.y, o0.x)), 3);   // the orbit spot turns with its planet
			// wormholes do not orbit, so their position stays the same.
			Assert.Equal(w0, wormhole.GetSpacePosition());
			// orbiting keeps the planet at its orbital distance from the system centre.
			Assert.Equal(planet.distance, planet.GetSpacePosition().magnitude, 1);

			// the scale differs per axis: x = 500 maps to 1 and y = 500 maps to 0.6.
			Assert.Equal(new Vector3(1, 0.6f, 0), SpaceMap.Space2Map(new Vector3(500, 500, 0)));
			Vector3 v = new Vector3(1234, -567, 0);
			// Map2Space undoes Space2Map to within 0.01 for negative coordinates as well.
			Assert.True((SpaceMap.Map2Space(SpaceMap.Space2Map(v)) - v).magnitude < 0.01f);
		}

		// location names (Sol's planets by name, other systems' from the star list), wormholes jumped and saved
		[Fact]
		public void LocationNamesAndJumpedWormholes()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			// the full name joins the system name and the location name with a comma.
			Assert.Equal("Sol, Earth - orbit", SpaceLocationUtility.GetFullName("S0", "P3_o"));
			Assert.Equal("Mars - high orbit", SpaceMap.GetStarSystem("S0").GetLocation("P4_ho").GetName());
			string far = SpaceMap.GetStarSystem("S1").GetLocation("P1").GetName("S1");
			Assert.False(string.IsNullOrEmpty(far));
			Assert.Equal(far, SpaceMap.GetStarSystem("S1").GetLocation("P1").GetName("S1"));   // the same name every time
			// an unjumped wormhole has an empty label, so the target system is not shown.
			Assert.Equal("", SpaceMap.GetStarSystem("S0").GetLocation("W1").GetLabel());        // not jumped yet

			Wormhole w = SpaceMap.GetWormholeBetween("S1", "S0");
			// Add returns true for a new wormhole and false for one already recorded.
			Assert.True(JumpedWormholes.Add(w));
			Assert.False(JumpedWormholes.Add(w));
			// once jumped, the wormhole's label names the system it leads to.
			Assert.Equal("Vega", SpaceMap.GetStarSystem("S0").GetLocation("W1").GetLabel());
			// the pair was looked up as S1, S0 but is saved as S0$S1, with a trailing "|".
			Assert.Equal("S0$S1|", JumpedWormholes.GetSaveString());
			// loading an empty string clears the set.
			JumpedWormholes.LoadFromString("");
			Assert.False(JumpedWormholes.WasAnyWormholeJumped());
			JumpedWormholes.LoadFromString("S0$S1|");
			Assert.True(JumpedWormholes.Has(w));
		}

		// the solar-system map: sun, planets, ring, orbit, belt, wormhole, player icon, day text; galaxy lines of unjumped wormholes hidden
		[Fact]
		public void SolarSystemMapShowsSunPlanetsAndWormholes()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			// 50 hours is 2 × 24 + 2, which the day text shows as "Day: 2  2:00".
			Player.PassTime(50);
			UniverseStarmap starmap = Starmap();
			GameObject map = Go("Map");
			map.SetActive(false);
			SpaceMapInitializer init = map.AddComponent<SpaceMapInitializer>();
			init.iconGO = Icon("Icon", map.transform);
			init.ring = Go("Ring", map.transform);
			init.ring.AddComponent<MeshRenderer>();
			init.orbit = Go("Orbit", map.transform);
			init.belt = Go("Belt", map.transform);
			foreach (GameObject g in new[] { init.orbit, init.belt }) { g.AddComponent<MeshFilter>(); g.AddComponent<MeshRenderer>(); }
			init.orbit.AddComponent<RingsCreator>();
			init.belt.AddComponent<RingsCreator2>();
			SpaceMapPlayerIcon playerIcon = Go("Player", map.transform).AddComponent<SpaceMapPlayerIcon>();
			MapText day = Go("Day", map.transform).AddComponent<MapText>();
			day.text = day.gameObject.AddComponent<TextMesh>();
			// with the scaling checked above, (1000, 500) maps to (2, 0.6).
			Player.spacePosition = new Vector3(1000, 500, 0);
			map.SetActive(true);

			// the initializer puts its icons under a child named "Planets"; the first child is the
			// sun with its name on its label.
			Transform planets = map.transform.Find("Planets");
			string[] names = Enumerable.Range(0, planets.childCount).Select(i => planets.GetChild(i).name).ToArray();
			Assert.Equal("Sol", planets.GetChild(0).GetChild(0).GetComponent<TextMesh>().text);
			Assert.Contains("earth", names);
			Assert.Contains("mars", names);
			Assert.Contains("wormhole", names);
			Assert.Contains("Ring(Clone)", names);
			Assert.Contains("Orbit(Clone)", names);
			Assert.Contains("Belt(Clone)", names);
			Transform earth = planets.Cast<Transform>().First(t => t.name == "earth");
			Assert.Equal("Earth", earth.GetChild(0).GetComponent<TextMesh>().text);
			// each planet icon sits at its location's map position.
			Assert.Equal(SpaceMap.GetStarSystem("S0").GetLocation("P3").GetMapPosition(), earth.localPosition);
			Assert.Equal(new Vector3(2, 0.6f, 0), playerIcon.transform.localPosition);
			Assert.Equal("Day: 2  2:00", day.text.text);
			// the S0-S1 connection starts fully transparent because that wormhole has not been
			// jumped; the other stays opaque.
			Assert.Equal(0f, starmap.GetComponent<MeshFilter>().sharedMesh.colors[0].a);       // S0-S1 not jumped: hidden
			Assert.Equal(1f, starmap.GetComponent<MeshFilter>().sharedMesh.colors[4].a);

			// the pair is looked up here in the reverse order of the earlier test.
			JumpedWormholes.Add(SpaceMap.GetWormholeBetween("S0", "S1"));
			SpaceMap.HideWormholes();
			// deactivating and reactivating makes the initializer build the map again from the
			// changed set.
			map.SetActive(false);
			map.SetActive(true);
			EngineHost.RunFrames(1);                                                              // the old icons go at the frame's end
			Assert.Equal(1f, starmap.GetComponent<MeshFilter>().sharedMesh.colors[0].a);
			// a jumped wormhole no longer gets its own "wormhole" icon.
			Assert.DoesNotContain(map.transform.Find("Planets").Cast<Transform>(), t => t.name == "wormhole");
		}

		// galaxy map: star tags, scroll to the player's system, zoom to it
		[Fact]
		public void GalaxyMapScrollsToThePlayersStar()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			Player.currentStarSystemID = "S1";
			// StarTag.Setup writes the system's name into its text.
			StarTag tag = Go("Star").AddComponent<StarTag>();
			tag.text = Go("Text", tag.transform).AddComponent<TextMesh>();
			tag.icon = Go("Icon", tag.transform).AddComponent<MeshRenderer>();
			tag.Setup(SpaceMap.GetStarSystem("S1"));
			Assert.Equal("Vega", tag.text.text);

			GameObject zoomGo = Go("Zoom");
			ZoomGalaxy zoom = zoomGo.AddComponent<ZoomGalaxy>();
			zoom.min = 5; zoom.max = 50;
			GameObject scroll = Go("Scroll");
			scroll.SetActive(false);
			RestoreMapScroll rs = scroll.AddComponent<RestoreMapScroll>();
			rs.type = RestoreMapScroll.eMapScroll.galaxyMap;
			rs.galaxyZoom = zoom;
			scroll.SetActive(true);
			// RestoreMapScroll with the galaxyMap type scrolls to the player's current system and
			// sets the zoom between the given min and max.
			Assert.Equal(new Vector3(-200, -100, 0), scroll.transform.localPosition);
			Assert.Equal(new Vector3(0, 0, 11.73f), zoom.transform.localPosition);
		}
	
		// the fleet window as the map scene holds it
		static FleetWindow Window(Transform parent)
		{
			// the same layout serves as the clicked icon's fleetWindow and as a standalone window;
			// the demand text sits inside its own frame.
			GameObject g = Go("FleetWindow", parent);
			g.SetActive(false);
			FleetWindow w = g.AddComponent<FleetWindow>();
			w.text = Go("Text", g.transform).AddComponent<TextMesh>();
			w.textDemand = Go("Demand", Go("DemandFrame", g.transform).transform).AddComponent<TextMesh>();
			w.jumpButton = Go("Jump", g.transform);
			return w;
		}

		// fleet icons coloured by side, blinking when marked, a predicted path for moving fleets; a click opens the fleet window
		[Fact]
		public void FleetIconsShowFleetsPathsAndOpenTheWindow()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			Fleet station = MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital, eShip.station_A_landing_hangar);
			Fleet pirates = MapWorld.Fleet("pi1", "P4_o", eNation.pirates, eShip.frigate);
			// the hidden fleet must not get an icon, so only two icons are expected.
			MapWorld.Fleet("hid", "P4_lo", eNation.union, eShip.frigate).Hide();
			Nations.SetEnemy(eNation.player, eNation.pirates);
			pirates.FlyToFleet("st1");
			FleetMapSelection.Add("st1");

			GameObject map = Go("Map");
			map.SetActive(false);
			FleetInitializer init = map.AddComponent<FleetInitializer>();
			GameObject icon = Go("FleetIcon", map.transform);
			icon.AddComponent<MeshRenderer>();
			FleetIcon fi = icon.AddComponent<FleetIcon>();
			// ten materials named after eFleetType values 0..9, so the name on an icon's renderer
			// shows which fleet type picked it.
			fi.mat = Enumerable.Range(0, 10).Select(i => new Material((Shader)null) { name = ((eFleetType)i).ToString() }).ToArray();
			fi.enemyColor = Color.red; fi.friendColor = Color.green;
			fi.path = Go("Path", icon.transform);
			fi.path.AddComponent<MeshFilter>();
			fi.path.AddComponent<MeshRenderer>();
			fi.path.AddComponent<MapPath>();
			fi.fleetWindow = Window(map.transform).gameObject;
			// fleetIconGO is private and is set by reflection before activation.
			typeof(FleetInitializer).GetField("fleetIconGO", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(init, icon);
			map.SetActive(true);

			FleetIcon[] icons = map.transform.Find("Fleets").GetComponentsInChildren<FleetIcon>();
			Assert.Equal(2, icons.Length);
			FleetIcon st = icons.First(i => i.fleet == station), pi = icons.First(i => i.fleet == pirates);
			// Unity appends " (Instance)" when renderer.material copies the shared material, so
			// the name shows station_A was chosen.
			Assert.Equal("station_A (Instance)", st.GetComponent<Renderer>().material.name);
			// the pirates were made enemies of the player, so their icon has the enemy colour.
			Assert.Equal(Color.red, pi.GetComponent<Renderer>().material.GetColor("_Color"));
			Assert.Equal(SpaceMap.Space2Map(pirates.GetPosition()), pi.transform.localPosition);

			int hours = pirates.GetTimeToDestignation();
			Assert.True(hours >= 2);
			// paths are drawn for the given number of hours, here the whole time the pirates need.
			FleetsPaths.Update(hours);
			Assert.True(pi.path.activeSelf);
			Assert.Equal(2 * 32, pi.path.GetComponent<MapPath>().mesh.vertices.Length);
			// the station is not moving, so its path object stays inactive.
			Assert.False(st.path.activeSelf);

			Color before = st.GetComponent<Renderer>().material.GetColor("_Color");
			EngineHost.RunFrames(45);                                              // the marked station blinks white
			Assert.Equal(Color.white, st.GetComponent<Renderer>().material.GetColor("_Color"));
			// the station starts in the friend colour; being marked in FleetMapSelection is what
			// makes it blink.
			Assert.Equal(Color.green, before);

			st.Click();
			Assert.True(fi.fleetWindow.activeSelf);
			Assert.StartsWith("Union", st.fleetWindow.GetComponent<FleetWindow>().text.text);
			// the click also hands the fleet to JumpManager as the jump target.
			Assert.Equal("st1", JumpManager.GetFleet().GetID());
		}

		// the fleet window: nation, ships, docking, distance, jump button; a repeated click cycles the fleets on one spot
		[Fact]
		public void FleetWindowDescribesTheFleetAndCyclesFleetsOnOneSpot()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			Fleet station = MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital, eShip.station_A_landing_hangar);
			Fleet frigate = MapWorld.Fleet("fr1", "P3_o", eNation.mars, eShip.frigate);
			Fleet unknown = MapWorld.Fleet("un1", "P4_o", eNation.pirates, eShip.frigate);
			// the private state field is set to unknown by reflection, so the window shows the
			// signal text instead of the nation.
			typeof(Fleet).GetField("state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(unknown, eFleetState.unknown);
			Player.spacePosition = Vector3.zero;
			FleetWindow w = Window(null);
			w.gameObject.SetActive(true);

			w.Setup(station);
			// the distance is the fleet's distance from the player at the origin, times 0.05, cast
			// to int.
			Assert.Equal("Union\nShips: 2\n<color=#00FF00>Docking possible</color>\n\nDistance: " + (int)(station.GetPosition().magnitude * 0.05f), w.text.text);
			Assert.True(w.jumpButton.activeSelf);
			// calling Setup again on the fleet already shown moves to the next fleet on the same
			// spot, the Mars frigate, and a third call returns to the station.
			w.Setup(station);
			Assert.StartsWith("Mars\nShips: 1\n\nDistance", w.text.text);
			w.Setup(station);
			Assert.StartsWith("Union", w.text.text);
			w.Setup(unknown);
			Assert.StartsWith("Unknown signal", w.text.text);

			Player.spacePosition = station.GetPosition();
			w.Setup(frigate);
			// the player is at that spot, so the jump button is hidden.
			Assert.False(w.jumpButton.activeSelf);                                 // already there
		}

		// marked fleets are saved; the map line runs to the last marked fleet that still exists
		[Fact]
		public void MarkedFleetGetsALineFromThePlayer()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			Fleet station = MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital);
			FleetMapSelection.Add("st1");
			// ids are kept even when no such fleet exists.
			FleetMapSelection.Add("gone");
			Assert.True(FleetMapSelection.Exist("gone"));
			// removing an id that is not present changes nothing.
			FleetMapSelection.Remove("nothing");
			// ids are saved in the order added, each followed by "|".
			Assert.Equal("st1|gone|", FleetMapSelection.GetSaveString());
			FleetMapSelection.LoadFromString("st1|gone|");
			Assert.True(FleetMapSelection.HasAnyFleet());

			GameObject g = Go("FleetMapPath");
			g.SetActive(false);
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			MapPath path = g.AddComponent<MapPath>();
			FleetMapPath fmp = g.AddComponent<FleetMapPath>();
			fmp.start = Go("Start").transform;
			fmp.destination = Go("Destination").transform;
			g.SetActive(true);
			Assert.True(g.GetComponent<Renderer>().enabled);
			// the line ends at the station's map position, the last marked fleet that still
			// exists.
			Assert.Equal(SpaceMap.Space2Map(station.GetPosition()), fmp.destination.localPosition);
			Assert.Equal(6, path.mesh.vertices.Length);

			FleetMapSelection.Remove("st1");
			g.SetActive(false);
			g.SetActive(true);
			// only "gone" is left and no fleet has that id, so the line is hidden.
			Assert.False(g.GetComponent<Renderer>().enabled);
			FleetMapSelection.LoadFromString("");
			Assert.False(FleetMapSelection.HasAnyFleet());
		}

		// the mouse wheel zooms the system map and rescales the fleet icons, hi-res icons when close
		[Fact]
		public void WheelZoomsTheMapAndRescalesIcons()
		{
			TestWorld.Fresh();
			GameObject cam = Go("Camera");
			cam.AddComponent<Camera>();
			cam.AddComponent<MUI_Input>();
			GameObject zoomGo = Go("Zoom", Go("Scroll").transform);
			ZoomMap zoom = zoomGo.AddComponent<ZoomMap>();
			zoom.hiResFleets = new Texture2D(2, 2) { name = "hi" };
			zoom.lowResFleets = new Texture2D(2, 2) { name = "low" };
			Transform f = Go("F", Go("Fleets", zoomGo.transform).transform).transform;
			f.gameObject.AddComponent<MeshRenderer>();
			// the scroll parent's position is scaled by the zoom, so (1, 1) becomes (1.5, 1.5)
			// after the wheel turn below.
			zoomGo.transform.parent.localPosition = new Vector3(1, 1, 0);
			EngineHost.RunFrames(1);

			InputHost.SetAxis("Mouse ScrollWheel", 0.4f);
			EngineHost.RunFrames(1);
			// one wheel turn of 0.4 brings the zoom to 1.5.
			Assert.Equal(1.5f, zoom.zoom, 3);
			Assert.Equal(new Vector3(1.5f, 1.5f, 0), zoomGo.transform.parent.localPosition);
			// the fleet icon is scaled down as the map zooms in, and stays on the low-res texture
			// at this zoom.
			Assert.Equal(0.4f, f.localScale.x, 3);
			Assert.Equal("low", f.GetComponent<Renderer>().material.GetTexture("_MainTex").name);
			for (int i = 0; i < 20; i++)
			{
				InputHost.SetAxis("Mouse ScrollWheel", 0.4f);                      // a wheel turn each frame
				EngineHost.RunFrames(1);
			}
			Assert.Equal("hi", f.GetComponent<Renderer>().material.GetTexture("_MainTex").name);
			// after 20 turns the zoom stops at 6.
			Assert.Equal(6f, zoom.zoom, 3);                                        // clamped
		}

		// empty jump spots (orbits, space, wormholes) get icons; a click shows a temporary fleet in the window
		[Fact]
		public void EmptyLocationOpensTheWindowWithATemporaryFleet()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital);
			GameObject map = Go("Map");
			map.SetActive(false);
			JumpLocationsInitializer init = map.AddComponent<JumpLocationsInitializer>();
			init.iconGO = Go("JumpIcon", map.transform);
			JumpLocationIcon ji = init.iconGO.AddComponent<JumpLocationIcon>();
			ji.fleetWindow = Window(map.transform).gameObject;
			map.SetActive(true);

			JumpLocationIcon[] icons = map.transform.Find("JumpLocations").GetComponentsInChildren<JumpLocationIcon>();
			Assert.Equal(2, icons.Length);                                         // P4_o and the wormhole W1; P3_o has a fleet
			// the wormhole icon is found by its map position, since the icons are not told apart
			// otherwise.
			JumpLocationIcon w1 = icons.First(i => i.transform.localPosition == SpaceMap.GetCurrentStarSystem().GetLocation("W1").GetMapPosition());
			w1.Click();
			Fleet tmp = JumpManager.GetFleet();
			// clicking an empty spot makes a temporary fleet at that location for the window to
			// describe.
			Assert.True(FleetManager.IsTmpFleet(tmp));
			Assert.Equal("W1", tmp.GetSpaceLocationID());
			Assert.StartsWith("Unknown wormhole", ji.fleetWindow.GetComponent<FleetWindow>().text.text);
			icons.First(i => i != w1).Click();
			// the other icon is the empty orbit P4_o.
			Assert.StartsWith("Empty space", ji.fleetWindow.GetComponent<FleetWindow>().text.text);
		}
	
		// fleets fly to their target over game hours, arrive, are found by id in every system, survive save and load
		[Fact]
		public void FleetsFlyArriveAndAreSavedAndLoaded()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			Fleet station = MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital);
			Fleet ships = MapWorld.Fleet("tr1", "P4_o", eNation.union, eShip.transporter, eShip.frigate);
			ships.SetName("Convoy");
			ships.FlyToFleet("st1");
			int hours = ships.GetTimeToDestignation();
			Assert.True(ships.IsMoving());
			// half the travel time; integer division means that for hours = 5 the fleet moves 2
			// and has 3 to 4 left.
			FleetManager.MoveFleets(hours / 2);
			Assert.False(ships.atLocation);
			// a fleet in flight has no location id.
			Assert.Equal("", ships.GetSpaceLocationID(false));
			Assert.InRange(ships.GetTimeToDestignation(), hours - hours / 2, hours - hours / 2 + 1);

			// the save is taken in mid-flight, so the loaded fleet moves again and keeps its
			// destination fleet.
			string save = FleetManager.GetSaveString();
			FleetManager.MoveFleets(hours);
			Assert.True(ships.DoesReachedDestination());
			Assert.Equal("P3_o", ships.GetSpaceLocationID(false));

			FleetManager.LoadFromString(save);
			Fleet loaded = FleetManager.GetFleetFromAllSystems("tr1");
			// loading creates new fleet objects instead of updating the old ones.
			Assert.NotSame(ships, loaded);
			Assert.Equal("Convoy", loaded.GetMyName());
			Assert.Equal(2, loaded.GetSize());
			Assert.Equal("st1", loaded.GetDestFleetID());
			Assert.True(loaded.IsMoving());
			// an empty id finds no fleet.
			Assert.Null(FleetManager.GetFleetByID(""));
			Assert.Equal(eFleetType.station_A, FleetManager.GetFleetByID("st1").GetFleetType());
			// a transporter with a frigate is typed as carrier.
			Assert.Equal(eFleetType.carrier, loaded.GetFleetType());

			loaded.TryToRemoveOneShip(eShip.frigate);
			loaded.TryToRemoveOneShip(eShip.transporter);
			FleetManager.Check();                                                  // a fleet without ships is gone
			Assert.Null(FleetManager.GetFleetFromAllSystems("tr1"));
		}
	}
}
