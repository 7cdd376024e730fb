/*
 * Closes every open inspector and clears the node popup when Click runs.
 */
using UnityEngine;

namespace LevelEditor
{
    public class LevelEditorInspectorHide : MonoBehaviour
    {
        private void Click()
        {
            LevelEditorInspector.HideAll();
            LogicEditorManager.UpdateNodePopup(null);
        }
    }
}
