using UnityEngine;


/// <summary>
/// Per-ship input values; controlledBy names the source as ai, player or network.
/// </summary>
public class ShipInputInterface : MonoBehaviour {
    public Vector2 joystick = new Vector2(0, 0);
    public float trottle;
    public float turn;
    public bool trusters;
    public bool firePlasma = false;
    public bool fireIon = false;
    public bool fireGun = false;
    public bool fireRocket = false;
    public bool fireBack = false;

    public Vector3 firePos; // pozícia, na ktorú chcem strielať - napr.: raketa na AB.
    public Hull fireTarget; // pozícia, na ktorú chcem strielať - napr.: raketa na AB.


    ////////////
    //network / update
    public Vector3 vSpeed;


    public eContolledBy controlledBy;

    public enum eContolledBy{
        ai,
        player,
        network
    }
}
