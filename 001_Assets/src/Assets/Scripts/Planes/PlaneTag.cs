/*
 * Draws one squadron craft's entry in the planes list: its name, ship type, hull damage bar and a
 * row of buttons. SetPlane must run first, because UpdateColors and PressButton read the plane and
 * AI pilot it stores. Buttons 0 to 2 toggle the AI pilot's target and gun flags and copy each flag
 * into the plane's PlayerShip record as 1 or 0. Button 4 asks through a yes/no dialogue whether to
 * send the craft home and then drops the pilot. Button 5 hands control of the craft to the player.
 * Every press ends with PlanesList.RefreshAll.
 */
using System.Collections;
using UnityEngine;

public class PlaneTag : MonoBehaviour 
{
    public TextMesh tn;
    public TextMesh ts;
    public GameObject[] buttons;
    public GameObject jumpedOutInfo;
    public Renderer hp;
    public Transform selector;
    
    public Color colorCurrent = new Color(1, 1, 1, 1);
    public Color colorOther = new Color(0.7f, 0.8f, 1f, 1f);
    /// <summary>
    /// Alpha given to a toggle button whose flag is off; enabled flags get 1.
    /// </summary>
    private static float grey = 0.5f;

    private PlaneBody planeBody;
    /// <summary>
    /// Null when the plane has no AIPilot or after FlyAwayQuestion sent it home; UpdateColors then
    /// shows jumpedOutInfo and hides the controls.
    /// </summary>
    private AIPilot aiPilot;

    public void SetPlane(PlaneBody pb)
    {
        planeBody = pb;
        ts.text = "";

        Hull hull = pb.gameObject.GetComponent<Hull>();
        if (hull != null)
        {
            // Hull damage drives the bar through the shader's _progress value.
            hp.material.SetFloat("_progress", hull.GetDamage());
        }

        aiPilot = planeBody.gameObject.GetComponent<AIPilot>();
        buttons[0].SetActive(true);
        buttons[1].SetActive(true);
        // The gun toggle is offered only while the Weapons component reports ammo left.
        buttons[2].SetActive(pb.GetComponent<Weapons>().HasAnyAmmoLeft());
        buttons[3].SetActive(false);
        UpdateColors();
    }

    public void UpdateColors()
    {
        tn.text = planeBody.GetPlaneName();
        if (PlayerSquadron.GetPlaneBody() == planeBody)
        {
            // Marks the active plane by moving the selector onto button 5, offset 0.2 toward
            // negative z.
            selector.position = buttons[5].transform.position + new Vector3(0, 0, -0.2f);
            tn.text = tn.text + " " + Trl.Get("tActivePlane");
            tn.color = colorCurrent;
        }
        else
        {
            tn.color = colorOther;
        }

        jumpedOutInfo.SetActive(aiPilot == null);

        ts.text = planeBody.GetShipTypeName();

        // The send-out button is hidden for the plane the player is flying.
        buttons[4].SetActive(PlayerSquadron.GetPlaneBody() != planeBody);

        if (aiPilot)
        {
            buttons[0].GetComponent<Renderer>().material.SetFloat("_Alpha", aiPilot.attackFighters ? 1f : grey);
            buttons[1].GetComponent<Renderer>().material.SetFloat("_Alpha", aiPilot.attackCapitalShips ? 1f : grey);
            buttons[2].GetComponent<Renderer>().material.SetFloat("_Alpha", aiPilot.useProjectiles ? 1f : grey);
        }
        else
        {
            // These stay hidden until a later SetPlane reactivates buttons 0 to 2.
            buttons[0].SetActive(false);
            buttons[1].SetActive(false);
            buttons[2].SetActive(false);
            buttons[4].SetActive(false);
        }
    }

    public void PressButton(int i)
    {
        if (aiPilot == null)
            return;

        // Any press clears the pilot's current target, including presses of buttons 4 and 5.
        aiPilot.target = null;

        if (i == 0) // attack fighters
        {
            aiPilot.attackFighters = !aiPilot.attackFighters;
            if (planeBody.GetPlayerPlane() != null)
            {
                // The PlayerShip record stores the flag as an int, so true becomes 1 and false 0.
                planeBody.GetPlayerPlane().attackFighters = aiPilot.attackFighters ? 1 : 0;
            }
        }

        if (i == 1) // attack ships
        {
            aiPilot.attackCapitalShips = !aiPilot.attackCapitalShips;
            if (planeBody.GetPlayerPlane() != null)
            {
                planeBody.GetPlayerPlane().attackCapitalShips = aiPilot.attackCapitalShips ? 1 : 0;
            }
        }

        if (i == 2) // use guns
        {
            aiPilot.useProjectiles = !aiPilot.useProjectiles;
            if (planeBody.GetPlayerPlane() != null)
            {
                planeBody.GetPlayerPlane().useProjectiles = aiPilot.useProjectiles ? 1 : 0;
            }
        }


        if (i == 4) // send out ship
        {
            // Runs as a coroutine because the dialogue's answer arrives in a later frame.
            StartCoroutine(FlyAwayQuestion());
        }

        if (i == 5) // control ship
        {
            if (aiPilot != null)
            {
                PlayerSquadron.SetPlane(planeBody);
                Player.SetDefaultPlane(planeBody.GetPlayerPlane());
            }
        }

        // For button 4 this runs before the answer, so FlyAwayQuestion refreshes the list again
        // afterwards.
        PlanesList.RefreshAll();
    }

    IEnumerator FlyAwayQuestion()
    {
        Dialogue.ShowYesNo("tD_SendOutShipQuestion", "", "");
        // Yields one frame per pass until the dialogue closes.
        while (Dialogue.IsVisible())
            yield return null;

        if (Dialogue.result == false)
            yield break;

        aiPilot.FlyHome();
        // With the pilot gone, later presses return early and UpdateColors hides the toggles.
        aiPilot = null;
        PlanesList.RefreshAll();
    }

}
