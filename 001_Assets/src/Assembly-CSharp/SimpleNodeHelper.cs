/*
 * Builds a help or error panel from a shared prefab, then sizes and places it against a given
 * background object. Create instantiates the prefab under the background's parent and shrinks the
 * panel to fit inside the background. It also sets the text area and line-break width to match.
 * UpdateDescription fills the text from a translation key. When the key is empty, it uses the
 * current logic node instead: its validation messages for an error panel, or its description
 * otherwise.
 */
using System;
using LevelEditor;
using UnityEngine;

public class SimpleNodeHelper : Window
{
    [SerializeField]
    private TextMesh tm;

    [SerializeField] private Transform background;

    [SerializeField] private MUI_setup_LineBreak lineBreak;

    [SerializeField] private MUI_setup_TextArea area;

    private bool errorDisplay;

    private Action onClickBox;
    /// <summary>
    /// Loaded on the first Create and reused for every later panel.
    /// </summary>
    private static SimpleNodeHelper prefab;

    public static SimpleNodeHelper Create(string helpText, GameObject bkg, Action _onClickBox, bool error = false)
    {
        if (prefab == null)
            Init();

        var helper = Instantiate(prefab, bkg.transform.parent);

        helper.onClickBox = _onClickBox;
        helper.errorDisplay = error;

        // Example: a background scaled 10 by 8 gives a panel of 9.25 by 6, a text width of 8.75
        // and an area height of 5.5.
        Vector3 newloc = bkg.transform.localScale;
        newloc.x -= 0.75f;
        newloc.y -= 2f;

        helper.background.localScale = newloc;
        helper.lineBreak.wantedWidth = newloc.x - 0.5f;
        helper.area.W = helper.lineBreak.wantedWidth;
        helper.area.H = newloc.y - 0.5f;
        helper.background.GetComponent<MUI_setup_SliceCorners>().Calculate();

        Vector3 newpos = bkg.transform.localPosition;
        newpos.y -= 0.75f;
        newpos.z = error ? -1f : -0.5f;

        helper.transform.localPosition = newpos;

        helper.UpdateDescription(helpText);

        // Setting x to minus half the width plus padding and y to half the height minus padding
        // puts the text near the top-left corner of a panel centred on the helper.
        newpos.x = newloc.x * -0.5f + TEXT_PADDING;
        newpos.y = newloc.y * 0.5f - TEXT_PADDING;
        newpos.z = 0f;

        helper.tm.transform.localPosition = newpos;

        return helper;
    }

    public void UpdateDescription(string helpText)
    {
        if (string.IsNullOrEmpty(helpText))
        {
            if (errorDisplay)
            {
                // Validation messages come back newline-separated, and each becomes a dashed line,
                // so "a\nb" shows as "- a\n- b".
                helpText = LogicManager.ValidateData(LogicEditorManager.CurrentNode);
                tm.text = "- " + helpText.Replace("\n", "\n- ");
            }
            else
            {
                tm.text = LogicEditorNodeHelper.GetNodeDescription(LogicEditorManager.CurrentNode);
            }
        }
        else
        {
            tm.text = Trl.Get(helpText);
        }

        // Re-runs line breaking so the new text wraps again.
        tm.GetComponent<MUI_setup_LineBreak>().BreakNowText(true);
    }

    /// <summary>
    /// Forwards a box click to the callback given to Create, if there is one.
    /// </summary>
    private void OnClickBox()
    {
        if (onClickBox != null)
            onClickBox.Invoke();
    }

    private static void Init()
    {
        prefab = Resources.Load<SimpleNodeHelper>("WindowHelper/SimpleNode");
    }
}
