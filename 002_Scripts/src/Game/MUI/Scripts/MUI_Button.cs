using UnityEngine;

// Marks a MUI collider that only blocks: MUI_Input neither presses nor clicks it.
public class MUI_Button : MonoBehaviour
{
}
