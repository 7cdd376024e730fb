using System;
using UnityEngine;
using static GameTests.MuiTests;

namespace GameTests
{
	// A small world for the economy and quest tests, made through the game's own paths (Player.Init, the campaign's logic
	// actions): one star system, four stations of the three corporations and a neutral nation far apart, pirates at war with the player,
	// the player docked at the first with one transporter, and the dialogue box the base scene holds.
	public static class EconomyWorld
	{
		public static Dialogue Dlg;
		public const string Home = "ST_HOME", Trans = "ST_TRANS", Sec = "ST_SEC", Syn = "ST_SYN";

		public static void Build(int gold = 1000)
		{
			// A fresh engine first, then Player.Init, before any logic action touches player
			// state.
			TestWorld.Fresh();
			Player.Init();
			GameObject u = new GameObject("Universe");
			Run<A_AddStarSystem>(u, a => { a.id = "S1"; a.systemName = "Sol"; a.farOrbit = 6000; });
			Run<A_SetDefaultStarSystem>(u, a => a.id = "S1");
			// L1 is close in at 500. L2–L4 are at 2500, a quarter turn apart. L5–L8 are at 4000 on
			// the diagonals.
			Location(u, "L1", 500, 0);
			Location(u, "L2", 2500, 90);
			Location(u, "L3", 2500, 180);
			Location(u, "L4", 2500, 270);
			Location(u, "L5", 4000, 45);
			Location(u, "L6", 4000, 135);
			Location(u, "L7", 4000, 225);
			Location(u, "L8", 4000, 315);
			Player.currentStarSystemID = "S1";
			// Cleared, so the tests find only the messages their own actions send.
			Inbox.GetList().Clear();
			Nations.SetEnemy(eNation.player, eNation.pirates);
			Station(Home, "L1", eNation.neutral, "Home");
			Station(Trans, "L2", eNation.transport, "Trans Hub");
			Station(Sec, "L3", eNation.security, "Delta Post");
			Station(Syn, "L4", eNation.syndicate, "Black Port");
			Player.AddShip(eShip.P_transporter_A);
			Player.DockToFleetID(Home);
			Player.SetPlayerPosition(Home);
			GoldManager.Add(gold);
			// Kept in Dlg for Yes().
			Dlg = DialogueBox();
			new GameObject("Quest").AddComponent<Quest>();
			new GameObject("Hangar").AddComponent<IsDocked>();
		}

		static T Run<T>(GameObject u, Action<T> setup) where T : Component, LevelEditor.ILogicAction
		{
			T a = u.AddComponent<T>();
			setup(a);
			a.LogicAction_Execute();
			return a;
		}

		static void Location(GameObject u, string id, float distance, float angle)
		{
			Run<A_AddSpaceLocation>(u, a => { a.id = id; a.distance = distance; a.angle = angle; });
		}

		// a station made as A_CreateFleet makes it
		public static Fleet Station(string id, string loc, eNation n, string name, params eShip[] modules)
		{
			// With no modules given, a station gets a capital, a landing hangar and a farm.
			if (modules.Length == 0)
				modules = new[] { eShip.station_A_capital, eShip.station_A_landing_hangar, eShip.station_A_farm };
			A_CreateFleet cf = new A_CreateFleet { fleetID = id, createAtLocation = loc, nation = n, fleetName = name, ships = modules,
				count = Array.ConvertAll(modules, s => 1), models = Array.ConvertAll(modules, s => 0) };
			cf.LogicAction_Execute();
			return FleetManager.GetFleetFromAllSystems(id);
		}

		public static Dialogue DialogueBox()
		{
			GameObject go = new GameObject("Dialogue");
			go.SetActive(false);
			Dialogue d = go.AddComponent<Dialogue>();
			d.picture = new GameObject("picture").AddComponent<MeshRenderer>();
			d.buttonClose = Child(go, "close");
			d.buttonYes = Child(go, "yes");
			d.buttonNo = Child(go, "no");
			d.buttonNext = Child(go, "next");
			d.buttonPrev = Child(go, "prev");
			Child(d.buttonYes, "t").AddComponent<TextMesh>();
			Child(d.buttonNo, "t").AddComponent<TextMesh>();
			d.textPortrait = Text(go, "portrait");
			d.textMessage = Text(go, "message");
			go.SetActive(true);
			return d;
		}

		static TextMesh Text(GameObject parent, string name)
		{
			GameObject c = Child(parent, name);
			TextMesh tm = c.AddComponent<TextMesh>();
			c.AddComponent<MUI_setup_LineBreak>();
			return tm;
		}

		// the dialogue's Yes button, then the frames the waiting coroutine needs
		public static void Yes()
		{
			Dlg.SendMessage("Yes");
			// The first frame delivers the press; the second lets the waiting coroutine go on.
			EngineHost.RunFrames(2);
		}

		// the Quest object checks the running job every 1.37 s (83 frames): one check each 83 frames
		public static void QuestChecks(int n)
		{
			EngineHost.RunFrames(83 * n);
		}

		// the inbox window's line for the message, clicked
		public static InboxTag ClickInbox(InboxMessage m)
		{
			InboxTag t = new GameObject("InboxTag").AddComponent<InboxTag>();
			t.text = new GameObject("text").AddComponent<TextMesh>();
			// The tag expects six label objects.
			t.label = new GameObject[6];
			for (int i = 0; i < t.label.Length; i++)
				t.label[i] = new GameObject("label" + i);
			t.parentWindow = new GameObject("InboxListWindow");
			t.questsWindow = new GameObject("QuestsListWindow");
			t.questsWindow.SetActive(false);
			t.Setup(m);
			t.Click();
			EngineHost.RunFrames(1);
			return t;
		}

		public static InboxMessage Message(InboxMessage.eType type)
		{
			return Inbox.GetList().Find(m => m.type == type);
		}

		public static int Cargo(eWare w)
		{
			// A ship with no cargo string is read as an empty hold.
			return new Shop(Player.GetShipsInCurrentBase()[0].cargoSaveString ?? "", true).GetNum(w);
		}

		// the player's ships in the current base carry the ware (cargo string as the ship keeps it)
		public static void LoadCargo(eWare w, int n)
		{
			PlayerShip ps = Player.GetShipsInCurrentBase()[0];
			// An empty string is made valid first, so the parse and the added ware keep the ship's
			// format.
			if (string.IsNullOrEmpty(ps.cargoSaveString))
				ps.FixCargoSaveString();
			Shop s = new Shop(ps.cargoSaveString, true);
			s.Add(w, n);
			ps.cargoSaveString = s.GetSaveString();
		}
	}
}
