/*
 * Turns a row of Transforms into a flat chain of cubic Bezier segments on the XZ plane and answers
 * point, velocity, direction and right-vector queries for each segment. CalculateSpline must run
 * first, because every query reads the pos, dir and par arrays it fills. Segment i runs from
 * pos[i] to pos[i+1], with handles laid along dir at both ends, and t is clamped to 0..1.
 */
using UnityEngine;

/**
 * Kod implementuje krzywą Beziera złożoną z segmentów między punktami `Transform`.
 * Komponent oblicza punkty krzywej, prędkość (pochodną) oraz kierunek i prawą orientację
 * w danym punkcie segmentu. Wykorzystuje algorytmy wektorowe do wyznaczania wektorów
 * kierunkowych. Dodatkowo, możliwe jest wyprostowanie segmentu (most) łączącego dwa punkty.
 */

public class SplineCurve : MonoBehaviour {
    public Vector3[] pos;
    public Vector3[] dir;
    /// <summary>
    /// Per point, x is the segment length divided by 57 + length/23 (230 units gives 230/67 ≈ 3.4),
    /// and y is the handle length, a third of the chord.
    /// </summary>
    public Vector2[] par;

    public int SegmentsNum() {
        return pos.Length - 1;
    }

    public int SectorsNum() {
        int n = 0;
        // The last entry is skipped because it only copies the one before it, and the sum is
        // truncated to int after each addition.
        for (int i = 0; i < par.Length - 1; i++) {
            n = (int)(n + par[i].x);
        }
        return n;
    }

    public int Sectors(int i) {
        return (int)par[i].x;
    }

    public void CalculateSpline(Transform[] point) {
        pos = new Vector3[point.Length];
        dir = new Vector3[point.Length];
        par = new Vector2[point.Length];

        int i = 0;

        for (i = 0; i < point.Length; i++) {
            pos[i] = point[i].position;
            // Heights are dropped so the curve and the Rotate90 helpers work in the XZ plane.
            pos[i].y = 0;
        }
        for (i = 0; i < point.Length; i++) {
            dir[i] = GetForwardControlPointDir(i);
        }
        for (i = 0; i < point.Length - 1; i++) {
            float beginSize = (pos[i] - pos[i + 1]).magnitude;
            float sectors = 57f + beginSize / 23;
            par[i] = new Vector2(beginSize / sectors, beginSize / 3);
        }
        // After the loop, i equals the last index, so the final point reuses the previous
        // segment's values; this needs at least two points.
        par[i] = par[i - 1];
    }

    public void MakeBridge(int i) {
        // Pointing both ends along the chord puts all four Bezier points on one line, which makes
        // segment i straight.
        dir[i] = (pos[i + 1] - pos[i]).normalized;
        dir[i + 1] = dir[i];
    }

    static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
        t = Mathf.Clamp01(t);
        float ot = 1f - t;
        return ot * ot * ot * p0 + 3f * ot * ot * t * p1 + 3f * ot * t * t * p2 + t * t * t * p3;
    }

    static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
        t = Mathf.Clamp01(t);
        return 3f * (1f - t) * (1f - t) * (p1 - p0) + 6f * (1f - t) * t * (p2 - p1) + 3f * t * t * (p3 - p2);
    }

    Vector3 GetForwardControlPointDir(int i) {
        i = Mathf.Clamp(i, 0, pos.Length - 1);
        if (i == 0) {
            return (pos[1] - pos[0]).normalized;
        }
        else if (i == pos.Length - 1) {
            return (pos[i] - pos[i - 1]).normalized;
        }

        Vector3 a = (pos[i + 1] - pos[i]).normalized;
        Vector3 b = (pos[i - 1] - pos[i]).normalized;

        // The next edge is turned left and the previous edge right; summing them and turning back
        // gives a tangent that bisects the corner. For points on a straight +X line, both edges
        // turn to (0,0,1), and the result is (1,0,0).
        a = Rotate90L(a);
        b = Rotate90R(b);
        return Rotate90R((a + b).normalized);
    }

    public Vector3 Rotate90R(Vector3 v) {
        float f = v.x;
        v.x = v.z;
        v.z = -f;
        return v;
    }

    public Vector3 Rotate90L(Vector3 v) {
        float f = v.x;
        v.x = -v.z;
        v.z = f;
        return v;
    }

    public Vector3 GetPoint(int i, float t) {
        return GetPoint(pos[i], pos[i] + dir[i] * par[i].y, pos[i + 1] - dir[i + 1] * par[i].y, pos[i + 1], t);
    }

    public Vector3 GetVelocity(int i, float t) {
        return GetFirstDerivative(pos[i], pos[i] + dir[i] * par[i].y, pos[i + 1] - dir[i + 1] * par[i].y, pos[i + 1], t);
    }

    public Vector3 GetDirection(int i, float t) {
        return GetVelocity(i, t).normalized;
    }

    public Vector3 GetRight(int i, float t) {
        return Rotate90R(GetVelocity(i, t).normalized);
    }
}
