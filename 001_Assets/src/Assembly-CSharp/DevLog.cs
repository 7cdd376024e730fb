using System;
using System.IO;
using UnityEngine;

// Testers' log of game events, written to DevLog.txt in the persistent data folder once activated.
public static class DevLog
{
    public static bool active = false;
    static string path;

    public static void Activate(string version)
    {
        path = Path.Combine(Application.persistentDataPath, "DevLog.txt");
        active = true;
        Log("DevLog activated, version " + version);
    }

    /// <summary>
    /// Does nothing until Activate sets the path. Each call writes a line with a local timestamp to
    /// the file straight away.
    /// </summary>
    public static void Log(string text)
    {
        if (!active)
            return;
        Debug.Log("DevLog: " + text);
        File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + "\n");
    }
}
