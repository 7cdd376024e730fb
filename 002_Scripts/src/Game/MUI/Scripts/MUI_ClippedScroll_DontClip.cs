/*
 * Adds no fields or methods, so attaching it only tags the object.
 */
using UnityEngine;

public class MUI_ClippedScroll_DontClip : MonoBehaviour
{
}
