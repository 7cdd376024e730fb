/*
 * Button handler that starts a faded load of sceneName without an ad; the click is ignored while
 * another load is pending.
 */
using UnityEngine;

public class MUI_click_LoadScene_Progress_Fade : MonoBehaviour {

  public string sceneName = "";
  public float fadeTime = 1.0f;

  public void Click()
  {
    MUI_click_LoadScene_Fade.LoadScane(sceneName, fadeTime);
  }
}
