/*
 * Shows or hides a single 3D text line styled as info or warning. Non-empty text activates the
 * object, sets colour and icon, and records the warning state that IsWarning reports; empty text
 * deactivates it and clears that state.
 */
using UnityEngine;

public class CloudSave_InfoMessage : MonoBehaviour
{
  public TextMesh text;
  public GameObject warningIcon;

  public Color textColorInfo = new Color(1.0f, 1.0f, 1.0f, 1.0f);
  public Color textColorWarning = new Color(0.8f, 0.0f, 0.0f, 1.0f);

  bool isWarning = false;

  public void ShowText(string txt, bool warning)
  {
    if (txt.Length > 0)
    {
      gameObject.SetActive(true);

      text.text = txt;
      text.color = warning ? textColorWarning : textColorInfo;
      // Notifies any component on the text object that the text changed; a receiver is optional.
      text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

      if (warningIcon != null)
      {
        warningIcon.SetActive(warning);
      }
      isWarning = warning;
    }
    else
    {
      gameObject.SetActive(false);

      text.text = "";
      isWarning = false;
    }
  }

  public string GetText()
  {
    return text.text;
  }

  public bool IsWarning()
  {
    return isWarning;
  }
}
