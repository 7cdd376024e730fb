/*
 * Static wrappers returning Unity's current Screen.width and Screen.height pixel sizes unchanged.
 */
using UnityEngine;

public class MUI_Screen
{
    public static int width
    {
        get
        {
            return Screen.width;
        }
    }
    public static int height
    {
        get
        {
            return Screen.height;
        }
    }
}
