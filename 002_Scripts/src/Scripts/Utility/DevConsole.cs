using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton console that shows log lines in a UI Text and can also pass them to the Unity log. It
/// survives scene loads, and any later copy destroys itself in Awake.
/// </summary>
public class DevConsole : MonoBehaviour
{
  //
  // This script can be used to debug-output into a UI (Text) element like an early version of Android Studio's console
  //

  public Text textUI;

  public bool outputToGUI = true;
  public bool outputToDebugLog = true;

  public string[] filterLogPrefixes;

  /// <summary>
  /// Set by the first instance to wake and cleared in OnDestroy. The static methods check it, so
  /// they are safe to call before any console exists.
  /// </summary>
  protected static DevConsole instance = null;
  /// <summary>
  /// Holds messages logged while no instance exists. They are shown in Start, or sent ahead of the
  /// next message that arrives once an instance exists.
  /// </summary>
  protected static string startText = "";

  protected bool textScaleUpdated = false;
  const float fontSizeMM = 2.5f;

  //Awake is always called before any Start functions
  void Awake()
  {
    //Check if instance already exists
    if (instance == null)
    {
      //if not, set instance to this
      instance = this;

      //this game object should not get destroyed if we change scenes
      DontDestroyOnLoad(gameObject);
    }

    //If instance already exists:
    else
    {
      //Then destroy this. This enforces our singleton pattern, meaning there will only ever be one instance of DevConsole.
      Destroy(gameObject);
    }
  }

  // Start is called before the first frame update
  void Start()
  {
    UpdateTextScale();

    // The buffer is emptied only when there is a Text to show it in. Otherwise it stays for a
    // later flush.
    if (textUI && startText.Length > 0)
    {
      textUI.text = startText;
      startText = "";

      ClipText();
    }
  }


  // Update is called once per frame
  void Update()
  {

  }

  void OnDestroy()
  {
    if (instance == this)
      instance = null;
  }

  public static bool IsLogging()
  {
    return (instance != null) ? true : false;
  }

  public static void Log(string log)
  {
    if (!instance)
    {
      // Adds a newline so buffered messages stay one per line, e.g. "a" then "b" becomes "a\nb\n".
      startText += log;
      if (log.Length > 0 && log[log.Length - 1] != '\n')
        startText += "\n";
    }
    else
    {
      // While the console object is inactive, messages are dropped and the buffer is not flushed.
      if (!instance.gameObject.activeSelf)
        return;

      // Flushing the buffer first keeps the messages in the order they were logged.
      if (startText.Length > 0)
      {
        instance.LogInternal(startText);
        startText = "";
      }
      instance.LogInternal(log);
    }
  }

  /// <summary>
  /// Drops buffered text even when no instance exists.
  /// </summary>
  public static void Clear()
  {
    startText = "";
    if (!instance || !instance.gameObject.activeSelf)
      return;

    instance.ClearInternal();
  }

  private void LogInternal(string log)
  {
    // An empty filter list lets every message through. Otherwise a message must start with one of
    // the prefixes, ignoring case, e.g. prefix "net" passes "NET: up".
    if (filterLogPrefixes.Length > 0)
    {
      int i;
      for (i = 0; i < filterLogPrefixes.Length; i++)
      {
        if (log.Length < filterLogPrefixes[i].Length)
          continue;
        if (string.Compare(log.Substring(0, filterLogPrefixes[i].Length).ToLower(), filterLogPrefixes[i].ToLower()) == 0)
          break;
      }
      // Reaching the end of the loop means no prefix matched.
      if (i >= filterLogPrefixes.Length)
        return;
    }

    if (outputToDebugLog)
      Debug.Log(log);

    if (outputToGUI)
    {
      //Break lines that use more than screen width with newline
      log = BreakLogMsgToScreenWidth(log, false);

      textUI.text += log;
      if (log.Length > 0 && log[log.Length - 1] != '\n')
        textUI.text += "\n";

      //Clip the lines if outside of screen
      ClipText();
    }
  }

  private void ClipText()
  {
    // Drops the oldest lines from the top until the scaled text height fits the screen. It stops
    // when no newline is left, so a single tall line stays.
    while (
      textUI.text.Length > 0 &&
      textUI.preferredHeight * textUI.gameObject.transform.parent.transform.localScale.y > Screen.height)
    {
      int newline = textUI.text.IndexOf('\n');
      if (newline < 0)
        break;
      textUI.text = textUI.text.Substring(newline + 1);
    }
  }

  protected string BreakLogMsgToScreenWidth(string msg, bool recurrent)
  {
    // Only the outermost call saves and restores the Text's active state and content. Recursive
    // calls work on the text the outer call already replaced.
    bool selfActive = false;
    string curText = "";
    if (!recurrent)
    {
      selfActive = textUI.gameObject.activeSelf;
      if (!selfActive)
        textUI.gameObject.SetActive(true);

      curText = textUI.text;
    }

    // The message is measured by writing it into the Text and reading preferredWidth.
    textUI.text = msg;
    int index = msg.Length - 1;

    string remainder = "";
    // Cuts whole words off the end at spaces until the rest fits. The decrement makes the next
    // search start before the space just cut.
    while (textUI.preferredWidth * textUI.gameObject.transform.parent.transform.localScale.x > Screen.width && index > 0)
    {
      index = msg.LastIndexOf(' ', index);
      if (index < 0)
        break;

      remainder = msg.Substring(index) + remainder;
      msg = msg.Substring(0, index);
      index--;
      textUI.text = msg;
    }

      // If the cut left nothing, the whole message is kept as one line. Recursing on the same
      // remainder would never shrink it.
      if (msg.Length == 0 && remainder.Length > 0)
    {
      msg = remainder;
      remainder = "";
    }

    // The overflow is wrapped the same way and joined after a newline, keeping its leading space.
    if (remainder.Length > 0)
    {
      remainder = BreakLogMsgToScreenWidth(remainder, true);
      msg = msg + "\n" + remainder;
    }

    if (!recurrent)
    {
      if (!selfActive)
        textUI.gameObject.SetActive(false);

      textUI.text = curText;
    }

    return msg;
  }

  private void ClearInternal()
  {
    textUI.text = "";
  }

  void UpdateTextScale()
  {
    // One-shot guard; only the first call sets the flag.
    if (textScaleUpdated)
      return;

    textScaleUpdated = true;
  }
}
