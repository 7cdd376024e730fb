/*
 * Forwards its configured NodeOpenAction to LogicEditorManager.ProcessNodeAction when Click is
 * called.
 */
using UnityEngine;

namespace LevelEditor
{
    internal class LogicEditorNodePopup : MonoBehaviour
    {
        [SerializeField] private LogicEditorManager.NodeOpenAction action;
        
        internal void Click()
        {
            LogicEditorManager.ProcessNodeAction(action);
        }
    }
}
