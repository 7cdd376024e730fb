/*
 * Awake keeps the GameObject active only if at least one enabled showIf flag matches the current
 * Platform, and deactivates it otherwise. Matches are ORed, so the object shows if any single
 * check passes. On a platform that none of the checks cover it is hidden. With destroyIfNotShow
 * set, a hidden object is also destroyed.
 */
using UnityEngine;

public class PlatformCondition : MonoBehaviour
{
    public bool destroyIfNotShow = false;
    public bool showIfGoogle = true;
    public bool showIfGoogle_4_PC = true;
    public bool showIfGoogle_ChromeOS = true;
    public bool showIfAmazonAppstore = true;
    public bool showIfWindowsStore = true;
    public bool showIfWindowsSteam = true;
    public bool showIfWindowsOther = true;
    public bool showIfIOS = true;
    public bool showIfMacOsAppStore = true;
    public bool showIfMacOsSteam = true;
    public bool showIfLinuxSteam = true;
    public bool showIfNintendoSwitch = true;

    void Awake()
    {
        bool show = false;
        // Plain Google excludes the PC and ChromeOS builds, which have their own flags.
        if (showIfGoogle && Platform.google && !Platform.google_4_PC && !Platform.google_ChromeOS) show = true;
        if (showIfGoogle_4_PC && Platform.google_4_PC) show = true;
        if (showIfGoogle_ChromeOS && Platform.google_ChromeOS) show = true;
        // The Amazon flag also covers udp builds.
        if (showIfAmazonAppstore && (Platform.amazon || Platform.udp)) show = true;
        if (showIfWindowsStore && Platform.winStore) show = true;
        if (showIfWindowsSteam && Platform.winStandalone && Platform.steam) show = true;
        // Windows and macOS standalone builds are split by the steam flag, and non-Steam macOS
        // counts as App Store.
        if (showIfWindowsOther && Platform.winStandalone && Platform.steam == false) show = true;
        if (showIfIOS && Platform.iOS) show = true;
        if (showIfMacOsAppStore && Platform.macOsStandalone && Platform.steam == false) show = true;
        if (showIfMacOsSteam && Platform.macOsStandalone && Platform.steam) show = true;
        if (showIfLinuxSteam && Platform.linuxStandalone && Platform.steam) show = true;
        if (showIfNintendoSwitch && Platform.nintendoSwitch) show = true;

        gameObject.SetActive(show);

        if (gameObject.activeSelf == false && destroyIfNotShow)
            Destroy(gameObject);
    }
}
