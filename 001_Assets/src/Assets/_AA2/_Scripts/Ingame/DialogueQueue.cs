/*
 * Defers Dialogue.Show calls made while a dialogue is open. Add stores text and callback in two
 * parallel static lists, and Update shows the oldest pair when no dialogue is visible. If no queue
 * object exists, Add creates one that persists across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogueQueue : MonoBehaviour
{
    static List<string> queue;
    static List<Action<bool>> queueC;
    static DialogueQueue instance;

    private void Awake()
    {
        instance = this;
    }

    public static void Add(string s, Action<bool> c)
    {
        if (instance == null)
            CreateInstance();

        if (queue == null)
            queue = new List<string>();
        if (queueC == null)
            queueC = new List<Action<bool>>();

        queue.Add(s);
        queueC.Add(c);
    }

    //! create a new gameobject, add a new "DialogueQueue" component to it, set name, instance = component
    static void CreateInstance()
    {
        var obj = new GameObject();
        obj.AddComponent<DialogueQueue>();
        obj.name = "DialogueQueue";
        DontDestroyOnLoad(obj);
    }

    private void Update()
    {
        if (queue == null)
            return;
        if (queue.Count < 1)
            return;
        if (Dialogue.IsVisible())
            return;

        var s = queue[0];
        var c = queueC[0];
        // Both lists are shortened together so indices stay aligned.
        queue.RemoveAt(0);
        queueC.RemoveAt(0);

        Dialogue.Show(s, c);
    }
}
