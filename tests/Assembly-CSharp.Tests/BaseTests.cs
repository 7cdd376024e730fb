/*
 * Tests of the docked-at-base scene. Each test resets the world with TestWorld.Fresh, then builds
 * a star system, a station fleet and the player's docked ships through the same logic actions the
 * campaign runs. It then adds by hand only the hangar, list and window components it needs, with
 * their fields wired as the scene would hold them. Components usually go on inactive GameObjects
 * and are activated only after their fields are set. EngineHost.RunFrames advances frames so that
 * start-up code, coroutines and dialogues run, and dialogues are answered with Yes or Close. Many
 * tests end with Player.Save then Player.Init, which checks that the change reached the save and
 * is read back.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class BaseTests
	{
		// The base scene as the game builds it: docked marker, Player, a station fleet with the player's ships.
		// The base scene as the game builds it: a star system with the player's station (made as the campaign logic makes
		// it), the docked marker, Player, and the player's ships docked there.
		static void DockedWithShips(params eShip[] ships) => DockedWithShips(eNation.neutral, ships);

		/// <summary>
		/// Docks at a station with the default three modules: capital, landing hangar and shipyard.
		/// NoShipyardNoUpgradeNoMount calls the full overload with the shipyard left out.
		/// </summary>
		static void DockedWithShips(eNation stationNation, params eShip[] ships) =>
			DockedWithShips(stationNation, new[] { eShip.station_A_capital, eShip.station_A_landing_hangar, eShip.station_A_shipyard }, ships);

		/// <summary>
		/// The order matters: the system is added and made default, the location L1 is placed 500
		/// out, and only then is fleet ST1 created at L1. The player's ships are added before
		/// Player.DockToFleetID and SetPlayerPosition put the player at ST1.
		/// </summary>
		static void DockedWithShips(eNation stationNation, eShip[] modules, params eShip[] ships)
		{
			new GameObject("IsDocked").AddComponent<IsDocked>();
			new GameObject("Player").AddComponent<Player>();
			BaseCamera cam = new GameObject("BaseCamera").AddComponent<BaseCamera>();
			cam.cam = new GameObject("Camera").transform;
			cam.cam.parent = cam.transform;
			GameObject shadow = new GameObject("Shadow");
			shadow.AddComponent<MeshRenderer>();
			shadow.AddComponent<PlaneShadowHangar>();
			GameObject u = new GameObject("Universe");
			A_AddStarSystem ss = u.AddComponent<A_AddStarSystem>();
			ss.id = "S1"; ss.systemName = "Sol"; ss.farOrbit = 6000;
			// Each logic action is run directly with LogicAction_Execute, as the campaign logic
			// would run it.
			ss.LogicAction_Execute();
			A_SetDefaultStarSystem def = u.AddComponent<A_SetDefaultStarSystem>();
			def.id = "S1";
			def.LogicAction_Execute();
			A_AddSpaceLocation loc = u.AddComponent<A_AddSpaceLocation>();
			loc.id = "L1"; loc.distance = 500;
			loc.LogicAction_Execute();
			Player.currentStarSystemID = "S1";
			new A_CreateFleet { fleetID = "ST1", createAtLocation = "L1", nation = stationNation, fleetName = "Home", ships = modules,
				count = System.Array.ConvertAll(modules, m => 1), models = System.Array.ConvertAll(modules, m => 0) }.LogicAction_Execute();
			foreach (eShip s in ships) Player.AddShip(s);
			Player.DockToFleetID("ST1");
			Player.SetPlayerPosition("ST1");
		}

		/// <summary>
		/// A new active GameObject named after the test's need, with a single component of type T.
		/// </summary>
		static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

		// a TextMesh as the scene's texts carry it, with the MUI text area that receives "TextChanged"
		static TextMesh Text(string name)
		{
			TextMesh t = Add<TextMesh>(name);
			t.gameObject.AddComponent<MUI_setup_TextArea>();
			return t;
		}

		// a price label inside its button, and the greyed button beside it (as the repair/refuel/reload windows hold them)
		static T AllWindow<T>(out Dialogue dialogue) where T : MonoBehaviour
		{
			// The dialogue box must exist before the window, because buying asks for confirmation
			// through it.
			dialogue = EconomyWorld.DialogueBox();
			GameObject go = new GameObject(typeof(T).Name);
			// Kept inactive while PlanesListBase gets its planeTag and the window gets its price
			// label, then activated at the end.
			go.SetActive(false);
			go.AddComponent<PlanesListBase>().planeTag = new GameObject("tag");
			T w = go.AddComponent<T>();
			GameObject button = new GameObject("button");
			TextMesh price = Add<TextMesh>("price");
			price.transform.parent = button.transform;
			// The fields are set by reflection, so any T works as long as it declares public
			// fields named price and disabledButton. Type.GetField returns null for a missing
			// field, and SetValue would then throw NullReferenceException.
			typeof(T).GetField("price").SetValue(w, price);
			typeof(T).GetField("disabledButton").SetValue(w, new GameObject("disabled"));
			go.SetActive(true);
			return w;
		}

		/// <summary>
		/// The hangar view, wired while inactive: name, details and state as text areas, plus a
		/// state icon renderer and the plain shipNum counter, which shows "index/count".
		/// </summary>
		static PlayerShipsInBase Hangar()
		{
			GameObject go = new GameObject("Hangar");
			go.SetActive(false);
			PlayerShipsInBase h = go.AddComponent<PlayerShipsInBase>();
			h.tm = Text("Name");
			h.tmDetails = Text("Details");
			h.tmState = Text("State");
			h.stateIcon = new GameObject("Icon").AddComponent<MeshRenderer>();
			h.shipNum = new GameObject("Num").AddComponent<TextMesh>();
			go.SetActive(true);
			return h;
		}

		[Fact]
		public void HangarShowsShipsOfThisStationAndParksThem()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A, eShip.P_interceptor_A);
			PlayerShipsInBase h = Hangar();
			// Twelve frames let the hangar load the first docked ship before currentShip is read.
			EngineHost.RunFrames(12);
			Assert.NotNull(PlayerShipsInBase.currentShip);
			Assert.Equal("1/2", h.shipNum.text);
			h.ShowNextPlane();
			Assert.Equal("2/2", h.shipNum.text);
			// Ship 1's state is toggled to 0, and after SaveGameNow and Player.Init it is still 0,
			// so the state reached the save.
			h.ChangePlaneState();
			Assert.Equal(0, Player.GetPlayerPlane(1).state);
			h.SaveGameNow();
			Player.Init();
			Assert.Equal(0, Player.GetPlayerPlane(1).state);
		}
	
		[Fact]
		public void RosterListsShipsHereAndElsewhereAndLoadsOneIntoTheHangar()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A, eShip.P_transporter_A);
			// A third ship is docked at "GONE", a fleet ID that was never created. The roster
			// lists it last (tags[2]) as in transit and clears its dockFleetID.
			PlayerShip away = Player.AddShip(eShip.P_interceptor_B);
			away.dockFleetID = "GONE";
			PlayerShipsInBase hangar = Hangar();
			GameObject list = new GameObject("List");
			list.SetActive(false);
			PlanesListBase pl = list.AddComponent<PlanesListBase>();
			pl.planeTag = new GameObject("tag");
			pl.planeTag.transform.parent = list.transform;
			// The template lives under the list, and the list builds one copy per ship: two here
			// plus the one away makes three tags.
			PlaneTagBase template = pl.planeTag.AddComponent<PlaneTagBase>();
			template.tn = Part(template, "tn", true).GetComponent<TextMesh>();
			template.tl = Part(template, "tl", true).GetComponent<TextMesh>();
			template.planeState = Part(template, "state").AddComponent<MeshRenderer>();
			template.windowToHide = list;
			template.windowToShow = new GameObject("ShipWindow");
			list.SetActive(true);
			EngineHost.RunFrames(12);

			PlaneTagBase[] tags = list.GetComponentsInChildren<PlaneTagBase>();
			Assert.Equal(3, tags.Length);
			Assert.Equal("Transporter A", tags[1].tn.text);
			Assert.Equal("Transporter", tags[1].tl.text);	// each ship shows its own type
			Assert.Equal("<color=yellow>In transit</color>", tags[2].tl.text);
			Assert.Equal("", away.dockFleetID);
			Assert.DoesNotContain(away, Player.GetFlyingShips());	// stranded, not ready to fly
			// tags[1] is the transporter, the second ship here, so its state change shows at index
			// 1 of GetShipsInCurrentBase.
			tags[1].ChangeState();
			Assert.Equal(0, Player.GetShipsInCurrentBase()[1].state);
			// Clicking a tag loads that ship into the hangar (playerPlane) and hides windowToHide,
			// which is the list itself.
			tags[1].Click();
			Assert.Same(Player.GetShipsInCurrentBase()[1], PlayerShipsInBase.playerPlane);
			Assert.False(list.activeSelf);
		}

		// an upgrade needs a shipyard and is paid; repair with too little money offers a loan
		[Fact]
		public void UpgradeIsPaidAndSavedRepairOffersALoan()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			Dialogue dialogue = EconomyWorld.DialogueBox();
			GoldManager.Add(150);
			Hangar();
			EngineHost.RunFrames(12);
			// The tag's param is left unset, and the assertion shows its upgrade lands on HP. The
			// first level costs 100, so 150 becomes 50.
			ParamTag speed = Add<ParamTag>("speed");
			speed.Upgrade();
			Assert.Equal(1, PlayerShipsInBase.playerPlane.GetUpgrade(eShipParam.HP));
			Assert.Equal(50, GoldManager.Get());

			// One HP level makes the maximum 120, so 60 HP is 60 points missing at 3 credits each:
			// 180. With 50 in hand, the dialogue reports 130 short.
			PlayerShipsInBase.playerPlane.HP = 60;
			speed.Repair();
			EngineHost.RunFrames(2);
			Assert.True(Dialogue.IsVisible());
			// Spaces and line breaks are stripped before comparing, so the check does not depend
			// on how the message is wrapped.
			Assert.StartsWith("Youare<color=#FFD33B>130cr</color>short", dialogue.textMessage.text.Replace("\n", "").Replace(" ", ""));
			dialogue.Yes();
			EngineHost.RunFrames(40);
			// 180 for the repair, and the 130 borrowed are paid back twice
			Assert.Equal(50 - 180 - 130, GoldManager.Get());
			Player.Save();
			Player.Init();
			Assert.Equal(1, Player.GetPlayerPlane(0).GetUpgrade(eShipParam.HP));
			// After the loan repair and a save and load, the upgrade is still 1 and HP is the full
			// 120.
			Assert.Equal(120, Player.GetPlayerPlane(0).HP);
		}

		[Fact]
		public void RepairAllAsksThenPaysAndFixesEveryShipHere()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A, eShip.P_interceptor_A);
			GoldManager.Add(1000);
			Player.GetPlayerPlane(0).HP = 50;
			Player.GetPlayerPlane(1).HP = 90;
			RepairAll w = AllWindow<RepairAll>(out Dialogue dialogue);
			// Without upgrades the maximum HP is 100. Missing HP is 50 + 10 at 3 credits a point:
			// 180, shown with the credits letter.
			Assert.Equal((50 + 10) * 3 + Trl.credits_letter, w.price.text);
			w.RepairNow();
			// RepairNow only opens the confirmation; nothing is paid until the frame has run and
			// Yes is pressed.
			EngineHost.RunFrames(1);
			dialogue.Yes();
			EngineHost.RunFrames(2);
			Assert.Equal(1000 - 180, GoldManager.Get());
			Assert.False(Player.GetPlayerPlane(0).IsDamaged() || Player.GetPlayerPlane(1).IsDamaged());
		}

		// refuel and reload, each declined once (nothing paid), then free
		[Fact]
		public void RefuelAndReloadPriceMissingFuelAndAmmoAndDeclineCostsNothing()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			GoldManager.Add(1000);
			Player.GetPlayerPlane(0).missingFuel = 70;
			RefuelAll r = AllWindow<RefuelAll>(out Dialogue dialogue);
			// The price is a base of 5 plus one credit per 7 missing fuel, by integer division: 5
			// + 70 / 7 = 15.
			Assert.Equal(5 + 70 / 7 + Trl.credits_letter, r.price.text);
			r.RefuelNow();
			EngineHost.RunFrames(1);
			// Closing the dialogue declines, so both the money and the missing fuel are unchanged.
			Dialogue.Close();
			EngineHost.RunFrames(2);
			Assert.Equal(1000, GoldManager.Get());
			Assert.Equal(70, Player.GetPlayerPlane(0).missingFuel);
			// The free refuel clears missing fuel for every ship without charging.
			RefuelAll.RefuelAllForFree();
			EngineHost.RunFrames(2);
			Assert.Equal(0, Player.GetPlayerPlane(0).missingFuel);
			Assert.Equal(1000, GoldManager.Get());
		}

		[Fact]
		public void UndockSavesAndAsksForTheMissionScene()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			Dialogue dialogue = EconomyWorld.DialogueBox();
			Hangar();
			EngineHost.RunFrames(12);
			UnockButton undock = Add<UnockButton>("Undock");
			// Undocking asks first. After Yes, the 120 frames let the save and the scene request
			// happen, and the request is recorded in EngineHost.SceneLoads.
			undock.Click();
			EngineHost.RunFrames(2);
			dialogue.Yes();
			EngineHost.RunFrames(120);
			Assert.Contains("mission", EngineHost.SceneLoads);
			Assert.False(Player.IsDockedToBase());
			// The reload shows the save was written with no dock fleet.
			Player.Init();
			Assert.Equal("", Player.GetDockFleetID());
		}

		// a ship without fuel for ten minutes keeps the player docked
		[Fact]
		public void UndockRefusedWhenAShipIsOutOfFuel()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			EconomyWorld.DialogueBox();
			Hangar();
			EngineHost.RunFrames(12);
			// After the hangar has loaded, the ship is set to 199 missing fuel, enough to block
			// the undock.
			Player.GetPlayerPlane(0).missingFuel = 199;
			Add<UnockButton>("Undock").Click();
			EngineHost.RunFrames(60);
			Assert.Empty(EngineHost.SceneLoads);
			Assert.True(Player.IsDockedToBase());
		}
	
		/// <summary>
		/// The first cannon of the given type on the hangar ship's weapons, or null if it carries
		/// none.
		/// </summary>
		static Cannon HangarCannon(eCannonType type)
		{
			foreach (Cannon c in PlayerShipsInBase.planeBody.weapons.GetCannonsList())
				if (c.cannonType == type) return c;
			return null;
		}

		// a part of a list-item template, inside it so that each copy gets its own
		static GameObject Part(Component template, string name, bool text = false)
		{
			GameObject go = text ? Text(name).gameObject : new GameObject(name);
			go.transform.parent = template.transform;
			return go;
		}

		/// <summary>
		/// A close button whose click hides the given window. The mount tests check that window is
		/// inactive after a purchase.
		/// </summary>
		static MUI_click_ShowHideObjects CloseButton(GameObject window)
		{
			MUI_click_ShowHideObjects close = Add<MUI_click_ShowHideObjects>("close");
			close.objectToHide = new[] { window };
			return close;
		}

		// the weapons list shows the mounted cannons; "change" opens the hardpoint's choices; mounting is paid and saved
		[Fact]
		public void FitWeaponsMountsAnotherCannonOnTheHardpointAndSavesIt()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_fighter_A);
			GoldManager.Add(1000);
			Hangar();
			EngineHost.RunFrames(12);

			GameObject list = new GameObject("Weapons");
			list.SetActive(false);
			// The builder makes one CannonTag per mounted weapon from the prefab when the list is
			// activated, so the prefab must be complete before SetActive(true).
			WeaponTagBuilder wtb = list.AddComponent<WeaponTagBuilder>();
			wtb.prefab = Add<CannonTag>("CannonTag");
			wtb.prefab.textName = Part(wtb.prefab, "name", true).GetComponent<TextMesh>();
			wtb.prefab.textAmount = Part(wtb.prefab, "amount", true).GetComponent<TextMesh>();
			wtb.prefab.textHardPoint = Part(wtb.prefab, "hp", true).GetComponent<TextMesh>();
			wtb.prefab.changeButton = Part(wtb.prefab, "change");
			wtb.prefab.reloadButton = Part(wtb.prefab, "reload");
			list.SetActive(true);
			CannonTag[] tags = list.GetComponentsInChildren<CannonTag>();
			Assert.Equal(3, tags.Length);	// two guns and the rocket pod
			// Only the rocket pod (tags[2]) offers a reload; the guns do not.
			Assert.False(tags[0].reloadButton.activeSelf);
			Assert.True(tags[2].reloadButton.activeSelf);
			// ChangeCannon picks the first hardpoint, which the mount list built next offers
			// choices for.
			tags[0].ChangeCannon();

			GameObject mount = new GameObject("Mount");
			mount.SetActive(false);
			WeaponToMountTagBuilder mtb = mount.AddComponent<WeaponToMountTagBuilder>();
			mtb.prefab = Add<CannonToMountTag>("MountTag");
			mtb.prefab.textName = Part(mtb.prefab, "name", true).GetComponent<TextMesh>();
			mtb.prefab.mountPrice = Part(mtb.prefab, "price", true).GetComponent<TextMesh>();
			mtb.prefab.mountButton = Part(mtb.prefab, "mount");
			mtb.prefab.textMounted = Part(mtb.prefab, "mounted");
			mtb.prefab.closeButton = CloseButton(mount).gameObject;
			mount.SetActive(true);
			CannonToMountTag[] choices = mount.GetComponentsInChildren<CannonToMountTag>();
			Assert.Equal(2, choices.Length);
			// Choice 0 is the cannon already mounted and is marked so. Choice 1 costs 150, taking
			// 1000 to 850, and mounting closes the window through its close button.
			Assert.True(choices[0].textMounted.activeSelf);
			Assert.Equal("150" + Trl.credits_letter, choices[1].mountPrice.text);
			choices[1].MountCannon();
			Assert.Equal(850, GoldManager.Get());
			Assert.False(mount.activeSelf);

			Player.Save();
			Player.Init();
			// The ship is rebuilt from the reloaded save, so the laser gun on the first hardpoint
			// comes from the save, not from the live object.
			PlayerShipsInBase.RefreshPlayerPlane();
			Assert.NotNull(HangarCannon(eCannonType.laserGun));
			Assert.Equal(eCannonType.laserGun, PlayerShipsInBase.planeBody.weapons.GetFirstHardPoint().GetActiveCannon().cannonType);
		}

		// the ammo shop lists the rockets of the launcher's group; a swap is paid less the loaded rockets' value
		[Fact]
		public void AmmoShopSwapsRocketsForAPriceAndSavesTheType()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_fighter_A);
			GoldManager.Add(1000);
			Hangar();
			EngineHost.RunFrames(12);
			Cannon pod = HangarCannon(eCannonType.rocket_sm);
			// Four missing rockets are what the shop prices against: a refill of the loaded type
			// costs 24.
			pod.SetMissingAmmo(4);

			GameObject shop = new GameObject("AmmoShop");
			shop.SetActive(false);
			AmmoShop ammo = shop.AddComponent<AmmoShop>();
			ammo.prefab = Add<MissileTag>("MissileTag");
			ammo.prefab.textName = Part(ammo.prefab, "name", true).GetComponent<TextMesh>();
			ammo.prefab.textDescription = Part(ammo.prefab, "descr", true).GetComponent<TextMesh>();
			ammo.prefab.reloadPrice = Part(ammo.prefab, "price", true).GetComponent<TextMesh>();
			ammo.prefab.reloadButton = Part(ammo.prefab, "reload");
			ammo.prefab.infoButton = Part(ammo.prefab, "info");
			ammo.closeButton = CloseButton(shop).gameObject;
			// The launcher is set before the shop is activated, so the list is built for this
			// pod's rocket group.
			AmmoShop.SetCannon(pod);
			shop.SetActive(true);

			MissileTag[] tags = shop.GetComponentsInChildren<MissileTag>();
			Assert.Equal(2, tags.Length);
			// the loaded type refills 4 at 6 each; the other costs 8 x 4 less the 4 x 6 loaded
			Assert.Equal("24" + Trl.credits_letter, tags[0].reloadPrice.text);
			Assert.Equal("8" + Trl.credits_letter, tags[1].reloadPrice.text);
			tags[1].Reload();
			// The swap costs 8, taking 1000 to 992. After a save and load, the pod carries the new
			// missile type and is full.
			Assert.Equal(992, GoldManager.Get());

			Player.Save();
			Player.Init();
			PlayerShipsInBase.RefreshPlayerPlane();
			Cannon loaded = HangarCannon(eCannonType.rocket_sm);
			Assert.Equal(21, (int)loaded.missileType);
			Assert.Equal(loaded.maxAmmo, loaded.GetAmmo());
		}
	
		static GameObject Rendered(string name) => Add<MeshRenderer>(name).gameObject;

		static ColorButton ColorButtonTemplate(string name)
		{
			ColorButton b = Add<ColorButton>(name);
			b.colorR = Part(b, "color").AddComponent<MeshRenderer>();
			b.decalR = Part(b, "decal").AddComponent<MeshRenderer>();
			return b;
		}

		// the paint window as the hangar holds it: preset colours, the custom-colour group with its sliders
		static PaintDecalList PaintWindow()
		{
			GameObject list = new GameObject("ColorsList");
			list.SetActive(false);
			ColorsList colors = list.AddComponent<ColorsList>();
			colors.colorTexture = new Texture2D(64, 32);
			// A single red pixel in the colour texture, at (13, 13). The test later finds the red
			// preset among the buttons and checks it is entry 7 of ColorsList.GetList().
			colors.colorTexture.SetPixel(2 * 5 + 3, 1 * 10 + 3, Color.red);
			list.SetActive(true);
			GameObject go = new GameObject("Paint");
			go.SetActive(false);
			PaintDecalList w = go.AddComponent<PaintDecalList>();
			w.prefab = ColorButtonTemplate("ColorButton").gameObject;
			w.colorCustomizeButtonPrefab = ColorButtonTemplate("CustomButton").gameObject;
			w.customButtonsCount = 3;
			w.customizeGroup = new GameObject("custom");
			w.groupGloss = new GameObject("gloss");
			w.checkBoxSwitchCustomize = Add<CloudSave_Checkbox>("switch");
			// The checkbox calls OnSwitchPredefinedOrCustom on the paint window by name.
			w.checkBoxSwitchCustomize.objectToCall = go;
			w.checkBoxSwitchCustomize.functionToCall = "OnSwitchPredefinedOrCustom";
			w.customizeRSlider = Add<MUI_Slider>("R");
			w.customizeGSlider = Add<MUI_Slider>("G");
			w.customizeBSlider = Add<MUI_Slider>("B");
			w.customizeASlider = Add<MUI_Slider>("A");
			w.customizeRColor = Rendered("Rc");
			w.customizeGColor = Rendered("Gc");
			w.customizeBColor = Rendered("Bc");
			w.customizeAColor = Rendered("Ac");
			w.customizeGradientColor = Rendered("gradient");
			w.customizeGradientMarker = new GameObject("marker");
			w.currCustomButtonSelection = new GameObject("selection");
			return w;
		}

		/// <summary>
		/// A slot picker with a renderer and a box collider. Clicking it chooses which colour or
		/// decal slot the paint window edits next.
		/// </summary>
		static ColorTypePick Slot(eColorSetup type)
		{
			GameObject go = new GameObject(type.ToString());
			go.SetActive(false);
			ColorTypePick pick = go.AddComponent<ColorTypePick>();
			pick.type = type;
			pick.color = go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			go.SetActive(true);
			return pick;
		}

		// a preset colour and a decal picked for slots land on the ship, re-tint it, and stay after a save and load
		[Fact]
		public void PaintAndDecalAreAppliedAndSaved()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_fighter_B);
			Hangar();
			EngineHost.RunFrames(12);
			PaintDecalList paint = PaintWindow();
			// Slot eColor2 is index 1 in colorSetup.colors and the _Color2 property on the ship
			// body's material.
			Slot(eColorSetup.eColor2).Click();
			paint.gameObject.SetActive(true);
			ColorButton[] buttons = paint.GetComponentsInChildren<ColorButton>();
			// With the colour slot chosen, the window shows 33 buttons.
			Assert.Equal(33, buttons.Length);
			ColorButton red = System.Array.Find(buttons, b => b.GetColor().r == 1f);
			red.Click();
			EngineHost.RunFrames(2);
			Color picked = red.GetColor();
			Assert.Equal(ColorsList.GetList()[7], picked);
			Assert.Equal(picked, PlayerShipsInBase.playerPlane.colorSetup.colors[1]);
			Renderer body = PlayerShipsInBase.currentShip.transform.Find("Body").GetComponent<Renderer>();
			Assert.Equal(picked, body.sharedMaterials[0].GetColor("_Color2"));

			// The window is deactivated, a decal slot is chosen, and the window is reactivated, so
			// it rebuilds as a decal list with one button per DecalsManager texture.
			paint.gameObject.SetActive(false);
			Slot(eColorSetup.eDecal1).Click();
			paint.gameObject.SetActive(true);
			buttons = paint.GetComponentsInChildren<ColorButton>();
			Assert.Equal(DecalsManager.GetCount(), buttons.Length);
			System.Array.Find(buttons, b => b.decalR.material.mainTexture == DecalsManager.GetTexture(2)).Click();
			EngineHost.RunFrames(2);
			Renderer decal = PlayerShipsInBase.currentShip.transform.Find("Decal").GetComponent<Renderer>();
			Assert.True(decal.enabled);
			Assert.Same(DecalsManager.GetTexture(2), decal.sharedMaterials[0].GetTexture("_MainTex"));

			Player.Save();
			Player.Init();
			PlaneColorSetup saved = Player.GetPlayerPlane(0).colorSetup;
			Assert.Equal(2, saved.decals[0]);
			// Both colours are compared as Color32, so differences smaller than one 8-bit step
			// from the save round trip do not fail the test.
			Assert.Equal((Color32)picked, (Color32)saved.colors[1]);
		}

		// custom colours are a paid feature; the billing answers unpaid, so the switch stays off
		[Fact]
		public void CustomColoursStayLockedWithoutThePurchase()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			Dialogue dialogue = EconomyWorld.DialogueBox();
			// IAPManager is looked up by name in the assembly that holds Player and added as a
			// component.
			new GameObject("IAPManager").AddComponent(typeof(Player).Assembly.GetType("IAPManager"));
			Hangar();
			EngineHost.RunFrames(12);
			PaintDecalList paint = PaintWindow();
			Slot(eColorSetup.eColor1).Click();
			paint.gameObject.SetActive(true);
			// SendMessage("Click") presses the switch as the UI would. The purchase dialogue
			// appears, and Yes is answered.
			paint.checkBoxSwitchCustomize.gameObject.SendMessage("Click");
			EngineHost.RunFrames(2);
			Assert.True(Dialogue.IsVisible());
			dialogue.Yes();
			EngineHost.RunFrames(10);
			Assert.False(Player.HasCustomization());
			Assert.False(paint.checkBoxSwitchCustomize.isChecked);
			Assert.False(paint.customizeGroup.activeSelf);
		}
	
		// the hangar scene's objects kept or removed by where the player is docked
		[Theory]
		[InlineData(eNation.neutral, true, false)]
		[InlineData(eNation.player, false, true)]
		public void StationSceneFiltersKeepWhatBelongsToThisStation(eNation owner, bool keepsForeignOnly, bool keepsOwnOnly)
		{
			TestWorld.Fresh();
			DockedWithShips(owner, eShip.P_interceptor_A);
			GameObject notOwn = Add<DeleteOnPlayerStation>("notOwn").gameObject;
			GameObject own = Add<DeleteOnNonPlayerStation>("own").gameObject;
			GameObject inBase = Add<DeleteOnMission>("inBase").gameObject;
			DeleteNotOnStation place = Add<DeleteNotOnStation>("place");
			place.onStation = new[] { new GameObject("stationOnly") };
			place.notOnStation = new[] { new GameObject("shipOnly") };
			Add<RestoreFromDestroyedStation>("restore");
			EngineHost.RunFrames(1);
			// Each != null check tells whether that object survived the first frame. A neutral
			// station keeps the DeleteOnPlayerStation object and drops the
			// DeleteOnNonPlayerStation one; a player station does the opposite.
			Assert.Equal(keepsForeignOnly, notOwn != null);
			Assert.Equal(keepsOwnOnly, own != null);
			Assert.True(inBase != null && place.onStation[0] != null);
			// Docked at a station, the notOnStation object is removed while the onStation one
			// stays. No scene is loaded, since the station still exists.
			Assert.True(place.notOnStation[0] == null);
			Assert.Empty(EngineHost.SceneLoads);
		}

		// the station the player was docked at is gone: the base sends the player to the mission scene
		[Fact]
		public void DestroyedDockStationSendsThePlayerToTheMission()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			// The station's ships are destroyed before RestoreFromDestroyedStation starts, and
			// exactly one "mission" load follows.
			FleetManager.GetFleetByID("ST1").DestroyShips();
			Add<RestoreFromDestroyedStation>("restore");
			EngineHost.RunFrames(1);
			Assert.Equal(new[] { "mission" }, EngineHost.SceneLoads.ToArray());
		}
	
		// a drag orbits the hangar camera unless a base window is open; offer-wall credits arrive once no window is open
		[Fact]
		public void BaseCameraOrbitsUnlessAWindowIsOpenAndOfferWallCreditsArrive()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			EconomyWorld.DialogueBox();
			Add<BaseMenu>("BaseMenu");
			// 300 offer-wall credits are waiting in the key the game reads. The test checks they
			// are held back while a window is open, granted once, and the key deleted.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("IronSrcOfferWallValue", 300);
			GameObject window = new GameObject("Window");
			window.AddComponent<BaseWindow>();
			try
			{
				// The drag is set straight on MUI_Input's static fields. The finally block resets
				// drag so it cannot carry over into later tests.
				MUI_Input.drag = true;
				MUI_Input.vDrag = new Vector2(30, 0);
				EngineHost.RunFrames(5);
				int gold = GoldManager.Get();
				EngineHost.RunFrames(70);
				// With the BaseWindow open, 75 frames of dragging leave the camera's yaw at 0 and
				// the money untouched.
				Assert.Equal(0f, BaseCamera.instance.transform.eulerAngles.y, 3);
				Assert.Equal(gold, GoldManager.Get());

				window.SetActive(false);
				EngineHost.RunFrames(3);
				// Once the window is closed, three frames of a 30-unit horizontal drag turn the
				// yaw to between 25 and 35 degrees.
				Assert.InRange(BaseCamera.instance.transform.eulerAngles.y, 25f, 35f);
			}
			finally
			{
				MUI_Input.drag = false;
			}
			int before = GoldManager.Get();
			EngineHost.RunFrames(70);
			Assert.Equal(before + 300, GoldManager.Get());
			Assert.False(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IronSrcOfferWallValue"));
		}
	
		// upgrades and mounting need a shipyard at the station; without one nothing is paid
		[Fact]
		public void NoShipyardNoUpgradeNoMount()
		{
			TestWorld.Fresh();
			// The station has no shipyard, so the upgrade only opens a dialogue and leaves the
			// level at 0.
			DockedWithShips(eNation.neutral, new[] { eShip.station_A_capital, eShip.station_A_landing_hangar }, eShip.P_interceptor_A);
			EconomyWorld.DialogueBox();
			GoldManager.Add(1000);
			Hangar();
			EngineHost.RunFrames(12);
			ParamTag hp = Add<ParamTag>("hp");
			hp.Upgrade();
			Assert.True(Dialogue.IsVisible());
			Assert.Equal(0, PlayerShipsInBase.playerPlane.GetUpgrade(eShipParam.HP));
			Dialogue.Close();

			GameObject mount = new GameObject("Mount");
			mount.SetActive(false);
			WeaponToMountTagBuilder mtb = mount.AddComponent<WeaponToMountTagBuilder>();
			mtb.prefab = Add<CannonToMountTag>("MountTag");
			mtb.prefab.mountButton = Part(mtb.prefab, "mount");
			// The hardpoint is set directly rather than through CannonTag.ChangeCannon. Mounting
			// choice 1 then charges nothing, and the default plasma gun stays.
			WeaponToMountTagBuilder.SetHardPoint(PlayerShipsInBase.planeBody.weapons.GetFirstHardPoint());
			mount.SetActive(true);
			mount.GetComponentsInChildren<CannonToMountTag>()[1].MountCannon();
			Assert.Equal(1000, GoldManager.Get());
			Assert.NotNull(HangarCannon(eCannonType.plasmaGun));
		}

		// each parameter takes three upgrades at most; the free speed upgrade leaves hull and weapons alone
		[Fact]
		public void UpgradesStopAtThreeAndFreeSpeedUpgradeTouchesOnlySpeed()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			GoldManager.Add(5000);
			Hangar();
			EngineHost.RunFrames(12);
			ParamTag boost = Add<ParamTag>("boost");
			boost.param = eShipParam.boost;
			// Four upgrade calls, but the level stops at 3. The three paid levels cost 100, 200
			// and 400, and the fourth call costs nothing.
			for (int i = 0; i < 4; i++) boost.Upgrade();
			Assert.Equal(3, PlayerShipsInBase.playerPlane.GetUpgrade(eShipParam.boost));
			Assert.Equal(5000 - 100 - 200 - 400, GoldManager.Get());

			// The free speed upgrade raises speed_battle and speed_turn by one level and leaves HP
			// and shootTime at 0.
			UpgradeAll.UpgradeAllSpeedForFree();
			PlayerShip ps = Player.GetPlayerPlane(0);
			Assert.Equal(1, ps.GetUpgrade(eShipParam.speed_battle));
			Assert.Equal(1, ps.GetUpgrade(eShipParam.speed_turn));
			Assert.Equal(0, ps.GetUpgrade(eShipParam.HP));
			Assert.Equal(0, ps.GetUpgrade(eShipParam.shootTime));
		}

		// a ship with an empty cargo hold has the cargo system mounted, so its cargo can be upgraded
		[Fact]
		public void EmptyCargoHoldCountsAsMounted()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			Hangar();
			EngineHost.RunFrames(12);
			ParamTag cargo = Add<ParamTag>("cargo");
			cargo.param = eShipParam.cargo;
			// The interceptor's cargo hold is empty, yet HasSystem reports the cargo system as
			// mounted.
			Assert.True(cargo.HasSystem());
		}

		// a parked ship cannot undock; an empty hardpoint record keeps the prefab's cannons
		[Fact]
		public void ParkedShipCannotUndockAndEmptyHardpointRecordKeepsDefaults()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A);
			EconomyWorld.DialogueBox();
			PlayerShipsInBase h = Hangar();
			EngineHost.RunFrames(12);
			// Toggling the state parks the ship. Its state line reads "Stays in the hangar", and
			// the undock then loads no scene.
			h.ChangePlaneState();
			Assert.Equal("Stays in the hangar", h.tmState.text.Split('\n')[0]);
			Add<UnockButton>("Undock").Click();
			EngineHost.RunFrames(60);
			Assert.Empty(EngineHost.SceneLoads);

			PlayerShipsInBase.playerPlane.hardPointSaveString = "";
			PlayerShipsInBase.playerPlane.Save_Ammo_HP_Hardpoints(PlayerShipsInBase.planeBody);
			// The save writes a hardpoint record, so it is cleared again. RefreshPlayerPlane then
			// reads an empty record and the prefab's plasma gun and rocket pod remain.
			PlayerShipsInBase.playerPlane.hardPointSaveString = "";
			PlayerShipsInBase.RefreshPlayerPlane();
			Assert.NotNull(HangarCannon(eCannonType.plasmaGun));
			Assert.NotNull(HangarCannon(eCannonType.rocket_sm));
		}

		// a ship whose type has no prefab any more (old save) is left out of the roster
		[Fact]
		public void RosterSkipsAShipWithoutAPrefab()
		{
			TestWorld.Fresh();
			DockedWithShips(eShip.P_interceptor_A, eShip.P_interceptor_A, eShip.P_interceptor_A);
			// The middle ship's type is set to none, so the roster builds tags for only the other
			// two.
			Player.GetPlayerPlane(1).shipID = eShip.none;
			GameObject list = new GameObject("List");
			list.SetActive(false);
			PlanesListBase pl = list.AddComponent<PlanesListBase>();
			pl.planeTag = new GameObject("tag");
			pl.planeTag.transform.parent = list.transform;
			PlaneTagBase template = pl.planeTag.AddComponent<PlaneTagBase>();
			template.tn = Part(template, "tn", true).GetComponent<TextMesh>();
			template.tl = Part(template, "tl", true).GetComponent<TextMesh>();
			list.SetActive(true);
			EngineHost.RunFrames(12);
			Assert.Equal(2, list.GetComponentsInChildren<PlaneTagBase>().Length);
		}
	}
}
