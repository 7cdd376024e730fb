/*
 * Tests for the nation data and rules: names, colours and ship-paint materials, the saved
 * existence flags, the symmetric relation table, reputation and its window, protected fleets and
 * the docking blacklist, and the ship registry's lookups. Each test starts from TestWorld.Fresh(),
 * and most then call Player.Init() so the static tables are reset before a value is changed. Save
 * strings are read back through the matching LoadFromString, so each format is checked both ways.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class NationTests
	{

		// names, colours and nation materials come from the _PARAMETERS/Nations prefab; a ship's part painted by nation.
		[Fact]
		public void NationsGiveNamesColoursAndMaterialsFromTheirPrefab()
		{
			TestWorld.Fresh();
			Player.Init();
			Assert.Equal("Union", Nations.GetName(eNation.union));
			// Setting a name key replaces the displayed name. Setting an empty key falls back to
			// the nation's own name.
			Nations.SetName(eNation.mars, "tNation_earth");
			Assert.Equal("Earth", Nations.GetName(eNation.mars));
			Nations.SetName(eNation.mars, "");
			Assert.Equal("Mars", Nations.GetName(eNation.mars));

			Material armor0 = Resources.Load<Material>("_PARAMETERS/NationMaterials/armor_player");
			Assert.Equal("armor_pirates", Nations.GetNationMaterial(eNation.pirates, armor0).name);
			// A material outside the nation set has no nation variant, so the lookup gives null
			// instead of a fallback.
			Assert.Null(Nations.GetNationMaterial(eNation.pirates, Resources.Load<Material>("_PARAMETERS/NationMaterials/other")));

			GameObject ship = new GameObject("Ship");
			ApplyNationColors paint = ship.AddComponent<ApplyNationColors>();
			// The null renderer in the second slot checks that SetNation passes over empty
			// entries. Without that, painting would fail before the assertion.
			paint.partToPaint = new Renderer[] { ship.AddComponent<MeshRenderer>(), null };
			paint.SetNation(eNation.pirates);
			Color c = paint.partToPaint[0].material.GetColor("_Color2");
			Assert.Equal(Nations.GetColor(eNation.pirates), c);
			Assert.NotEqual(Nations.GetColor(eNation.union), c);
		}

		// existence flags and their save string, fleet and enemy rules
		[Fact]
		public void NationExistenceIsSavedAndEnemiesFollowRelations()
		{
			TestWorld.Fresh();
			Player.Init();
			// Starts every flag as existing. After theta is switched off, only its position in the
			// string turns to 'x', so the first 13 characters change in one place.
			Nations.LoadFromString(new string('O', 13));
			Nations.SetExist(eNation.theta, false);
			string save = Nations.GetSaveString();
			Assert.Equal("OOOOOxOOOOOOO", save.Substring(0, 13));
			Nations.LoadFromString("");              // an empty save field leaves the flags as they are
			Assert.False(Nations.Exist(eNation.theta));
			// A 14-character all-'O' string sets theta back to existing, so a longer save field is
			// accepted.
			Nations.LoadFromString(new string('O', 14));
			Assert.True(Nations.Exist(eNation.theta));

			Assert.False(Nations.CanCreateFleet(eNation.security));
			Assert.True(Nations.CanCreateFleet(eNation.pirates));
			Assert.False(Nations.AreEnemy(eNation.union, eNation.mars));
			// Relations are symmetric: war is declared as (mars, union) but is read back as
			// (union, mars), and SetNeutral with the pair reversed still ends it.
			Nations.SetEnemy(eNation.mars, eNation.union);
			Assert.True(Nations.AreEnemy(eNation.union, eNation.mars));
			Nations.SetNeutral(eNation.union, eNation.mars);
			Assert.False(Nations.AreEnemy(eNation.mars, eNation.union));
		}

		// the relation table and its save string "R|n|a|b|r|"
		[Fact]
		public void RelationsAreSymmetricAndSaved()
		{
			TestWorld.Fresh();
			Player.Init();
			// After Fresh and Init the table is empty, so the count field is 0.
			Assert.Equal("R|0|", Relations.GetSaveString());
			Relations.SetRelation(eNation.union, eNation.earth, eRelation.neutral);   // neutral is the default: nothing stored
			Assert.Equal("R|0|", Relations.GetSaveString());
			Relations.SetRelation(eNation.player, eNation.pirates, eRelation.war);
			Relations.SetRelation(eNation.concordia, eNation.union, eRelation.war);
			Assert.Equal(eRelation.war, Relations.GetRelationVal(eNation.pirates, eNation.player));
			Assert.True(Relations.HasEnemy(eNation.union));
			Assert.False(Relations.HasEnemy(eNation.mars));
			Assert.Equal(eNation.concordia, Relations.GetRandomEnemyOf(eNation.union));
			string save = Relations.GetSaveString();
			// Each entry is written as three fields after the count, giving two triples here in
			// the order they were set.
			Assert.Equal("R|2|0|1|1|3|4|1|", save);

			Relations.SetRelation(eNation.pirates, eNation.player, eRelation.neutral);
			// The pirates/player slot was freed by setting it back to neutral. The new war is
			// written in that first slot, and the concordia/union triple keeps second place.
			Relations.SetRelation(eNation.mars, eNation.theta, eRelation.war);        // takes the freed slot
			Assert.Equal("R|2|7|5|1|3|4|1|", Relations.GetSaveString());

			Assert.True(Relations.LoadFromString(save));
			Assert.True(Nations.AreEnemy(eNation.player, eNation.pirates));
			Assert.False(Nations.AreEnemy(eNation.mars, eNation.theta));
			Assert.False(Relations.LoadFromString("R|0|"));
			Assert.False(Relations.HasEnemy(eNation.player));
		}

		// reputation 0..100 per nation; the window lists nations with their trade spread, enemies in red
		[Fact]
		public void ReputationWindowShowsReputationSpreadOrEnemy()
		{
			TestWorld.Fresh();
			Player.Init();
			Assert.Equal(100, Reputation.Get(eNation.player));
			// Reputation is clamped: +150 stops at 100, and -5 stops at 0.
			Reputation.Add(eNation.union, 150);
			Assert.Equal(100, Reputation.Get(eNation.union));
			Reputation.Add(eNation.mars, -5);
			Assert.Equal(0, Reputation.Get(eNation.mars));
			Reputation.Set(eNation.earth, 55);
			Nations.SetEnemy(eNation.player, eNation.pirates);

			GameObject go = new GameObject("ReputationWindow");
			// The object stays inactive while the TextMesh fields are assigned, so activating it
			// fills the texts using them.
			go.SetActive(false);
			ReputationWindow w = go.AddComponent<ReputationWindow>();
			w.nations = go.AddComponent<TextMesh>();
			w.values = new GameObject("values").AddComponent<TextMesh>();
			w.spread = new GameObject("spread").AddComponent<TextMesh>();
			go.SetActive(true);

			string[] names = w.nations.text.Split('\n');
			string[] values = w.values.text.Split('\n');
			string[] spread = w.spread.text.Split('\n');
			// The three texts are parallel line lists, so a nation's row index in names also finds
			// its value and spread lines.
			int union = System.Array.IndexOf(names, "Union"), earth = System.Array.IndexOf(names, "Earth");
			Assert.Equal("100/100", values[union]);
			Assert.Equal("1%", spread[union]);
			Assert.Equal("55/100", values[earth]);
			Assert.Equal("10%", spread[earth]);
			// The enemy's name line carries colour tags, so it is found with Contains rather than
			// an exact match.
			int pirates = System.Array.FindIndex(names, n => n.Contains("Pirates"));
			Assert.StartsWith("<color=red>", names[pirates]);
			Assert.Equal("<color=red>Enemy</color>", spread[pirates]);
			Assert.DoesNotContain("Neutral", w.nations.text);               // no reputation with the neutral nation

			string save = Reputation.GetSaveString();
			// One '|' ends each field, so 13 separators means 13 entries.
			Assert.Equal(13, save.Split('|').Length - 1);
			Reputation.Init();
			Assert.True(Reputation.LoadFromString(save));
			Assert.Equal(55, Reputation.Get(eNation.earth));
			Assert.False(Reputation.LoadFromString(""));
		}

		// protected fleets and the docking blacklist, saved as id lists
		[Fact]
		public void ProtectedFleetsAndDockingBlacklistAreSaved()
		{
			TestWorld.Fresh();
			MapWorld.Build();
			Fleet station = MapWorld.Fleet("st1", "P3_o", eNation.union, eShip.station_A_capital, eShip.station_A_landing_hangar);
			Fleet enemy = MapWorld.Fleet("en1", "P3_o", eNation.pirates, eShip.carrier);
			Fleet frigates = MapWorld.Fleet("fr1", "P4_o", eNation.union, eShip.frigate);
			Nations.SetEnemy(eNation.player, eNation.pirates);

			ProtectFleet.Add("st1");
			// Adding an id twice stores it once, as the single "st1|" save shows.
			ProtectFleet.Add("st1");
			ProtectFleet.Add("fr1");
			ProtectFleet.Remove("fr1");
			Assert.True(ProtectFleet.Contains("st1"));
			Assert.False(ProtectFleet.Contains("fr1"));
			Assert.Equal("st1|", ProtectFleet.GetSaveString());
			// An empty string clears the list. "a|b|" then loads two ids.
			ProtectFleet.LoadFromString("");
			Assert.False(ProtectFleet.Contains("st1"));
			ProtectFleet.LoadFromString("a|b|");
			Assert.True(ProtectFleet.Contains("b"));

			// Docking needs a fleet with a hangar that is not an enemy. A null fleet is refused.
			Assert.True(DockingPermission.CanDockAtFleet(station));
			Assert.False(DockingPermission.CanDockAtFleet(enemy));       // enemy
			Assert.False(DockingPermission.CanDockAtFleet(frigates));    // no hangar
			Assert.False(DockingPermission.CanDockAtFleet(null));
			DockingPermission.Add("st1");
			DockingPermission.Add("st1");
			Assert.True(DockingPermission.IsBlocked(station));
			Assert.False(DockingPermission.CanDockAtFleet(station));
			// The blacklist uses '@' as its separator instead of '|'.
			Assert.Equal("st1@", DockingPermission.GetSaveString());

			// The player is placed at the station and nearby fleets are recalculated first,
			// because CanDock reads that list.
			Player.spacePosition = station.GetPosition();
			FleetManager.CalculateFleetsAroundPlayer();
			Assert.False(DockingPermission.CanDock());
			DockingPermission.Remove("st1");
			Assert.True(DockingPermission.CanDock());
			DockingPermission.LoadFromString("x@st1@");
			Assert.True(DockingPermission.IsBlocked(station));
		}

		// the ship registry from _PARAMETERS/ShipsManager: prefabs, ids, names, groups
		[Fact]
		public void ShipRegistryGivesPrefabsIdsNamesAndGroups()
		{
			TestWorld.Fresh();
			GameObject frigate = ShipsManager.GetPrefab(eShip.frigate);
			Assert.Equal("frigate", frigate.name);
			Assert.Equal(eShip.P_bomber_C, ShipsManager.GetShipID("Bomber_C"));
			// An unknown ship name does not fail. It maps to P_interceptor_A.
			Assert.Equal(eShip.P_interceptor_A, ShipsManager.GetShipID("no such ship"));
			Assert.Equal("Transporter B", ShipsManager.GetShipName(eShip.P_transporter_B));
			Assert.Null(ShipsManager.GetPrefab(eShip.none, false));
			Assert.Equal("", ShipsManager.GetShipName(eShip.none));
			// Each player ship value, cast to eShip, must have a prefab with shop parameters.
			Assert.All(System.Enum.GetValues<ePlayerShip>(), s => Assert.NotNull(ShipsManager.GetPrefab((eShip)s).GetComponent<ShipShopParams>()));

			Assert.Equal(ShipsManager.Group.None, ShipsManager.GetGroup(eShip.jumpGate));
			Assert.Equal(ShipsManager.Group.SpaceStation, ShipsManager.GetGroup(eShip.station_B_builder));
			Assert.Equal(ShipsManager.Group.GroundStation, ShipsManager.GetGroup(eShip.station_G_forge));
			Assert.Equal(ShipsManager.Group.Carrier, ShipsManager.GetGroup(eShip.lightCarrier));
			Assert.Equal(ShipsManager.Group.Capital, ShipsManager.GetGroup(eShip.cruiser));
			Assert.Equal(ShipsManager.Group.Static, ShipsManager.GetGroup(eShip.outpost));
			Assert.Equal(ShipsManager.Group.Minor, ShipsManager.GetGroup(eShip.P_fighter_A));
			Assert.True(ShipsManager.IsStation(eShip.station_G_builder));
			Assert.False(ShipsManager.IsStation(eShip.station_A_capital));
			Assert.True(ShipsManager.HasHangar(eShip.station_B_landing_hangar));
			Assert.False(ShipsManager.HasHangar(eShip.frigate));

			eShip last = eShip.none;
			// Only consecutive draws are compared: over 30 draws no fighter is returned twice in a
			// row, and each draw has a prefab.
			for (int i = 0; i < 30; i++)
			{
				eShip f = ShipsManager.GetRandomFighter();
				Assert.NotEqual(last, f);
				Assert.NotNull(ShipsManager.GetPrefab(f, false));
				last = f;
			}
		}
	}
}
