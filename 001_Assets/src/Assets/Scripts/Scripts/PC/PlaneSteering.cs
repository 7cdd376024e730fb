/*
 * Drives the player's plane during a mission from a per-frame input record. LateUpdate reads the
 * flags on ssi, opens the menu, map, ship list or help panels, fires weapons, and turns
 * controller, mouse, virtual-joystick or accelerometer input into planeBody.sii.joystick. Start
 * runs a timed sequence that picks the fly-input method and starts the dead-plane watcher, and
 * only then sets steeringEnabled. Ads, focus loss, the overlay event, menus and a disconnected
 * joystick all pause through PauseManager.SetTimeScale. Static helpers expose the single live
 * instance, and back-cannons mode changes which weapons, crosshair and HUD items every query uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class PlaneSteering : MonoBehaviour
{
	[Serializable]
	public class GameObjectArray
	{
		public GameObject[] arr;
	}

	/// <summary>
	/// Input record filled elsewhere. LateUpdate reads its request flags each frame and calls Clear
	/// once they have been handled.
	/// </summary>
	public ShipSteeringInterface ssi;

	public GameObject ingameUI;

	public GameObject uiMobile;

	public GameObject uiPC;

	public GameObject menu;

	public GameObject map;

	public GameObject shipList;

	public GameObject controlsHelp;

	public GameObject pausedMessage;

	public GameObject testModePauseButton;

	/// <summary>
	/// Per-second rate used to ease the steering vector toward new input when the controller asks
	/// for lerping. At 60 fps each frame closes about 2.6/60 ≈ 4% of the remaining gap.
	/// </summary>
	public static float joystickLerpMul = 2.6f;

	/// <summary>
	/// Current layout. SetUIMode skips its refresh when this already matches, unless init is
	/// passed.
	/// </summary>
	protected eUI uiMode;

	/// <summary>
	/// Time scale saved when focus is lost. -1 means nothing is saved, so regaining focus restores
	/// a value only after a real loss.
	/// </summary>
	private float timeScaleBeforeLostFocus = -1f;

	/// <summary>
	/// Same save-and-restore scheme for the overlay, kept apart from the focus value. While it
	/// holds a value (&gt;= 0), LateUpdate leaves pitch alone during a pause.
	/// </summary>
	private float timeScaleBeforeSteamOverlay = -1f;

	/// <summary>
	/// Last time scale LateUpdate saw. A change from any source re-evaluates the cursor lock.
	/// </summary>
	private float lastTimeScale = 1f;

	/// <summary>
	/// Stays false from Awake until about 2.1 s into Start (1 s + 1.1 s waits). Until then
	/// LateUpdate only holds the nose level.
	/// </summary>
	public static bool steeringEnabled = false;

	/// <summary>
	/// If back mode is entered while this is false, the crosshair is hidden.
	/// </summary>
	private bool haveBackCannons;

	/// <summary>
	/// When true, weapon queries, crosshair and HUD use the back cannons. The forward fire methods
	/// refuse to fire, and LateUpdate brakes and turns the stick into back-cannon aim.
	/// </summary>
	private bool backCannonsMode;

	/// <summary>
	/// Set once, on the first LateUpdate after the fade-in ends. Zero means not yet set.
	/// </summary>
	private float startTime;

	/// <summary>
	/// Used with lastControllerFlyTime to tell whether a touch came after both mission start and
	/// the last controller movement.
	/// </summary>
	private float startTimeUnscaled;

	private float lastControllerFlyTime;

	/// <summary>
	/// Frames left for which ammo texts are refreshed. Firing sets it to 2, so the HUD refreshes in
	/// that LateUpdate and the next one.
	/// </summary>
	private int updateAmmoTexts;

	/// <summary>
	/// Set in Awake and used by the static helpers.
	/// </summary>
	public static PlaneSteering instance;

	protected bool lastJoystickConnected;

	/// <summary>
	/// True when steering last came from controller-style fly input rather than tilt or the virtual
	/// joystick. It picks the steering source in LateUpdate and gates CanShowControlsHelpers.
	/// </summary>
	protected bool inputFromController;

	protected bool menuButtonVisibleInPrevUpdate;

	protected bool inGameButtonsCollidersEnabled;

	/// <summary>
	/// Records whether OnShowFullScreenEvent is subscribed, so OnDestroy unsubscribes only when
	/// needed.
	/// </summary>
	protected bool adsFullScreeenEventRegistered;

	/// <summary>
	/// Once CallibrateAccelerometer has run, LateUpdate switches from the fixed y-axis tilt formula
	/// to the z-axis one that uses accZero.
	/// </summary>
	private static bool changedAccZero = false;

	/// <summary>
	/// Accelerometer z reading treated as level. Static, so a calibration carries over between
	/// missions.
	/// </summary>
	private static float accZero = -0.7f;

	private Vector2 backCannonJoystick;

	private Vector2 joystick;

	private Vector3 inputAcceleration;

	/// <summary>
	/// Shield bar colour while the generator is on.
	/// </summary>
	private static readonly Color colorShieldOn = new Color(0.42745098f, 0.827451f, 1f);

	/// <summary>
	/// Shield bar colour while the generator is off.
	/// </summary>
	private static readonly Color colorShieldOff = new Color(0.24313726f, 0.27058825f, 0.5019608f);

	public float gunTime;

	public enum eUI
	{
		mobile,
		PC
	}

	/// <summary>
	/// Distance from the world origin beyond which CheckBack starts turning the plane. maxDistSqr
	/// is 3500² = 12,250,000, which lets the test skip a square root.
	/// </summary>
	private const float maxDist = 3500f;

	private const float maxDistSqr = 12250000f;

	public void Awake()
	{
		// Both UI roots are switched on first. SetUIMode with init then shows one item set and
		// hides the other, even when the expected mode equals uiMode's default value.
		uiMobile.SetActive(value: true);
		uiPC.SetActive(value: true);
		SetUIMode(GetExpectedUIMode(), init: true);
		instance = this;
		steeringEnabled = false;
		if (testModePauseButton != null)
		{
			testModePauseButton.SetActive(value: false);
		}
		// Undone in OnDestroy.
		SteamManager.overlayActivated += OnSteamOverlayActivated;
	}

	private void OnDestroy()
	{
		SteamManager.overlayActivated -= OnSteamOverlayActivated;
		// On desktop builds outside the editor, releases any cursor lock this component applied.
		if (!Platform.mobile && !Platform.console && !Platform.editor && Cursor.lockState != CursorLockMode.None)
		{
			Cursor.lockState = CursorLockMode.None;
		}
		if (adsFullScreeenEventRegistered)
		{
			adsFullScreeenEventRegistered = false;
			AdsManager.onShowFullScreenEvent -= OnShowFullScreenEvent;
		}
	}

	public IEnumerator Start()
	{
		// Baseline for the touch-after-start test in LateUpdate.
		startTimeUnscaled = Time.unscaledTime;
		lastJoystickConnected = ControllerInput.HaveAttachedJoystick();
		if (ControllerInput.HaveUIInputFromJoystick())
		{
			inputFromController = true;
		}
		// The mission starts unpaused, but a visible ad pauses it again just below.
		PauseManager.SetTimeScale(1f);
		UpdateInterfaceByMode();
		// A visible ad is handled at once: subscribe, then pause. If an ad is only requested, the
		// handler is subscribed so the pause comes when it shows.
		if (AdsManager.IsFullScreenAdVisible())
		{
			AdsManager.onShowFullScreenEvent += OnShowFullScreenEvent;
			adsFullScreeenEventRegistered = true;
			OnShowFullScreenEvent(show: true);
		}
		else if (AdsManager.IsFullScreenAdRequested())
		{
			AdsManager.onShowFullScreenEvent += OnShowFullScreenEvent;
			adsFullScreeenEventRegistered = true;
		}
		// After 1 s, ControllerInput is told the fly method. Joystick UI input wins first. Without
		// an accelerometer, or in the editor, a mapped mouse is chosen (not on console), else the
		// joystick. Then comes the fixed virtual joystick, and tilt last.
		yield return new WaitForSeconds(1f);
		StartCoroutine(CheckDeadPlane());
		UpdateLockedMouse();
		if (ControllerInput.HaveUIInputFromJoystick())
		{
			ControllerInput.OnStartMissionWithJoystickFlyInput();
		}
		else if (!Platform.haveAccelerometer || Platform.editor)
		{
			if (!Platform.console && ControllerInput.HaveAttachedMouseWithMappedFlySteering())
			{
				ControllerInput.OnStartMissionWithMouseFlyInput();
			}
			else
			{
				ControllerInput.OnStartMissionWithJoystickFlyInput();
			}
		}
		else if (MUI_data.Get(eCheck.virtual_joystick_fixed_position))
		{
			ControllerInput.OnStartMissionWithVJFlyInput();
		}
		else
		{
			ControllerInput.OnStartMissionWithAccelerometerFlyInput();
		}
		// Steering turns on 2.1 s after Start began.
		yield return new WaitForSeconds(1.1f);
		steeringEnabled = true;
		UpdateAmmoTexts();
	}

	/// <summary>
	/// show=true pauses and swaps the HUD for the paused message. show=false reverses both and then
	/// unsubscribes.
	/// </summary>
	private void OnShowFullScreenEvent(bool show)
	{
		if (show)
		{
			AdsManager.Log("PlaneSteering - OnShowFullScreenEvent -> pause");
			PauseManager.SetTimeScale(0f);
			if (ingameUI != null)
			{
				ingameUI.SetActive(value: false);
			}
			if (pausedMessage != null)
			{
				pausedMessage.SetActive(value: true);
			}
		}
		else
		{
			AdsManager.Log("PlaneSteering - OnShowFullScreenEvent -> unpause");
			PauseManager.SetTimeScale(1f);
			if (ingameUI != null)
			{
				ingameUI.SetActive(value: true);
			}
			if (pausedMessage != null)
			{
				pausedMessage.SetActive(value: false);
			}
			// Unsubscribing is deferred one frame through a coroutine rather than done inside the
			// handler the event is invoking.
			StartCoroutine(UnregisterAdsFullScreenEvent());
		}
	}

	private IEnumerator UnregisterAdsFullScreenEvent()
	{
		yield return null;
		AdsManager.onShowFullScreenEvent -= OnShowFullScreenEvent;
		adsFullScreeenEventRegistered = false;
	}

	public void OnTestModePause()
	{
		// Toggles between 0 and 1, then tells the testing helper whether the game is now paused.
		PauseManager.SetTimeScale((Time.timeScale == 0f) ? 1 : 0);
		if (TestingHelper.instance != null)
		{
			TestingHelper.instance.SetEditCameraOffset(Time.timeScale == 0f);
		}
	}

	public void UpdateLockedMouse()
	{
		// The cursor locks only on Windows or Linux standalone, with a mouse mapped to flying,
		// while not paused. Visibility is refreshed on every platform.
		if ((Platform.winStandalone || Platform.linuxStandalone) && !Platform.editor)
		{
			if (ControllerInput.HaveAttachedMouseWithMappedFlySteering() && Time.timeScale != 0f)
			{
				Cursor.lockState = CursorLockMode.Locked;
			}
			else
			{
				Cursor.lockState = CursorLockMode.None;
			}
		}
		ControllerInput.UpdateCursorVisible();
	}

	public void SetUIMode(eUI mode, bool init = false)
	{
		// The PC and touch item sets are mutually exclusive. After a switch the HUD is rebuilt as
		// if the plane had changed.
		if (mode != uiMode || init)
		{
			uiMode = mode;
			UI_Mission.Show(eUIMissionItem.PC, uiMode == eUI.PC);
			UI_Mission.Show(eUIMissionItem.touchScreen, uiMode != eUI.PC);
			UpdateUI(PlayerSquadron.GetPlaneBody(), onPlaneChange: true);
			UpdateAmmoTexts();
		}
	}

	private eUI GetExpectedUIMode()
	{
		// Example: ChromeOS with the keyboard folded gives mobile and unfolded gives PC. Other
		// mobile builds give mobile unless google_4_PC is set. Everything else gives PC.
		if (Platform.mobile && !Platform.google_4_PC)
		{
			if (Platform.google_ChromeOS)
			{
				if (Platform.ChromeOS_keyboard_folded)
				{
					return eUI.mobile;
				}
				return eUI.PC;
			}
			return eUI.mobile;
		}
		return eUI.PC;
	}

	public eUI GetUIMode()
	{
		return uiMode;
	}

	public void AfterControlsSetupClosed()
	{
		// Re-applies cursor lock and layout from the current device state.
		UpdateLockedMouse();
		SetUIMode(GetExpectedUIMode());
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		// Losing focus saves the scale and pauses. Regaining it restores the saved value and
		// clears the sentinel. If the game was already at 0 when focus went, it stays paused.
		if (hasFocus)
		{
			if (timeScaleBeforeLostFocus >= 0f)
			{
				PauseManager.SetTimeScale(timeScaleBeforeLostFocus);
				timeScaleBeforeLostFocus = -1f;
			}
		}
		else
		{
			timeScaleBeforeLostFocus = Time.timeScale;
			PauseManager.SetTimeScale(0f);
		}
		if (hasFocus)
		{
			UpdateLockedMouse();
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Resuming only refreshes the cursor lock.
		if (!pauseStatus)
		{
			UpdateLockedMouse();
		}
	}

	private void OnSteamOverlayActivated(bool pause)
	{
		// Opening saves the scale and pauses. Closing restores it only when a value was saved.
		if (pause)
		{
			timeScaleBeforeSteamOverlay = Time.timeScale;
			PauseManager.SetTimeScale(0f);
		}
		else if (timeScaleBeforeSteamOverlay >= 0f)
		{
			PauseManager.SetTimeScale(timeScaleBeforeSteamOverlay);
			timeScaleBeforeSteamOverlay = -1f;
		}
	}

	public static void UpdateAmmoTextsStatic()
	{
		// No-op without a live instance.
		if (instance != null)
		{
			instance.UpdateAmmoTexts();
		}
	}

	private void UpdateAmmoTexts()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return;
		}
		// Counts are read for the current forward or back mode. On the PC layout with guns or an
		// ion cannon, the gun count is hidden and a locked icon shown instead. The rocket count is
		// always shown.
		int ammoCount = planeBody.weapons.GetAmmoCount(rocket: false, backCannonsMode);
		bool show = true;
		bool showIconLocked = false;
		if (uiMode == eUI.PC && (HaveGunsInCurrMode() || HaveIonInCurrMode()))
		{
			show = false;
			showIconLocked = true;
		}
		UI_Mission.UpdateText(eUIMissionItem.ammoGun, ammoCount, show, showIconLocked);
		ammoCount = planeBody.weapons.GetAmmoCount(rocket: true, backCannonsMode);
		UI_Mission.UpdateText(eUIMissionItem.ammoRocket, ammoCount, true, false);
		RefreshTextTransparency();
	}

	private void UnPause()
	{
		RefreshTextTransparency();
	}

	private void RefreshTextTransparency()
	{
		// White with alpha taken from the transparency slider, applied to the mission texts.
		UI_Mission.SetTextColor(new Color(1f, 1f, 1f, MUI_data.GetFloat(eSlider.UI_TRANSPARENT)));
	}

	public static Vector2 GetJoystick()
	{
		return instance.joystick;
	}

	public static Vector2 GetBackCannonJoystick()
	{
		// Returns zero when there is no instance.
		if (!instance)
		{
			return Vector2.zero;
		}
		return instance.backCannonJoystick;
	}

	public IEnumerator CheckDeadPlane()
	{
		// The first check comes after about 3.8 s, then every 0.1 s. A missing or dead plane
		// leaves back mode, waits 1 s, hides the HUD, stops the radio, prepares game over, waits
		// 1.5 s and ends the game.
		yield return new WaitForSeconds(3.771f);
		while (true)
		{
			PlaneBody pb = PlayerSquadron.GetPlaneBody();
			if (pb == null || !pb.IsAlive())
			{
				BackCannonsOff();
				yield return new WaitForSeconds(1f);
				ingameUI.SetActive(value: false);
				Radio.Stop();
				Mission.PrepareGameOver();
				yield return new WaitForSeconds(1.5f);
				Mission.GameOver();
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	private void UpdateInterfaceByMode()
	{
		// Exactly one mode indicator is shown.
		UI_Mission.Show(eUIMissionItem.mode_regular, !backCannonsMode);
		UI_Mission.Show(eUIMissionItem.mode_back, backCannonsMode);
	}

	public void SwitchBackCannons()
	{
		SetBackCannonsMode(!backCannonsMode);
	}

	public static bool IsInBackCannonsMode()
	{
		if (instance == null)
		{
			return false;
		}
		return instance.backCannonsMode;
	}

	public static bool IsAICannonControlledByPlayer(Cannon cannon)
	{
		// True only in back mode, for a back cannon fitted to the player's current plane.
		if (!IsInBackCannonsMode() || PlayerSquadron.GetPlaneBody() == null || !cannon.backCannon)
		{
			return false;
		}
		return PlayerSquadron.GetPlaneBody().weapons.Contains(cannon);
	}

	public static bool IsCannonControlledByPlayer(Cannon cannon)
	{
		// True when the cannon's back flag matches the current mode and it belongs to the player
		// plane. So forward cannons don't count in back mode, and back cannons don't count outside
		// it.
		if (PlayerSquadron.GetPlaneBody() == null || IsInBackCannonsMode() != cannon.backCannon)
		{
			return false;
		}
		return PlayerSquadron.GetPlaneBody().weapons.Contains(cannon);
	}

	private void BackCannonsOff()
	{
		if (backCannonsMode)
		{
			SetBackCannonsMode(b: false);
		}
	}

	private void SetBackCannonsMode(bool b)
	{
		// Back mode takes the back crosshair. Leaving it restores the forward crosshair and points
		// the camera ahead. The flag is stored before the HUD calls below, so they read the new
		// mode.
		if (b)
		{
			Crosshair.Setup(PlayerSquadron.GetPlaneBody(), eCrosshairType.back);
		}
		else
		{
			Crosshair.Setup(PlayerSquadron.GetPlaneBody(), eCrosshairType.forward);
			PlaneCamera.LookForward();
		}
		backCannonsMode = b;
		UpdateInterfaceByMode();
		if (backCannonsMode && !haveBackCannons)
		{
			Crosshair.Hide();
		}
		UpdateUI(PlayerSquadron.GetPlaneBody(), onPlaneChange: true);
		UpdateAmmoTexts();
	}

	private void AutoDock()
	{
		// Requires a plane and unlocked auto-docking.
		if (!(PlayerSquadron.GetPlaneBody() == null) && Player.HasAutoDockingUnlocked())
		{
			DockingTrigger.AutoDock();
		}
	}

	public static void ShootPlasmaNow()
	{
		instance.ShootPlasma();
	}

	public Cannon GetFirstPlasmaOrLaserCannonInCurrMode()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return null;
		}
		// Plasma is preferred over laser. Returns null when neither exists in the current mode.
		Cannon firstCannon = planeBody.weapons.GetFirstCannon(eCannonType.plasmaGun, backCannonsMode);
		if (firstCannon != null)
		{
			return firstCannon;
		}
		firstCannon = planeBody.weapons.GetFirstCannon(eCannonType.laserGun, backCannonsMode);
		if (firstCannon != null)
		{
			return firstCannon;
		}
		return null;
	}

	public bool HavePlasmaInCurrMode()
	{
		return GetFirstPlasmaOrLaserCannonInCurrMode() != null;
	}

	public void ShootPlasma()
	{
		// Skipped while paused or without a plane. In back mode a crosshair transform is also
		// required. Firing needs plasma or laser able to shoot, and it sets the plane's sii fire
		// request with the aim position and back flag.
		if (!(Time.timeScale == 0f))
		{
			PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
			if (!(planeBody == null))
			{
				bool backCannons = IsInBackCannonsMode();
				if (!backCannons || !(Crosshair.t == null))
				{
					if (!planeBody.weapons.CanShoot(eCannonType.plasmaGun, backCannons) && !planeBody.weapons.CanShoot(eCannonType.laserGun, backCannons))
					{
						return;
					}
					GetFirstPlasmaOrLaserCannonInCurrMode();
					PlaneCamera.Shake(3);
					planeBody.sii.firePlasma = true;
					planeBody.sii.firePos = AimComputer.GetAimPos();
					planeBody.sii.fireBack = backCannons;
				}
			}
		}
	}

	public void LaunchRocket()
	{
		// Forward mode only. Fires if a small rocket, medium rocket or torpedo can shoot, passes
		// the aim target as well, and schedules two ammo-text refreshes.
		if (!(Time.timeScale == 0f) && !backCannonsMode)
		{
			PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
			if (!(planeBody == null) && (planeBody.weapons.CanShoot(eCannonType.rocket_sm, false) || planeBody.weapons.CanShoot(eCannonType.rocket_med, false) || planeBody.weapons.CanShoot(eCannonType.torpedo, false)))
			{
				planeBody.sii.fireRocket = true;
				planeBody.sii.firePos = AimComputer.GetAimPos();
				planeBody.sii.fireTarget = AimComputer.GetAimTarget();
				planeBody.sii.fireBack = false;
				updateAmmoTexts = 2;
			}
		}
	}

	public Cannon GetGunCannonInCurrMode()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return null;
		}
		// Priority order: machinegun, then gun, then railgun.
		Cannon firstCannon = planeBody.weapons.GetFirstCannon(eCannonType.machinegun, backCannonsMode);
		if (firstCannon != null)
		{
			return firstCannon;
		}
		firstCannon = planeBody.weapons.GetFirstCannon(eCannonType.gun, backCannonsMode);
		if (firstCannon != null)
		{
			return firstCannon;
		}
		firstCannon = planeBody.weapons.GetFirstCannon(eCannonType.railgun, backCannonsMode);
		if (firstCannon != null)
		{
			return firstCannon;
		}
		return null;
	}

	public bool HaveGunsInCurrMode()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return false;
		}
		// IsInBackCannonsMode reads this same instance's backCannonsMode.
		if (planeBody.weapons.Has(eCannonType.machinegun, IsInBackCannonsMode()) || planeBody.weapons.Has(eCannonType.gun, IsInBackCannonsMode()) || planeBody.weapons.Has(eCannonType.railgun, IsInBackCannonsMode()))
		{
			return true;
		}
		return false;
	}

	public void ShootGun()
	{
		// Same gating as LaunchRocket: unpaused, forward mode, and any of the three gun types able
		// to shoot.
		if (!(Time.timeScale == 0f) && !backCannonsMode)
		{
			PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
			if (!(planeBody == null) && (planeBody.weapons.CanShoot(eCannonType.machinegun, false) || planeBody.weapons.CanShoot(eCannonType.gun, false) || planeBody.weapons.CanShoot(eCannonType.railgun, false)))
			{
				planeBody.sii.fireGun = true;
				planeBody.sii.fireBack = false;
				planeBody.sii.firePos = AimComputer.GetAimPos();
				updateAmmoTexts = 2;
			}
		}
	}

	public Cannon GetIonCannonInCurrMode()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return null;
		}
		Cannon firstCannon = planeBody.weapons.GetFirstCannon(eCannonType.ionCannon, backCannonsMode);
		if (firstCannon != null)
		{
			return firstCannon;
		}
		return null;
	}

	public bool HaveIonInCurrMode()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return false;
		}
		if (planeBody.weapons.Has(eCannonType.ionCannon, IsInBackCannonsMode()))
		{
			return true;
		}
		return false;
	}

	public bool HaveLauncherInCurrMode()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return false;
		}
		if (planeBody.weapons.HasLauncher(IsInBackCannonsMode()))
		{
			return true;
		}
		return false;
	}

	public void ShootIon()
	{
		// Forward mode only, and needs an ion cannon able to shoot.
		if (!(Time.timeScale == 0f) && !backCannonsMode)
		{
			PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
			if (!(planeBody == null) && planeBody.weapons.CanShoot(eCannonType.ionCannon, false))
			{
				planeBody.sii.fireIon = true;
				planeBody.sii.fireBack = false;
				planeBody.sii.firePos = AimComputer.GetAimPos();
			}
		}
	}

	public static void CallibrateAccelerometer()
	{
		// The current z reading becomes the neutral tilt. Later frames steer by the deviation from
		// it.
		accZero = Input.acceleration.z;
		changedAccZero = true;
	}

	public static void UpdateUIStatic(PlaneBody plane, bool onPlaneChange = false)
	{
		instance.UpdateUI(plane, onPlaneChange);
	}

	public void UpdateUI(PlaneBody plane, bool onPlaneChange = false)
	{
		// HP and shield bars come from damage. With no generator the shield bar is set to 1. Boost
		// heat updates on every call.
		Hull playerShipHull = PlayerSquadron.GetPlayerShipHull();
		if (playerShipHull != null)
		{
			UI_Mission.UpdateTemperature(eUIMissionItem.HP_bar, playerShipHull.GetDamage(), false);
		}
		EnergyShieldGenerator energyShieldGenerator = PlayerSquadron.GetEnergyShieldGenerator();
		if (energyShieldGenerator != null)
		{
			UI_Mission.UpdateTemperature(eUIMissionItem.shield_bar, energyShieldGenerator.GetDamage(), false);
			UI_Mission.ChangeColor2(eUIMissionItem.shield_bar, energyShieldGenerator.IsOn() ? colorShieldOn : colorShieldOff);
		}
		else
		{
			UI_Mission.UpdateTemperature(eUIMissionItem.shield_bar, 1f, false);
		}
		float temperature = Accelerate.GetTemperature();
		UI_Mission.UpdateTemperature(eUIMissionItem.tempBoost, temperature, true);
		// On a plane change, plasma and ion heat reset to 0, so a plane without those weapons
		// doesn't keep stale values.
		if (onPlaneChange)
		{
			UI_Mission.UpdateTemperature(eUIMissionItem.tempPlasma, 0f, true);
			UI_Mission.UpdateTemperature(eUIMissionItem.tempIon, 0f, true);
		}
		// Everything below needs a plane with weapons.
		if (!plane || !plane.weapons)
		{
			return;
		}
		Cannon firstCannon = plane.weapons.GetFirstCannon(eCannonType.plasmaGun, backCannonsMode);
		if (firstCannon == null)
		{
			firstCannon = plane.weapons.GetFirstCannon(eCannonType.laserGun, backCannonsMode);
		}
		if (firstCannon != null)
		{
			UI_Mission.UpdateTemperature(eUIMissionItem.tempPlasma, firstCannon.GetTemperature(), true);
		}
		// Fire-button visibility changes only on plane or mode change. Per-frame calls update heat
		// only.
		if (onPlaneChange)
		{
			UI_Mission.Show(eUIMissionItem.firePlasma, firstCannon != null);
		}
		Cannon ionCannon = plane.weapons.GetFirstCannon(eCannonType.ionCannon, backCannonsMode);
		if (ionCannon != null)
		{
			UI_Mission.UpdateTemperature(eUIMissionItem.tempIon, ionCannon.GetTemperature(), true);
		}
		if (onPlaneChange)
		{
			UI_Mission.Show(eUIMissionItem.fireIon, ionCannon != null);
		}
		if (onPlaneChange)
		{
			UI_Mission.Show(eUIMissionItem.firePlasmaOrIon, firstCannon != null || ionCannon != null);
		}
		if (onPlaneChange)
		{
			bool show = false;
			// The third ion button shows only with ion, plasma-or-laser and gun cannons all
			// present and no launcher.
			if (GetIonCannonInCurrMode() != null && GetFirstPlasmaOrLaserCannonInCurrMode() != null && GetGunCannonInCurrMode() != null && !HaveLauncherInCurrMode())
			{
				show = true;
			}
			UI_Mission.Show(eUIMissionItem.fireThirdIon, show);
		}
	}

	public void LateUpdate()
	{
		// The order below matters. Each panel-open request ends the frame. Steering runs only at
		// full time scale with a living plane.
		if (startTime == 0f && !Fade.IsFadingIn())
		{
			startTime = Time.time;
		}
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (Dialogue.IsVisible())
		{
			if (planeBody != null)
			{
				joystick = Vector2.zero;
				// During dialogue the stick is fixed: y opposes pitch (pitch 10 gives -0.4) and x
				// is a slight 0.1.
				joystick.y = (0f - planeBody.GetPitch()) / 25f;
				joystick.x = 0.1f;
				planeBody.sii.joystick = joystick;
			}
			return;
		}
		bool uiHidden = TestingHelper.instance != null && TestingHelper.instance.IsUIHidden();
		// Nothing is processed while the HUD is hidden, unless testing hides the UI or a hidden UI
		// window is visible.
		if (!ingameUI.activeInHierarchy && !uiHidden && !HiddenUIWindow.IsVisible())
		{
			return;
		}
		if (ssi.openMenu)
		{
			// A menu request during an active dialogue holder brings the dialogue back instead of
			// pausing.
			if (DialogueHolder.IsActive())
			{
				DialogueHolder.Show();
				ssi.Clear();
				return;
			}
			ingameUI.SetActive(value: false);
			menu.SetActive(value: true);
			PauseManager.SetTimeScale(0f);
			ssi.Clear();
			return;
		}
		if (ssi.openMap)
		{
			if (DialogueHolder.IsActive())
			{
				DialogueHolder.Show();
				ssi.Clear();
				return;
			}
			ingameUI.SetActive(value: false);
			map.SetActive(value: true);
			PauseManager.SetTimeScale(0f);
			ssi.Clear();
			return;
		}
		// Opening help neither pauses nor returns, so the rest of the frame still runs.
		if (ssi.openControlsHelp)
		{
			ingameUI.SetActive(value: false);
			controlsHelp.SetActive(value: true);
			ssi.Clear();
		}
		if (ssi.openList)
		{
			// The list opens only with more than one ship, but the request is consumed either way.
			if (PlayerSquadron.GetShipsCount() > 1)
			{
				ingameUI.SetActive(value: false);
				shipList.SetActive(value: true);
				PauseManager.SetTimeScale(0f);
			}
			ssi.Clear();
			return;
		}
		bool joystickAttached = ControllerInput.HaveAttachedJoystick();
		if (joystickAttached != lastJoystickConnected)
		{
			lastJoystickConnected = joystickAttached;
			SetUIMode(GetExpectedUIMode());
			// Losing the joystick pauses and shows the paused message. Connecting one only
			// switches layout.
			if (!joystickAttached)
			{
				PauseManager.SetTimeScale(0f);
				ingameUI.SetActive(value: false);
				pausedMessage.SetActive(value: true);
			}
		}
		if (ssi.switchPause)
		{
			PauseManager.SetTimeScale((!(Time.timeScale > 0f)) ? 1 : 0);
			ssi.switchPause = false;
		}
		if (ingameUI.activeInHierarchy | uiHidden)
		{
			// Read before ssi.Clear() runs. Switching ships leaves back mode first and ends the
			// frame.
			bool nextShip = ssi.nextShip;
			if (ssi.nextShip || ssi.prevShip)
			{
				ssi.Clear();
				BackCannonsOff();
				PlayerSquadron.SelectNextShip(nextShip);
				planeBody = PlayerSquadron.GetPlaneBody();
				return;
			}
		}
		if (ssi.aim && planeBody != null)
		{
			AimComputer.Aim(planeBody, IsInBackCannonsMode());
		}
		if (ssi.firePlasma)
		{
			ShootPlasma();
		}
		if (ssi.fireRocket)
		{
			LaunchRocket();
		}
		if (ssi.fireGun)
		{
			ShootGun();
		}
		if (ssi.fireIon)
		{
			ShootIon();
		}
		if (planeBody != null && updateAmmoTexts > 0)
		{
			UpdateAmmoTexts();
			updateAmmoTexts--;
		}
		if (lastTimeScale != Time.timeScale)
		{
			lastTimeScale = Time.timeScale;
			UpdateLockedMouse();
		}
		// While paused behind a menu (HUD, paused message and hidden window all off, no overlay
		// pause), a positive pitch is zeroed.
		if (Time.timeScale < 0.1f && planeBody != null && planeBody.pitch > 0f && !HiddenUIWindow.IsVisible() && !pausedMessage.activeInHierarchy && !ingameUI.activeInHierarchy && !uiHidden && timeScaleBeforeSteamOverlay < 0f)
		{
			planeBody.pitch = 0f;
		}
		// Slow motion or pause skips everything below, including the HUD refresh.
		if (planeBody == null || Time.timeScale < 1f)
		{
			return;
		}
		if (!planeBody.IsAlive())
		{
			return;
		}
		UpdateUI(planeBody);
		if (ssi.switchBackMode)
		{
			SwitchBackCannons();
		}
		if (ssi.autoDock)
		{
			AutoDock();
		}
		// The previous vector is kept for easing toward the new input.
		Vector3 previousJoystick = joystick;
		joystick = Vector2.zero;
		if (!steeringEnabled)
		{
			joystick.y = (0f - planeBody.GetPitch()) / 25f;
			planeBody.sii.joystick = joystick;
		}
		if (steeringEnabled && !Dialogue.IsVisible())
		{
			ControllerInput.GetFlyVector(out var flyInput, out var joystickLerp);
			// Clamped to [-1,1] and negated. invert_y flips y back.
			flyInput.x = 0f - Mathf.Clamp(flyInput.x, -1f, 1f);
			flyInput.y = 0f - Mathf.Clamp(flyInput.y, -1f, 1f);
			if (MUI_data.Get(eCheck.invert_y))
			{
				flyInput.y *= -1f;
			}
			if (joystickLerp)
			{
				joystick = Vector2.Lerp(previousJoystick, flyInput, Time.deltaTime * joystickLerpMul);
			}
			else
			{
				joystick = flyInput;
			}
			// Any axis beyond 0.1 marks controller input and stamps the time. Tilt takes over
			// again only on accelerometer devices outside the editor, when a touch is newer than
			// both the start and the last controller move, or when no joystick remains.
			if (Mathf.Abs(joystick.x) > 0.1f || Mathf.Abs(joystick.y) > 0.1f)
			{
				if (!inputFromController)
				{
					inputFromController = true;
				}
				lastControllerFlyTime = Time.unscaledTime;
			}
			else if (inputFromController && Platform.haveAccelerometer && !Platform.editor && (MUI_Input.lastMUIClickTimeUnscaled > Mathf.Max(startTimeUnscaled, lastControllerFlyTime) || !ControllerInput.HaveAttachedJoystick()))
			{
				inputFromController = false;
			}
			if (!inputFromController && Platform.haveAccelerometer && !Platform.editor)
			{
				if (MUI_data.Get(eCheck.virtual_joystick_fixed_position))
				{
					joystick = VirtualJoystick.axis * -1f;
				}
				else
				{
					// Example: slider 0.5 gives sensitivity 3. Acceleration is smoothed by
					// deltaTime·5 before the calibrated formula uses it.
					float sensitivity = 2f + 2f * MUI_data.GetFloat(eSlider.accelerometer_sensitivity);
					inputAcceleration = Vector3.Lerp(inputAcceleration, Input.acceleration, Time.deltaTime * 5f);
					if (changedAccZero)
					{
						joystick.x = Mathf.Clamp((0f - inputAcceleration.x) * sensitivity, -1f, 1f);
						// Example: accZero -0.7, z -0.5 and sensitivity 3 give y = 0.2·-3 = -0.6.
						joystick.y = Mathf.Clamp((inputAcceleration.z - accZero) * (0f - sensitivity), -1f, 1f);
					}
					else
					{
						joystick.x = Mathf.Clamp((0f - Input.acceleration.x) * sensitivity, -1f, 1f);
						// Uncalibrated, raw y is offset by 0.7. y -0.7 gives 0, and y -0.5 with
						// sensitivity 3 gives 0.6.
						joystick.y = Mathf.Clamp((Input.acceleration.y + 0.7f) * sensitivity, -1f, 1f);
					}
				}
				if (MUI_data.Get(eCheck.invert_y))
				{
					joystick.y *= -1f;
				}
			}
		}
		if (IsInBackCannonsMode())
		{
			// Back mode brakes and smooths the stick into backCannonJoystick. Half its x yaws the
			// plane while y holds the nose level.
			Accelerate.Brake();
			backCannonJoystick = Vector2.Lerp(backCannonJoystick, joystick, Time.deltaTime * 2f);
			joystick.x = backCannonJoystick.x / 2f;
			joystick.y = (0f - planeBody.GetPitch()) / 25f;
		}
		else
		{
			joystick = AimComputer.ModifyJoystick(joystick);
		}
		// The ground and boundary checks adjust the stick before it is sent to the plane.
		if (Location.HasTerrain())
		{
			CheckGround();
		}
		CheckBack();
		planeBody.sii.joystick = joystick;
		// Boost uses the final stick direction.
		if (ssi.boost)
		{
			Accelerate.On(joystick);
		}
		// Cleared only after every flag has been used.
		ssi.Clear();
	}

	public void CheckBack()
	{
		// Example: at 3550 from the origin the pull is 0.5, so the stick moves halfway to
		// (sideDot, 0). At 3600 or beyond it is replaced fully.
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return;
		}
		Vector3 fromCenter = planeBody.transform.position;
		if (fromCenter.sqrMagnitude > maxDistSqr)
		{
			float distance = fromCenter.magnitude;
			float pullStrength = (distance - maxDist) * 0.01f;
			fromCenter /= distance;
			float sideDot = Vector3.Dot(planeBody.transform.right, fromCenter);
			// A plane moving straight out or in gives 0, so 0.5 is used to still force a turn.
			if (sideDot == 0f)
			{
				sideDot = 0.5f;
			}
			joystick = Vector2.Lerp(joystick, new Vector2(sideDot, 0f), Mathf.Clamp(pullStrength, 0f, 1f));
		}
	}

	private void CheckGround()
	{
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody == null)
		{
			return;
		}
		// At or below height 80, a positive y is replaced by the pitch-derived level value and
		// then capped at 0, so y never stays positive there.
		if (planeBody.transform.position.y <= 80f)
		{
			if (joystick.y > 0f)
			{
				joystick.y = (0f - planeBody.GetPitch()) / 25f;
			}
			if (joystick.y > 0f)
			{
				joystick.y = 0f;
			}
		}
	}

	public static bool AreInGameButtonsCollidersEnabled()
	{
		if (instance == null)
		{
			return false;
		}
		return instance.inGameButtonsCollidersEnabled;
	}

	public bool CanShowControlsHelpers()
	{
		// Helpers are hidden only on accelerometer devices outside the editor while tilt or touch
		// steering is active.
		if (Platform.haveAccelerometer && !Platform.editor && !inputFromController)
		{
			return false;
		}
		return true;
	}

	public bool IsInputFromController()
	{
		return inputFromController;
	}
}
