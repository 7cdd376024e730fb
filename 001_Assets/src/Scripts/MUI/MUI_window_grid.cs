/*
 * Editor guide lines for laying out a window. In the scene view, each configured line is drawn
 * inside the parent's scaled bounds and its position is written out as text, and an optional
 * alignObject is snapped onto the line once. At play start the component removes itself.
 */
using UnityEngine;
using System.Globalization;

public class MUI_window_grid : MonoBehaviour 
{
    public MUI_window_grid_line[] lines; //each MUI_window_grid_line defines a line

	public string linesName = "";
    public bool    draw = true;
	
    void Start() { 
        // Destroys only this component, not its object.
        Destroy(this);
    }

    void OnDrawGizmos() 
    {
        if (!draw)
            return;

        if (transform.parent == null)
            return;

        if (lines == null)
            return;

        for (int i = 0; i < lines.Length; ++i) {
            MUI_window_grid_line line = lines[i];
            // A color with all four channels at zero counts as unset and is drawn white.
            if (line.color.a == 0 && line.color.r == 0 && line.color.g == 0 && line.color.b == 0) //no color specified
                line.color = Color.white;

            // Lines are laid out around the parent's world position, with width and height taken
            // as MUI_ClippedScroll.Scale times the parent's local scale, and z is offset by -0.5.
            Vector3 cen = transform.parent.position;
            Vector2 v   = MUI_ClippedScroll.Scale(transform.parent.gameObject, false);
            float x     = v.x * transform.parent.localScale.x;
            float y     = v.y * transform.parent.localScale.y;
            cen.z -= 0.5f;

            Vector3 p1 = cen;
            Vector3 p2 = cen;
            float mar;
            // margin is measured inward from the chosen edge, scaled by v. The two center cases
            // offset from the middle, with a positive margin moving right or down. For example,
            // left with center x 0, width 4, v.x 1 and margin 0.5 puts the line at x = -1.5.
            switch (line.alignTo)
            {
                case MUI_window_grid_line.eAlign.center_vertical:
                    p1.x = p2.x = cen.x + (line.margin * v.x);
                    p1.y = cen.y - y / 2;
                    p2.y = cen.y + y / 2;

                    // The text uses the parent's local units without the v factor, for example
                    // local x 1 and margin 0.25 give "X = 1.250"; the invariant culture keeps a
                    // dot as the decimal separator.
                    line.pos = "X = " + (transform.parent.localPosition.x + line.margin).ToString("0.000", CultureInfo.InvariantCulture);
                    break;

                case MUI_window_grid_line.eAlign.center_horizontal:
                    p1.y = p2.y = cen.y + (-line.margin * v.y);
                    p1.x = cen.x - x / 2;
                    p2.x = cen.x + x / 2;

                    line.pos = "Y = " + (transform.parent.localPosition.y + -line.margin).ToString("0.000", CultureInfo.InvariantCulture);
                    break;

                case MUI_window_grid_line.eAlign.left:
                    mar = line.margin * v.x;
                    p2.x = p1.x = cen.x - x / 2 + mar;
                    p1.y = cen.y - y / 2;
                    p2.y = cen.y + y / 2;

                    line.pos = "X = " + (transform.parent.localPosition.x - transform.parent.localScale.x / 2 + line.margin).ToString("0.000", CultureInfo.InvariantCulture);
                    break;

                case MUI_window_grid_line.eAlign.right:
                    mar = -line.margin * v.x;
                    p2.x = p1.x = cen.x + x / 2 + mar;
                    p1.y = cen.y - y / 2;
                    p2.y = cen.y + y / 2;

                    line.pos = "X = " + (transform.parent.localPosition.x + transform.parent.localScale.x / 2 + -line.margin).ToString("0.000", CultureInfo.InvariantCulture);
                    break;

                case MUI_window_grid_line.eAlign.top:
                    mar = -line.margin * v.y;
                    p2.y = p1.y = cen.y + y / 2 + mar;
                    p1.x = cen.x - x / 2;
                    p2.x = cen.x + x / 2;

                    line.pos = "Y = " + (transform.parent.localPosition.y + transform.parent.localScale.y / 2 + -line.margin).ToString("0.000", CultureInfo.InvariantCulture);
                    break;

                case MUI_window_grid_line.eAlign.bottom:
                    mar = line.margin * v.y;
                    p2.y = p1.y = cen.y - y / 2 + mar;
                    p1.x = cen.x - x / 2;
                    p2.x = cen.x + x / 2;

                    line.pos = "Y = " + (transform.parent.localPosition.y - transform.parent.localScale.y / 2 + line.margin).ToString("0.000", CultureInfo.InvariantCulture);
                    break;

                // An unknown alignment leaves both ends at the center, so the line has zero
                // length.
                default:
                    break;
            }
     
            // Moves the align object onto the line along one axis: a vertical line (equal x ends)
            // sets its x, otherwise its y. The reference is then cleared so the snap happens only
            // once.
            if (line.alignObject != null) 
            {
                Vector3 pp = line.alignObject.transform.position;
                if (p1.x == p2.x)
                    pp.x = p1.x;
                else 
                    pp.y = p1.y;
                line.alignObject.transform.position   = pp;
                // Flags the move so code that checks hasChanged sees it.
                line.alignObject.transform.hasChanged = true;
                line.alignObject = null;
            }

            Gizmos.color = line.color;
            Gizmos.DrawLine(p1, p2);
        }
    }
}
