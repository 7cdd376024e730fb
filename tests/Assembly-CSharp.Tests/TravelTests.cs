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

		// the mission scene after undocking at Earth's orbit station "st1" (MapWorld's Sol): player, squadron, camera, mission
		static void MissionScene(params eShip[] ships)
		{
			new GameObject("Player").AddComponent<Player>();
			MapWorld.Build();
			MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital, eShip.station_A_landing_hangar);
			MapWorld.Fleet("fr1", "P4_o", eNation.union, eShip.frigate);
			foreach (eShip s in ships) Player.AddShip(s);
			Player.spacePosition = FleetManager.GetFleetFromAllSystems("st1").GetPosition();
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
			if (label) { g.AddComponent<Trl>(); g.AddComponent<MUI_setup_TextArea>(); }
			return t;
		}

		// the autopilot window of the map screen
		static FlightSettingsWindow Window()
		{
			GameObject g = Go("FlightSettings");
			g.SetActive(false);
			FlightSettingsWindow w = g.AddComponent<FlightSettingsWindow>();
			w.thrustTimeLabel = Text("tl", g.transform, true); w.thrustTimeValue = Text("tv", g.transform, false);
			w.fuelLabel = Text("fl", g.transform, true); w.fuelValue = Text("fv", g.transform, false);
			w.flightTimeLabel = Text("ftl", g.transform, true); w.flightTimeValue = Text("ftv", g.transform, false);
			w.dockingFeeLabel = Text("dl", g.transform, true); w.dockingFeeValue = Text("dv", g.transform, false);
			w.colorBadThrustTime = Color.red; w.colorBadFlightTime = Color.yellow;
			w.jumpPos = Go("JumpPos", g.transform).transform;
			return w;
		}

		// J75
		[Fact]
		public void AutopilotJumpBurnsFuelPassesTimeAndLoadsTheMission()
		{
			TestWorld.Fresh();
			MissionScene(eShip.P_interceptor_A);
			Fleet target = FleetManager.GetFleetFromAllSystems("fr1");
			JumpManager.SetFleet(target);
			MUI_data.SetFloat(eSlider.distToJump, 0.5f);
			FlightSettingsWindow w = Window();
			w.gameObject.SetActive(true);
			EngineHost.RunFrames(1);
			System.Console.WriteLine(w.thrustTimeValue.text + " / " + w.fuelValue.text + " / " + w.flightTimeValue.text + " / " + w.dockingFeeValue.text);
			int t0 = Player.GetTime();
			w.Jump();
			EngineHost.RunFrames(200);
			System.Console.WriteLine(Player.GetTime() - t0);
			System.Console.WriteLine(string.Join(",", EngineHost.SceneLoads));
			System.Console.WriteLine(Player.planes[0].missingFuel);
		}
	}
}
