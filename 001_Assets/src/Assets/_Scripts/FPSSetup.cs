using UnityEngine;

public static class FPSSetup {
    // Mobile and console devices run at a fixed frame rate, PCs follow the display refresh (vSync).
    public static void Init() {
        if (Platform.mobile || Platform.console) {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = MUI_data.Get(eCheck.simple_camera) ? 30 : 60;
        }
        else {
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
        }
    }
}
