/*
 * Runs one modal text box, reached through a static instance, that shows either a single confirm
 * button or a pair of question buttons. Awake registers the box and hides it. ShowP chooses the
 * buttons, clears yes, shows the box and sets its text. The Yes button handler records the answer
 * in the static flag for callers to read.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public static MessageBox instance;

    public TextMesh tm;

    public Transform bkg;

    public Transform anchorL;

    public GameObject[] buttons;

    public static bool yes;

    public void Awake()
    {
        instance = this;
        base.gameObject.SetActive(false);
        // A fifth button, when present, holds a purchase component, either on itself or on a
        // child, and its name text format is set to a translation key here.
        if (buttons.Length >= 5)
        {
            IAP_click_Purchase iAP_click_Purchase = buttons[4].GetComponent<IAP_click_Purchase>();
            if (iAP_click_Purchase == null)
            {
                iAP_click_Purchase = buttons[4].GetComponentInChildren<IAP_click_Purchase>();
            }
            if (iAP_click_Purchase != null)
            {
                iAP_click_Purchase.nameTextFormat = "tIAPCashNameAddFormat";
            }
        }
    }

    public void OnDisable()
    {
    }

    public static bool IsOpen()
    {
        if (instance == null)
        {
            return false;
        }
        return instance.gameObject.activeSelf;
    }

    /// <summary>
    /// Requires instance to have been set by Awake; unlike IsOpen, it does not check for null.
    /// </summary>
    public static void Show(string t)
    {
        instance.ShowP(t, question: false, goldInApp: false);
    }

    public static void ShowYesNo(string t)
    {
        instance.ShowP(t, question: true, goldInApp: false);
    }

    public void Yes()
    {
        yes = true;
    }

    private void ShowP(string t,
                       bool question,
                       bool goldInApp)
    {
        // Gold purchase buttons need IAP on and inappsForGold off. Both public entry points pass
        // false, so through them only button 0, or buttons 2 and 3, appear.
        if (!Platform.useIAP || Platform.inappsForGold)
        {
            goldInApp = false;
        }
        buttons[0].SetActive(!question && !goldInApp);
        buttons[1].SetActive(!question && goldInApp);
        buttons[2].SetActive(question);
        buttons[3].SetActive(question);
        if (buttons.Length >= 5)
        {
            buttons[4].SetActive(goldInApp);
        }
        yes = false;
        base.gameObject.SetActive(true);
        tm.text = t;
        tm.gameObject.SendMessage("TextChanged");
        ControllerSelectionWindow selectionWindow = GetComponent<ControllerSelectionWindow>();
        if ((bool)selectionWindow)
        {
            // A controller selects the first question button, or nothing for a plain message.
            selectionWindow.SelectObject(question ? buttons[2] : null);
        }
    }

    private void OnPurchasedIAP(IAP_click_Purchase purchase)
    {
        buttons[1].SendMessage("Click");
    }
}
