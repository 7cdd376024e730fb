/*
 * Small geometry helpers: a 2D segment intersection test, the squared distance from a point to a
 * segment, and the projection of a point onto a line.
 */
using Unity.Mathematics;
using UnityEngine;


internal static class VectorHelper {
    /// <summary>
    /// Solves for the parameters x and y along the two segments at their crossing and returns true
    /// only when both lie between 0 and 1, endpoints included. For parallel segments the
    /// determinant is zero, so x is infinite or NaN and the result is false.
    /// </summary>
    public static bool TestLines(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4) {
        var A1 = p2.x - p1.x;
        var A2 = p4.x - p3.x;
        var B1 = p2.y - p1.y;
        var B2 = p4.y - p3.y;

        var Det = B1 * A2 - A1 * B2;
        var x = ((p1.x - p3.x) * B2 + (p3.y - p1.y) * A2) / Det;

        if (float.IsInfinity(x)) {
            return false;
        }

        var y = ((p3.x - p1.x) * B1 + (p1.y - p3.y) * A1) / -Det;
        return x >= 0 && x <= 1 && y >= 0 && y <= 1;
    }
    
    // https://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
    public static float FindDistanceToSegment(
        Vector2 pt, Vector2 p1, Vector2 p2, out Vector2 closest) {
        // Returns the squared distance, not the distance. t is the projection of pt onto the
        // segment, and an endpoint is used when t falls below 0 or above 1. A zero-length segment
        // returns p1 as closest.
        var dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        if ((dx == 0) && (dy == 0)) {
            closest = p1;
            dx = pt.x - p1.x;
            dy = pt.y - p1.y;
            return dx * dx + dy * dy;
        }
     
        var t = ((pt.x - p1.x) * dx + (pt.y - p1.y) * dy) / (dx * dx + dy * dy);
        if (t < 0) {
            closest = new Vector2(p1.x, p1.y);
            dx = pt.x - p1.x;
            dy = pt.y - p1.y;
        }
        else if (t > 1) {
            closest = new Vector2(p2.x, p2.y);
            dx = pt.x - p2.x;
            dy = pt.y - p2.y;
        }
        else {
            closest = new Vector2(p1.x + t * dx, p1.y + t * dy);
            dx = pt.x - closest.x;
            dy = pt.y - closest.y;
        }
     
        return dx * dx + dy * dy;
    }

    public static Vector3 NearestPointOnLine(Vector3 linePnt, Vector3 lineDir, Vector3 pnt) {
        var lineDirNormalized = lineDir;                              //this needs to be a unit vector
        var v = pnt - linePnt;
        var d = math.dot(v, lineDirNormalized);
        return linePnt + lineDirNormalized * d;
    }
}
