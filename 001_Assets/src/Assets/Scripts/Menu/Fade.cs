/*
 * Full-screen fade singleton. The static In and Out calls set the state of the last awakened
 * instance, and UpdateScreen drives the screen material and hint text alpha each frame from
 * elapsed time over duration. Fading in first holds full black for 15 updates, then alpha goes
 * from 1 to 0. A finished fade-out holds black for two updates, then deactivates the screen.
 * Fading out also picks a random hint from the translation table.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fade : MonoBehaviour {
    public bool fadeInOnAwake = true;

    public Renderer screen;
    public TextMesh textM;
    public TextMesh textS;

    /// <summary>
    /// Set in Awake, so the last Fade to awaken receives all static calls.
    /// </summary>
    private static Fade instance;

    private bool fade;
    private bool fadeIn;
    private Color color = new Color(0.5f, 0.5f, 0.5f, 1f);
    private float StartTime = -2f;
    private float duration = 1f; // Time in seconds
    /// <summary>
    /// Remaining updates to hold full opacity. Each such update pushes StartTime forward, so the
    /// fade only begins once this count reaches 0.
    /// </summary>
    private int black;

    /// <summary>
    /// Hint numbers are collected lazily on the first ChangeHint call and reused afterwards.
    /// </summary>
    private static List<int> hintsNums = new List<int>();
    public static string text = "";

    private Color textColor;
    private Color textShadowColor;

    /// <summary>
    /// Fades out this screen in the given nunber of seconds.
    /// </summary>
    public static void Out(float time) {
        if (instance == null) {
            Debug.LogError("Add Fade Script to MUI_Camera object");
            return;
        }
        instance.fade = true;
        instance.fadeIn = false;
        instance.StartTime = Time.time;
        instance.duration = time;
        instance.screen.gameObject.SetActive(true);
        instance.UpdateScreen();
        // A new hint is chosen before SetText so the fade-out shows it.
        ChangeHint();
        SetText(text);
    }

    public static bool IsFadingOut() {
        if (instance != null && instance.fade && !instance.fadeIn) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fades in the screen in the given nunber of seconds.
    /// </summary>
    public static void In(float time) {
        if (instance == null) {
            Debug.LogError("Add Fade Script to MUI_Camera object");
            return;
        }
        instance.fade = true;
        instance.fadeIn = true;
        instance.StartTime = Time.time;
        // Holds black for 15 updates before the fade-in starts.
        instance.black = 15;
        instance.duration = time;
        instance.screen.gameObject.SetActive(true);
        instance.UpdateScreen();
        SetText(text);
    }

    public static bool IsFadingIn() {
        if (instance != null && instance.fade && instance.fadeIn) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the current alpha, or 0 while the screen is inactive.
    /// </summary>
    public static float GetVal() {
        if (instance != null && instance.screen.gameObject.activeSelf) {
            return instance.color.a;
        }
        return 0f;
    }

    private static void SetText(string t) {
        if (instance == null) {
            return;
        }
        if (instance.textM != null) {
            instance.textM.text = t;
        }
        if (instance.textS != null) {
            instance.textS.text = t;
        }
    }

    public static void ChangeHint() {
        if (hintsNums.Count == 0) {
            InitHints();
        }
        // Game time, clamped to between 1 and the hint count, caps the pick because Random.Range
        // excludes its upper bound. Example: time 3 with 10 hints chooses among the first three.
        int i = Mathf.Clamp(Player.GetTime(), 1, hintsNums.Count);
        i = Random.Range(0, i); // Progresive hints more likely later in the game.
        text = Trl.Get("tHint__" + hintsNums[i]);
    }

    private static void InitHints() {
        // Scans keys 0 to 99 and keeps the numbers that exist, so gaps in the numbering are
        // allowed.
        for (int n = 0; n < 100; n++) {
            if (Trl.Has("tHint__" + n)) {
                hintsNums.Add(n);
            }
        }
    }

    public void Awake() {
        instance = this;
        screen.gameObject.SetActive(false);
        if (textM != null) {
            textColor = textM.color;
        }
        if (textS != null) {
            textShadowColor = textS.color;
        }
        if (fadeInOnAwake) {
            In(2f);
        }
    }

    public void Update() {
        UpdateScreen();
    }

    public void UpdateScreen() {
        if (black > 0) {
            black--;
            color.a = 1f;
            screen.material.SetColor("_Color", color);
            StartTime = Time.time;
        } else if (fade) {
            // Lerp clamps its t, so alpha stops at exactly 1 when duration has elapsed.
            color.a = Mathf.Lerp(0f, 1f, (Time.time - StartTime) / duration);
            if (color.a >= 1f) {
                fade = false;
                black = 2;
            }
            if (fadeIn) {
                // Fading in inverts alpha to go from 1 to 0, and clears the black hold so the
                // screen turns off on the next update.
                color.a = 1f - color.a;
                black = 0;
            }
            screen.material.SetColor("_Color", color);
            // Text alpha follows the screen; the colors cached in Awake keep their RGB.
            textColor.a = textShadowColor.a = color.a;
            if (textM != null) {
                textM.color = textColor;
            }
            if (textS != null) {
                textS.color = textShadowColor;
            }
        } else {
            // When neither holding nor fading, the screen object is switched off.
            screen.gameObject.SetActive(false);
        }
    }
}
