/*
 * Shows one ship in the base hangar list, combining a PlayerShip record with its prefab for name,
 * type, portrait and a status icon taken from a texture sheet. Click normally loads the ship into
 * PlayerShipsInBase and swaps windows. After InOtherBase has been called, Click instead reports
 * where the ship is docked. InOtherBase reads playerPlane, so it must follow SetPlane. ChangeState
 * advances the ship's state and redraws the entry through SetPlane.
 */
using UnityEngine;

public class PlaneTagBase : MonoBehaviour
{
    public TextMesh tn;
    public TextMesh tl;
    public Renderer portrait;
    public Renderer planeState;

    public GameObject settings;

    public Color colorSelected = new Color(147f / 255f, 253f / 255f, 161f / 255f, 1f);
    public GameObject windowToHide;
    public GameObject windowToShow;

    /// <summary>
    /// Kept so that ChangeState can call SetPlane again with the same prefab.
    /// </summary>
    private GameObject prefab;
    /// <summary>
    /// May be null for an entry built from a prefab alone; the status icon is then hidden and Click
    /// only swaps windows.
    /// </summary>
    private PlayerShip playerPlane;

    /// <summary>
    /// When set, Click shows dock information instead of opening the ship.
    /// </summary>
    private bool inOtherBase = false;

    public void SetPlane(PlayerShip pp, GameObject pref)
    {
        playerPlane = pp;
        prefab = pref;

        PlaneBody pb = prefab.GetComponent<PlaneBody>();
        ShipShopParams ssp = prefab.GetComponent<ShipShopParams>();

        tn.text = pb.GetPlaneNameShort();
        tl.text = pb.GetShipTypeName();

        // Highlights the ship currently loaded in PlayerShipsInBase.
        if (pp == PlayerShipsInBase.playerPlane)
        {
            tn.color = colorSelected;
        }

        if (portrait != null && pb.GetPicture() != null)
        {
            portrait.material.mainTexture = pb.GetPicture();
        }

        if (playerPlane != null)
        {
            UpdateIcon();
        }
        else
        {
            if (planeState)
                planeState.enabled = false;
        }
    }

    private void UpdateIcon()
    {
        if (planeState == null)
            return;

        planeState.enabled = true;

        // Picks the icon column in quarter steps. Damage takes priority over reload, and reload
        // over refuel, so a damaged ship that also needs fuel gets 0.75. A ship needing none of
        // these gets 0.
        float offset = 0;
        if (playerPlane.IsDamaged())
            offset = 0.75f;
        else if (playerPlane.NeedReload())
            offset = 0.5f;
        else if (playerPlane.NeedRefuel())
            offset = 0.25f;

        // Picks the row: state 0 uses the top half and state 1 the bottom half. Any other state
        // leaves the texture offset unchanged.
        switch (playerPlane.state)
        {
            case 0: planeState.material.SetTextureOffset("_MainTex", new Vector2(offset, 0.5f)); break;  //  docked
            case 1: planeState.material.SetTextureOffset("_MainTex", new Vector2(offset, 0.0f)); break;   // other base or base at aonther fleet
        }
    }

    public void InOtherBase()
    {
        if (settings)
            settings.SetActive(false);

        if (planeState)
            planeState.gameObject.SetActive(false);

        inOtherBase = true;

        // Searches the current system first, then all systems.
        Fleet f = FleetManager.GetFleetByID(playerPlane.dockFleetID);
        if (f == null)
            f = FleetManager.GetFleetFromAllSystems(playerPlane.dockFleetID);

        // The fleet's name appears only if it exists, is not an enemy and accepts docking.
        // Otherwise the saved record is changed to state other and its dock fleet is cleared.
        if (f != null && f.IsEnemy() == false && DockingPermission.CanDockAtFleet(f))
            tl.text = f.GetMyName();
        else
        {
            tl.text = "<color=yellow>" + Trl.Get("tInTransit") + "</color>";
            playerPlane.state = (int)eBaseHangarState.other;
            playerPlane.dockFleetID = "";
        }
    }

    public void Click()
    {
        if (inOtherBase)
        {
            Fleet f = FleetManager.GetFleetByID(playerPlane.dockFleetID);
            if (f == null)
                f = FleetManager.GetFleetFromAllSystems(playerPlane.dockFleetID);

            // State other covers ships that InOtherBase marked as in transit.
            if (f == null || playerPlane.state == (int)eBaseHangarState.other)
            {
                Dialogue.Show(Trl.Get("tD_ShipInTransit"));
            }
            else
            {
                // Uses a different message when the ship sits at the fleet the player is docked
                // with.
                if (playerPlane.dockFleetID == Player.GetDockFleetID())
                {
                    Dialogue.Show(Trl.Get("tD_ShipDockedAtThisFleet"));
                }
                else
                {
                    Dialogue.Show(Trl.GetFormat("tD_ShipDockedAtFleet", "<color=white>" + f.GetMyName() + "</color>"));
                }
            }
        }
        else
        {
            if (playerPlane != null)
            {
                PlayerShipsInBase.LoadPlane(playerPlane);
            }

            windowToHide.SetActive(false);
            windowToShow.SetActive(true);
        }
    }

    public void ChangeState()
    {
        if (playerPlane != null)
        {
            playerPlane.ChangeState();
            // Redraws the text and icon for the new state.
            SetPlane(playerPlane, prefab);

            if(PlayerShipsInBase.playerPlane == playerPlane)
            {
                // The loaded ship's state display is refreshed only when it is this ship.
                PlayerShipsInBase.PrintState();
            }
        }
    }
}
