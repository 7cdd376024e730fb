/*
 * Shows one on-screen text message at a time and sizes a background panel around it. Static calls
 * reach the single registered instance, and the message hides once its deadline passes. Show sets
 * the text, a deadline and a resize flag. The next LateUpdate rebuilds the background from the
 * text's rendered bounds and then checks the deadline. On PC-type platforms, tutorial messages
 * also get a keyboard or gamepad help panel below the background, and a change in gamepad
 * availability triggers another rebuild.
 */
using UnityEngine;

public class Message : MonoBehaviour
{
    public TextMesh text;

    public GameObject bkg;

    public GameObject mapTutorial;

    // --- PC-SPECIFIC ---
    public GameObject tutorialPCHelpKbd;
    public Renderer tutorialPCHelpKbd_Bkg;
    public GameObject tutorialPCHelpPad;
    public Renderer tutorialPCHelpPad_Bkg;
    // --- END PC-SPECIFIC ---

    private static Message inst;

    /// <summary>
    /// Game time after which LateUpdate hides the message; Hide moves it 100000 seconds ahead so it
    /// does not fire again while nothing is shown.
    /// </summary>
    private float time = 30000f;

    private bool tutorialMsg;

    private Vector3 posBkgOrg;

    private Vector3 posTxtOrg;

    /// <summary>
    /// Gamepad state used by the last rebuild; LateUpdate compares the live state against it to
    /// detect a switch between the two help panels.
    /// </summary>
    private bool haveJoystick = false;

    /// <summary>
    /// Original x scale of the help background, recorded in Awake so each rebuild can undo the
    /// widening applied to match the message background.
    /// </summary>
    private float helpKbd_Bkg_sizeOrg;

    private float helpPad_Bkg_sizeOrg;

    /// <summary>
    /// Set by Show or by a gamepad change and cleared by UpdateBkg, so resizing is deferred to
    /// LateUpdate.
    /// </summary>
    private bool updateBkg;

    public void Awake()
    {
        // All static calls go through this instance and do nothing until it is set.
        inst = this;

        // --- PC-SPECIFIC ---
        // Turn off tutorial for different input types
        if (mapTutorial != null)
        {
            mapTutorial.SetActive(false);
        }
        if (tutorialPCHelpKbd != null)
        {
            tutorialPCHelpKbd.SetActive(false);
        }
        if (tutorialPCHelpPad != null)
        {
            tutorialPCHelpPad.SetActive(false);
        }

        // Save defaults
        if (tutorialPCHelpKbd_Bkg != null)
        {
            helpKbd_Bkg_sizeOrg = tutorialPCHelpKbd_Bkg.transform.localScale.x;
        }
        if (tutorialPCHelpPad_Bkg != null)
        {
            helpPad_Bkg_sizeOrg = tutorialPCHelpPad_Bkg.transform.localScale.x;
        }
        // --- END PC-SPECIFIC ---

        posBkgOrg = bkg.transform.localPosition;
        posTxtOrg = text.transform.localPosition;
        Hide();
    }

    public static void Hide()
    {
        if (!(inst == null))
        {
            inst.time = Time.time + 100000f;
            inst.bkg.SetActive(value: false);
            inst.text.gameObject.SetActive(value: false);

            // --- PC-SPECIFIC ---
            if (inst.tutorialPCHelpKbd != null)
            {
                inst.tutorialPCHelpKbd.SetActive(false);
            }
            if (inst.tutorialPCHelpPad != null)
            {
                inst.tutorialPCHelpPad.SetActive(false);
            }
            // --- END PC-SPECIFIC ---
        }
    }

    /// <summary>
    /// Same as Show(string), but marks the message as a tutorial, which lets UpdateBkg attach the
    /// PC help panel.
    /// </summary>
    public static void ShowTutorial(string t)
    {
        if (!(inst == null))
        {
            // The 10000 second delay keeps the message up until Hide or another Show replaces it.
            Show(t, 10000f, tutorial: true);
        }
    }

    public static void Show(string t)
    {
        if (!(inst == null))
        {
            Show(t, 10000f);
        }
    }

    public static void ShowMapTutorial()
    {
        if (!(inst == null) && inst.mapTutorial != null)
        {
            inst.mapTutorial.SetActive(value: true);
        }
    }

    public static void RepaintBkg()
    {
        // Resizes immediately instead of waiting for LateUpdate, and only while the text is
        // showing.
        if (!(inst == null) && IsVisible())
        {
            inst.UpdateBkg();
        }
    }

    public static bool IsVisible()
    {
        return inst != null && inst.text.gameObject.activeSelf;
    }

    public static void Show(string t,
                            float delay,
                            bool tutorial = false)
    {
        if (inst == null)
        {
            return;
        }
        if (Weather.IsDarkBkg())
        {
            inst.text.color = new Color(1f, 1f, 1f, 0.5f);
        }
        inst.tutorialMsg = tutorial;
        inst.transform.localScale = new Vector3(1f, 1f, 1f);
        inst.time = Time.time + delay;
        inst.text.gameObject.SetActive(true);
        inst.bkg.SetActive(true);
        inst.text.text = t;
        // The background is not sized here; LateUpdate sizes it from the new text.
        inst.updateBkg = true;
    }

