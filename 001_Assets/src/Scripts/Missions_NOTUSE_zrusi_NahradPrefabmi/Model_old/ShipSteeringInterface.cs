/*
 * Holds one frame's ship commands as latched flags plus a joystick vector; input scripts write
 * them, and Clear resets them together.
 */
using UnityEngine;

public class ShipSteeringInterface : MonoBehaviour {
    public Vector2 joystick = new Vector2(0, 0);
    public bool firePlasma = false;
    public bool fireIon = false;
    public bool fireGun = false;
    public bool fireRocket = false;
    public bool dropBomb = false;
    public bool boost = false;
    public bool aim = false;
    
    public bool switchBackMode = false;
    public bool autoDock = false;

    public bool nextShip = false;
    public bool prevShip = false;

    public bool openList = false;
    public bool openMenu = false;
    public bool openMap = false;
    public bool openControlsHelp = false;

    public bool switchPause = false;


    private void Awake(){
        joystick = Vector2.zero;
    }

    /// <summary>
    /// Zeros the joystick and every flag, so any new command field must be reset here as well or it
    /// stays latched.
    /// </summary>
    public void Clear()
    {
      joystick.x = 0.0f;
      joystick.y = 0.0f;

      firePlasma = false;
      fireIon = false;
      fireGun = false;
      fireRocket = false;
      dropBomb = false;
      boost = false;
      aim = false;
    
      switchBackMode = false;
      autoDock = false;
      switchPause = false;

      nextShip = false;
      prevShip = false;

      openList = false;
      openMenu = false;
      openMap = false;
      openControlsHelp = false;

    }
}
