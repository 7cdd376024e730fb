/*
 * Shows a warning icon for a path validation result. The first Set validates the path from the
 * current node to the node of the given action. The second Set picks the icon mesh by flag, and
 * hides the object when the result is None or OK.
 */
using UnityEngine;

namespace LevelEditor
{
    public class LogicEditorValidationInfo : MonoBehaviour
    {
        [SerializeField] private MeshFilter meshFilter;

        public void Set(ILogicIdentifiable inTermsOf)
        {
            // Assumes the identifiable is a LogicAction; any other type throws
            // InvalidCastException.
            LogicEditorNode node = ((LogicAction)inTermsOf).Node;
            Set(PathValidator.Validate(LogicEditorManager.CurrentNode.node, node.node));
        }

        public void Set(PathValidator.Attribute attribute)
        {
            if (attribute.HasFlag(PathValidator.Attribute.Disposed))
            {
                meshFilter.sharedMesh = IconAtlas.GetMesh(PathValidator.Attribute.Disposed);
            }

            // Checked after Disposed, so when both flags are set the MissingContent icon wins.
            if (attribute.HasFlag(PathValidator.Attribute.MissingContent))
            {
                meshFilter.sharedMesh = IconAtlas.GetMesh(PathValidator.Attribute.MissingContent);
            }
            
            // Exact comparison: any other value shows the object, keeping the previous mesh when
            // neither icon flag is set.
            if (attribute == PathValidator.Attribute.None || attribute == PathValidator.Attribute.OK)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
        }
    }
}