    public void UpdateBkg()
    {
        updateBkg = false;
        // Converts the rendered world bounds into panel units by dividing by the UI scale, then
        // adds 1 unit of horizontal and 0.4 of vertical padding, so text 8 by 1.2 gives a
        // background 9 by 1.6.
        Vector3 textSize = text.GetComponent<Renderer>().bounds.size / MUI_data.scale;
        Vector3 bkgSize = textSize + new Vector3(1f, 0.4f, 0f);
        bkg.transform.localScale = bkgSize;
        Vector3 localPosition = posTxtOrg;
        // Text and background are both moved down by half the background height, which is -0.8 for
        // a background 1.6 high.
        localPosition.y = (0f - bkgSize.y) / 2f;
        text.transform.localPosition = localPosition;
        localPosition = posBkgOrg;
        localPosition.y = (0f - bkgSize.y) / 2f;
        // The text extends away from its anchor, so the background centre shifts by half the text
        // size toward the text: down 0.6 for an upper anchor with text 1.2 high, or right 4 for a
        // left anchor with text 8 wide.
        if (inst.text.anchor == TextAnchor.UpperLeft || inst.text.anchor == TextAnchor.UpperCenter || inst.text.anchor == TextAnchor.UpperRight)
        {
            localPosition.y -= textSize.y / 2f;
        }
        else if (inst.text.anchor == TextAnchor.LowerLeft || inst.text.anchor == TextAnchor.LowerCenter || inst.text.anchor == TextAnchor.LowerRight)
        {
            localPosition.y += textSize.y / 2f;
        }
        if (inst.text.anchor == TextAnchor.LowerLeft || inst.text.anchor == TextAnchor.MiddleLeft || inst.text.anchor == TextAnchor.UpperLeft)
        {
            localPosition.x += textSize.x / 2f;
        }
        else if (inst.text.anchor == TextAnchor.LowerRight || inst.text.anchor == TextAnchor.MiddleRight || inst.text.anchor == TextAnchor.UpperRight)
        {
            localPosition.x -= textSize.x / 2f;
        }
        bkg.transform.localPosition = localPosition;

        // --- PC-SPECIFIC ---
        if (tutorialMsg)
        {
            // Help panels apply only under these platform flags and when both variants are
            // assigned; every other case falls through to hiding both.
            if (Platform.PC || Platform.google_4_PC || (Platform.google_ChromeOS && !Platform.ChromeOS_keyboard_folded))
            {
                if (tutorialPCHelpKbd != null && tutorialPCHelpPad != null)
                {
                    haveJoystick = ControllerInput.HaveUIInputFromJoystick() && ControllerInput.HaveAttachedStandardGamepad();
                    GameObject activeTutorial;
                    Renderer activeTutorialBkg;
                    if (haveJoystick)
                    {
                        activeTutorial = tutorialPCHelpPad;
                        activeTutorialBkg = tutorialPCHelpPad_Bkg;

                        // Restores the original width first, because an earlier rebuild may have
                        // stretched it to match a wider message.
                        Vector3 scale = tutorialPCHelpPad_Bkg.transform.localScale;
                        scale.x = helpPad_Bkg_sizeOrg;
                        tutorialPCHelpPad_Bkg.transform.localScale = scale;

                        tutorialPCHelpKbd.SetActive(false);
                    }
                    else
                    {
                        activeTutorial = tutorialPCHelpKbd;
                        activeTutorialBkg = tutorialPCHelpKbd_Bkg;

                        Vector3 scale = tutorialPCHelpKbd_Bkg.transform.localScale;
                        scale.x = helpKbd_Bkg_sizeOrg;
                        tutorialPCHelpKbd_Bkg.transform.localScale = scale;

                        tutorialPCHelpPad.SetActive(false);
                    }

                    // Turning the panel off before on makes it go through a disable/enable cycle
                    // even if it was already active.
                    activeTutorial.SetActive(false);
                    activeTutorial.SetActive(true);

                    // --- Resize the message BKG and adjust placement of active tutorial BKG markers
                    float helpOffsetY = (bkg.transform.localPosition.y - bkg.transform.localScale.y / 2f) - activeTutorialBkg.transform.localScale.y / 2f;
                    helpOffsetY -= activeTutorialBkg.transform.localPosition.y;

                    localPosition = activeTutorial.transform.localPosition;
                    localPosition.y = helpOffsetY;
                    activeTutorial.transform.localPosition = localPosition;

                    // Both backgrounds take the wider width, so with message 9 and help 12 both
                    // end at 12.
                    if (activeTutorialBkg.transform.localScale.x > bkg.transform.localScale.x)
                    {
                        Vector3 scale = bkg.transform.localScale;
                        scale.x = activeTutorialBkg.transform.localScale.x;
                        bkg.transform.localScale = scale;
                    }
                    else
                    {
                        Vector3 scale = activeTutorialBkg.transform.localScale;
                        scale.x = bkg.transform.localScale.x;
                        activeTutorialBkg.transform.localScale = scale;
                    }

                    // Returning here skips the code below, which hides both panels.
                    return;
                }
            }
        }
        if (tutorialPCHelpKbd != null)
        {
            tutorialPCHelpKbd.SetActive(false);
        }
        if (tutorialPCHelpPad != null)
        {
            tutorialPCHelpPad.SetActive(false);
        }
        // --- END PC-SPECIFIC ---
    }

    public void LateUpdate()
    {
        // --- PC-SPECIFIC ---
        if (text.gameObject.activeSelf && tutorialMsg)
        {
            if (Platform.PC || Platform.google_4_PC || (Platform.google_ChromeOS && !Platform.ChromeOS_keyboard_folded))
            {
                bool hasJoystick = ControllerInput.HaveUIInputFromJoystick() && ControllerInput.HaveAttachedStandardGamepad();
                if (haveJoystick != hasJoystick)
                {
                    haveJoystick = hasJoystick;
                    updateBkg = true;
                }
            }
        }
        // --- END PC-SPECIFIC ---

        if (updateBkg)
        {
            // The resize runs before the deadline check, so a message that changed and expired in
            // the same frame is laid out and then hidden.
            UpdateBkg();
        }
        if (time < Time.time)
        {
            Hide();
        }
    }
}
