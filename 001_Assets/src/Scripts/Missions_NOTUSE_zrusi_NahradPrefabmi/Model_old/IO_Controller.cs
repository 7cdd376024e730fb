/*
 * Each frame, when enabled, while the in-game UI is active and no fade-in is running, reads the
 * controller input and sets the matching command flags on ShipSteeringInterface. Flags are only
 * set here, never cleared; ShipSteeringInterface.Clear resets them.
 */
using UnityEngine;


public class IO_Controller : MonoBehaviour {
  public ShipSteeringInterface ssi;
  public bool on = true;
  public GameObject ingameUI;


  private void Update() {
    if (!on) return;

    if (!ingameUI.activeInHierarchy || Fade.IsFadingIn()) return;

    // The plasma button falls back by the current weapon mode: plasma, else guns, else ion. With
    // no PlaneSteering it fires ion.
    if (ControllerInput.GetShootPlasma()) {
      if (PlaneSteering.instance != null && PlaneSteering.instance.HavePlasmaInCurrMode()) {
        ssi.firePlasma = true;
      }else if (PlaneSteering.instance != null && PlaneSteering.instance.HaveGunsInCurrMode()) {
        ssi.fireGun = true;
      }else{
        ssi.fireIon = true;
      }
    }

    if (ControllerInput.GetLaunchRocket()) {
      ssi.fireRocket = true;
    }

    if (ControllerInput.GetShootGun()) {
      ssi.fireGun = true;
    }

    if (ControllerInput.GetShootIon()) {
      ssi.fireIon = true;
    }
    
    // Fires guns when the current mode has them, otherwise ion.
    if (ControllerInput.GetShootGunOrIon()) {
      if (PlaneSteering.instance != null && PlaneSteering.instance.HaveGunsInCurrMode())
      {
        ssi.fireGun = true;
      }else{
        ssi.fireIon = true;
      }
    }

    if (ControllerInput.GetAim()) {
      ssi.aim = true;
    }

    if (ControllerInput.GetAccelerate()) {
      ssi.boost = true;
    }

    if (ControllerInput.GetAutoDock()) {
      ssi.autoDock = true;
    }

    if (ControllerInput.GetSwitchBackCannons()) {
      ssi.switchBackMode = true;
    }

    if (ControllerInput.GetPause()) {
      ssi.switchPause = true;
    }

    if (ControllerInput.GetNextPlane()) {
      ssi.nextShip = true;
    }

    if (ControllerInput.GetPrevPlane()) {
      ssi.prevShip = true;
    }
    
    if (ControllerInput.GetPlanesList()) {
      ssi.openList = true;
    }

    if (ControllerInput.GetMenu()) {
      ssi.openMenu = true;
    }

    if (ControllerInput.GetMap()) {
      ssi.openMap = true;
    }

    if (ControllerInput.GetControlsHelp()) {
      ssi.openControlsHelp = true;
    }
  }
}
