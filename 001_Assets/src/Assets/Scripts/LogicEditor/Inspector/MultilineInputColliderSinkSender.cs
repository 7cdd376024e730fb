using UnityEngine;

/*
One page of a MultilineInputColliderSink: holds the page's text and shows it in the page's input field;
an edit of the field is passed on to the sink.
*/
public class MultilineInputColliderSinkSender : MonoBehaviour
{
    public MultilineInputColliderSink sink;
    public int order;
    public MUI_MultilineInputText input;

    string text = "";

    void Awake()
    {
        if (input == null)
            input = GetComponent<MUI_MultilineInputText>();
        if (input != null)
            input.textChanged += OnInputChanged;
    }

    void OnInputChanged(string newText)
    {
        text = newText;
        if (sink != null)
            sink.PageChanged(this);
    }

    public string GetText()
    {
        return text;
    }

    public void SetText(string newText)
    {
        text = newText;
        if (input != null)
            input.SetText(newText);
    }
}
