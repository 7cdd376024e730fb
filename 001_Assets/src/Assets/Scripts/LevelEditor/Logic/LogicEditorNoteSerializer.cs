/*
 * Joins the save strings of all note nodes with '@', and Load splits them back out, creating one
 * note per entry.
 */
namespace LevelEditor
{
    public static class LogicEditorNoteSerializer
    {
        public static string GetSave()
        {
            string res = "";
            foreach (LogicEditorNoteNode node in LogicEditorManager.GetItems<LogicEditorNoteNode>())
            {
                res += node.GetSave() + "@";
            }

            if (res.Length > 0)
            {
                // Removes the trailing '@': two notes give "A@B" rather than "A@B@", and no notes
                // give an empty string.
                res = res.Substring(0, res.Length -1);
            }

            return res;
        }

        public static void Load(string save)
        {
	        if (string.IsNullOrEmpty(save))
	        {
		        return;
	        }
	        
	        string[] nodes = save.Split('@');
	        for (int i = 0; i < nodes.Length; i++)
	        {
		        // Each note is created at the origin, then its Load moves it to the saved
		        // position.
		        LogicEditorManager.CreateEditorNote(UnityEngine.Vector3.zero).Load(nodes[i]);
	        }
        }
    }
}
