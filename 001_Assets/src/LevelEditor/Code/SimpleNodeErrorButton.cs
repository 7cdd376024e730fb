/*
 * Toggles an error panel for the current logic node on click. Before showing, it hides the panel
 * of a SimpleNodeHelperButton found under the same parent. On first show it creates the panel
 * under windowBackground, with the error flag set and a callback that clicks this button again. It
 * refreshes the validation text whenever a node is selected. Enabling the button also refreshes
 * the text, and disabling it hides the panel.
 */
using UI;
using UnityEngine;

public class SimpleNodeErrorButton : Button
{
    [Header("Simple node button")] [SerializeField]
    private GameObject windowBackground;

    private SimpleNodeHelper helper;

    public override void Click()
    {
        base.Click();

        if (helper == null || !helper.IsVisible)
            Show();
        else
            Hide();
    }

    public void Show()
    {
        SimpleNodeHelperButton button = transform.parent.gameObject.GetComponentInChildren<SimpleNodeHelperButton>();

        if (button != null)
            button.Hide();

        if (helper == null)
            helper = SimpleNodeHelper.Create("", windowBackground, () => Click(), true);

        helper.Show();

        if (LogicEditorManager.CurrentNode != null
           )
            helper.UpdateDescription(string.Empty);
    }

    public void Hide()
    {
        if (helper != null)
            helper.Hide();
    }

    private void OnEnable()
    {
        if (helper != null && LogicEditorManager.CurrentNode != null)
            helper.UpdateDescription(string.Empty);
    }

    private void OnDisable()
    {
        if (helper != null)
            helper.Hide();
    }
}
