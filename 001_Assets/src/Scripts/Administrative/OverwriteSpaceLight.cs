/*
 * Sets the global shader color _lightAmbientBottom to a tint chosen by a space location's icon,
 * with icons that share a look sharing one case. An icon with no case leaves the global value as
 * it was, since the switch has no default branch.
 */
using UnityEngine;

public class OverwriteSpaceLight : MonoBehaviour {

    /// <summary>
    /// The value is global, so every shader that reads this property sees it until the next call
    /// changes it.
    /// </summary>
    public static void SetIcon(eSpaceLocationIcon icon)
    {
        switch (icon)
        {
        //earthlike
        case eSpaceLocationIcon.earth:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.0f,0.1f,0.1f));
            break;

        //iceball - frost
        case eSpaceLocationIcon.europa:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.1f,0.1f,0.1f));
            break;

        //sulfur
        case eSpaceLocationIcon.io:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.22f,0.2f,0.1f));
            break;

        //ice
        case eSpaceLocationIcon.titan:
        // These three icons fall through to one shared tint, as do neptune and giant_blue below.
        case eSpaceLocationIcon.uran:
        case eSpaceLocationIcon.giant_cyan:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.0f,0.15f,0.1f));
            break;

        //iceblue
        case eSpaceLocationIcon.neptune:
        case eSpaceLocationIcon.giant_blue:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.0f,0.1f,0.3f));
            break;

        //yellow
        case eSpaceLocationIcon.giant_orange:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.2f,0.1f, 0.0f));
            break;

        //red
        case eSpaceLocationIcon.giant_red:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.3f,0.0f, 0.0f));
            break;

        //saturn
        case eSpaceLocationIcon.giant_violet:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.2f,0.0f,0.2f));
            break;

        //jupiter
        case eSpaceLocationIcon.giant_green:
            Shader.SetGlobalColor("_lightAmbientBottom", new Color(0.0f,0.2f,0.0f));
            break;
        }
    }
}
