using System.IO;
using UnityEngine;

/**
 * Flags of the platform this build is made for: a Windows standalone PC release, not on Steam (no store, no ads, no touch).
 */
public static class Platform {
    public static bool editor = false;
    public static bool test_build = false;
    public static bool testVersionWithoutSaves = false;

    public static bool PC = true;
    public static bool mobile = false;
    public static bool console = false;
    public static bool android = false;
    public static bool iOS = false;
    public static bool nintendoSwitch = false;
    public static bool winStandalone = true;
    public static bool macOsStandalone = false;
    public static bool linuxStandalone = false;
    public static bool winStore = false;

    public static bool steam = false;
    public static bool amazon = false;
    public static bool google = false;
    public static bool google_4_PC = false;
    public static bool google_ChromeOS = false;
    public static bool ChromeOS_keyboard_folded = false;
    public static bool udp = false;
    public static bool udp_huawei = false;

    public static bool haveAccelerometer = false;
    public static bool haveTouch = false;
    public static bool keyboardAvailable = true;

    public static bool useIAP = true;
    public static bool inappsForGold = false;
    public static bool noAds = true;
    public static bool paidGame = false;

    public const string str0xA0 = "\u00A0";

    // GameConfig lines that override the game config while dev mode is on
    public static string dev_mode_contents = "";
    static bool devModeChecked = false;

    // Dev mode exists only in the editor and in test builds; there it is read from dev_mode.txt in the persistent data folder.
    public static void CheckDevMode() {
        if (devModeChecked) return;
        devModeChecked = true;
        dev_mode_contents = "";
        if (!editor && !test_build) return;
        string path = Path.Combine(Application.persistentDataPath, "dev_mode.txt");
        if (File.Exists(path)) {
            dev_mode_contents = File.ReadAllText(path);
            Debug.Log("Platform: dev mode on (" + path + ")");
        }
    }

    public static string GetPlatformID() {
        if (editor) return "Editor";
        if (nintendoSwitch) return "Switch";
        if (android) return amazon ? "Amazon" : udp ? "UDP" : "Android";
        if (iOS) return "iOS";
        if (winStore) return "WinStore";
        if (steam) return "Steam";
        if (winStandalone) return "Windows";
        if (macOsStandalone) return "OSX";
        if (linuxStandalone) return "Linux";
        return "Unknown";
    }
}
