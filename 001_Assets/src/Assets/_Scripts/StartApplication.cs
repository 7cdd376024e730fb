using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/**
 * Klasa StartApplication uruchamia grę na różnych platformach (m.in. Android, iOS, PC, Switch).
 * "Awake" ustawia flagi platformy, wyłącza logi w wersjach wydanych, pilnuje poziomu jakości na urządzeniach mobilnych
 * oraz inicjuje kalendarze, ochronę przed oszustwami i tryb deweloperski.
 * "StartYielded" sprawdza inicjalizację Steam, ustawia FPS i ładuje scenę zapisu w chmurze lub scenę 'menu'.
 * Gdy Steam nie jest zainicjowany, pokazuje okno, którego potwierdzenie zamyka aplikację.
 */

public class StartApplication : MonoBehaviour {
    public GameObject loadingText;
    public GameObject steamNotInitializedWindow;

    public void Awake() {
        if (Platform.nintendoSwitch) {
            Platform.inappsForGold = true;
        }

        if (Platform.udp && Application.identifier.IndexOf("huawei", StringComparison.OrdinalIgnoreCase) >= 0) {
            Platform.udp_huawei = true;
        }
		
        // timeScale persists across scene loads, so a paused value would otherwise carry into the
        // game.
        Time.timeScale = 1;

        // Logging is off in every non-PC build, and in PC builds whose version number ends in 00.
        // The warning is printed before logging is disabled.
        if (GameConfig.GetVersionNumber(GameConfig.GetApplicationVersion()) % 100 == 0 || Platform.PC == false) {
            Debug.LogWarning("==== WARNING: DISABLING Debug.Log IN THE BULID VERSION ====");
            if (Debug.unityLogger != null) {
                Debug.unityLogger.logEnabled = false;
            }
        }

        if (Platform.android || Platform.iOS) {
            // Mobile is kept at quality level 1 whatever the project settings hold.
            if (QualitySettings.GetQualityLevel() != 1) {
                Debug.LogError("QualitySettings default quality się zresetowało - cofnij zmiany w ProjectSettings/QualitySettings.asset current=" + QualitySettings.GetQualityLevel());
                QualitySettings.SetQualityLevel(1);
            }
        }
		
        Trl.InitCalendars();
        AntiCheat.Initialize();
        Platform.CheckDevMode();
    }

    public void Start() {
        StartCoroutine(StartYielded());
    }

    public IEnumerator StartYielded() {
        // One frame passes, so other objects' Start runs before SteamManager.Initialized is read.
        yield return null;
        if (Platform.steam && !SteamManager.Initialized) {
            loadingText.SetActive(false);
            steamNotInitializedWindow.SetActive(true);
            // The loader stops here. The window's confirm button is the only way out.
            yield break;
        }
        FPSSetup.Init();
        // The scene is loaded only ten frames after FPSSetup.Init.
        for (int i = 0; i < 10; i++) { yield return null; }
        if (CloudSave_Game.IsCloudEnabled()) {
            SceneManager.LoadScene(CloudSave_Config.cloudSaveSceneName);
        }
        else {
            SceneManager.LoadScene("menu");
        }
    }

    public void OnClickConfirmSteamNotInitialized() {
        Application.Quit();
    }
}
