/*
 * Loads a scene after a fade-out, one load at a time. LoadScane creates a new loader object
 * registered in the static fadeLoad, which IsLoading reports. Start begins the fade, and after
 * fadeTime seconds Update clears the registration, optionally shows an ad and loads the scene.
 */
using UnityEngine;

public class MUI_click_LoadScene_Fade : MonoBehaviour
{

    public string sceneName = "";
    public float fadeTime = 1.0f;
    private bool load = false, showAd = false;
    private float startTime;
    private static MUI_click_LoadScene_Fade fadeLoad;

    public static bool IsLoading()
    {
        if (fadeLoad != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false and does nothing while another load is pending.
    /// </summary>
    public static bool LoadScane(string _sceneName, float _fadeTime, bool showAd = false)
    {
        if (IsLoading())
        {
            return false;
        }

        // Unpauses so that the fade and the Time.time wait below can advance.
        PauseManager.SetTimeScale(1.0f);



        GameObject fLoadg = new GameObject("Loading scene " + _sceneName);
        fadeLoad = fLoadg.AddComponent<MUI_click_LoadScene_Fade>();
        fadeLoad.sceneName = _sceneName;
        fadeLoad.fadeTime = _fadeTime;
        fadeLoad.load = true;
        fadeLoad.showAd = showAd;
        return true;
    }

    protected virtual void Click()
    {
        LoadScane(sceneName, fadeTime, false);
    }

    private void Start()
    {
        startTime = Time.time;
        if (load)
        {
            Fade.Out(fadeTime);
        }



    }

    /// <summary>
    /// Clears the registration if the loader is destroyed before it loads.
    /// </summary>
    private void OnDestroy()
    {
        if (fadeLoad == this){
            fadeLoad = null;
        }
    }

    private void Update()
    {
        if (load)
        {
            // Time.time stops while timeScale is 0, so the wait would never end.
            if (Time.timeScale == 0.0f)
            {
                PauseManager.SetTimeScale(1.0f);
            }
            if (Time.time - startTime > fadeTime)
            {
                load = false;
                if (fadeLoad == this)
                {
                    fadeLoad = null;
                }

                if (showAd)
                {
                  // For the base scene, in any letter case, a rewarded interstitial is flagged
                  // when the draw says so or when it is available and a full-screen ad is not. In
                  // every other case a full-screen ad is shown.
                  if (sceneName.Equals("base", System.StringComparison.OrdinalIgnoreCase) && (AdsManager.DrawShowRewardedInterstitialAd() || (AdsManager.CanShowRewardedInterstitialAd() && !AdsManager.CanShowFullScreenAd())))
                  {
                    AdsManager.Log("MUI_click_LoadScene_Fade -> ShowRewardedInterstitialAd.show");
                    ShowRewardedInterstitialAd.show = true;
                  }
                  else
                  {
                    AdsManager.Log("MUI_click_LoadScene_Fade -> ShowFullScreenAd");
                    AdsManager.ShowFullScreenAd();
                  }
                }

                UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
            }
        }
    }
}
