/*
 * Button handlers for the on-screen controls. Each sets one command flag on ShipSteeringInterface,
 * the same flags that IO_Controller sets from the controller, and none of them clears a flag.
 */
using UnityEngine;

public class IO_MUI : MonoBehaviour {
  public ShipSteeringInterface ssi;


  private void Start() {	
  }

  public void Accelerate() {
    ssi.boost = true;
  }

  public void LaunchRocket() {
    ssi.fireRocket = true;
  }

  public void ShootPlasma() {
    ssi.firePlasma = true;
  }

  public void ShootIon() {
    ssi.fireIon = true;
  }

  public void ShootGun() {
    ssi.fireGun = true;
  }

  /// <summary>
  /// Of the two input scripts, only this one sets dropBomb.
  /// </summary>
  public void DropBomb() {
    ssi.dropBomb = true;
  }
    
  public void Aim() {
    ssi.aim = true;
  }
    
  public void SwitchBackMode() {
    ssi.switchBackMode = true;
  }

  public void AutoDock() {
    ssi.autoDock = true;
  }

  public void OpenList() {
    ssi.openList = true;
  }

  public void OpenMenu() {
    ssi.openMenu = true;
  }

  public void OpenMap() {
    ssi.openMap = true;
  }

  public void OpenControlsHelp() {
    ssi.openControlsHelp = true;
  }
}
