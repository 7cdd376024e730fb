/*
 * Asset type holding an array of material groups, creatable in the editor from the MUI menu.
 */
using UnityEngine;
using UI;

[CreateAssetMenu(fileName = "Material Behaviour", menuName = "MUI/Material behaviour")]
public class UIMaterialInteractionBehaviour : ScriptableObject
{
    public MaterialGroup[] groups;
}
