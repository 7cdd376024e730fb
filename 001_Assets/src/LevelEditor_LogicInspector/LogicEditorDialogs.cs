/*
 * Stores dialogue texts in a static dictionary keyed by integer ids parsed from strings, and
 * groups the logic graph's dialogue and quest-log actions by node group. Get, Set and Remove all
 * convert the id with int.Parse, so a non-numeric id throws a FormatException before the
 * dictionary is touched. LocalizationGroupParser walks the nodes reached by PathTracer and returns
 * one descriptor per group name, each listing distinct action objects.
 */
using System.Collections.Generic;

namespace LevelEditor
{
    public static class LogicEditorDialogs
    {
        public static readonly Dictionary<int, string> dialogs = new Dictionary<int, string>();

        public static string Get(string id)
        {
            var key = int.Parse(id);

            // A missing key gives an empty string instead of throwing.
            if (!dialogs.ContainsKey(key))
                return string.Empty;

            return dialogs[key];
        }

        public static void Set(string id, string text)
        {
            var key = int.Parse(id);

            // Adds a new key or overwrites the existing text, so a repeated id keeps only the last
            // text.
            if (dialogs.ContainsKey(key))
            {
                dialogs[key] = text;
                return;
            }

            dialogs.Add(key, text);
        }

        public static void Remove(string id)
        {
            var key = int.Parse(id);

            // Removing an absent id does nothing.
            if (dialogs.ContainsKey(key))
                dialogs.Remove(key);
        }

        public static void Clear()
        {
            dialogs.Clear();
        }
    }

    public static class LocalizationGroupParser
    {
        public class Descriptor
        {
            public string name;
            public List<ILogicIdentifiable> ids = new();

            public Descriptor(string name)
            {
                this.name = name;
            }

            public Descriptor(string name, ILogicIdentifiable id)
            {
                this.name = name;
                this.ids.Add(id);
            }
        }

        public static List<Descriptor> Get()
        {
            // The "Unassigned" descriptor comes first and collects actions whose node has no
            // group; it is dropped at the end if it stays empty.
            var ret = new List<Descriptor>
            {
                new Descriptor("Unassigned")
            };

            PathTracer.Traverse(LogicEditorManager.GetNodes(), (Node node, int _) =>
            {
                if (node.type != Node.Type.Action)
                    return;

                var actionNode = (ActionNode)node;

                // Only A_Dialoque and A_QuestLog_Add actions with a non-empty id are collected.
                if (actionNode.action is not A_Dialoque && actionNode.action is not A_QuestLog_Add)
                    return;

                ILogicIdentifiable innerIndentifiable = (ILogicIdentifiable)actionNode.action;

                if (string.IsNullOrEmpty(innerIndentifiable.GetID()))
                    return;

                bool exists = false;
                // Duplicates are found by reference across all descriptors. Setting i to ret.Count
                // ends the outer loop once a match is found.
                for (int i = 0; i < ret.Count; i++)
                {
                    for (int j = 0; j < ret[i].ids.Count; j++)
                    {
                        if (ret[i].ids[j] == innerIndentifiable)
                        {
                            exists = true;
                            i = ret.Count;
                            break;
                        }
                    }
                }

                if (exists)
                    return;

                // Groups are matched by name, so a node group literally named "Unassigned" shares
                // a descriptor with ungrouped actions.
                var groupName = actionNode.logicNode.nodeGroup?.groupName ?? "Unassigned";

                bool found = false;
                for (int i = 0; i < ret.Count; i++)
                {
                    if (ret[i].name == groupName)
                    {
                        ret[i].ids.Add(innerIndentifiable);
                        found = true;
                        break;
                    }
                }

                if (!found)
                    ret.Add(new Descriptor(groupName, innerIndentifiable));
            });

            if (ret[0].ids.Count == 0)
                ret.RemoveAt(0);

            return ret;
        }
    }
}
