using UnityEngine;

namespace LevelEditor
{
/// <summary>
/// Holds only the scroll reference assigned in the editor.
/// </summary>
internal class LevelEditorProjectReorder : Window
{
    // Set from editor
    [SerializeField]
    /* private */ MUI_ClippedScroll scroll;
}
}
