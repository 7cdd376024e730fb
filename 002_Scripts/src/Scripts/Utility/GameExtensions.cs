/*
 * Shared static helpers: rounding and formatting numbers, sizing camera frustums, wrapping
 * coordinates, smoothing angles per axis, intersecting rays with planes, mapping view angles onto
 * a box's surface, normalising an object's renderer bounds for preview, extracting digits, and
 * bilinear sampling of flat grids stored row by row. No mutable state is kept; the only shared
 * field is the read-only suffix table used by AbbreviateNumber. The three grid samplers each
 * gather four neighbouring cells and hand them to Blerp, and the overloads for strings, vectors
 * and float2 delegate to their scalar versions.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Linq;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Collections;
using Unity.Mathematics;
using System.Globalization;

public static class GameExtensions
{
  #region Numeric
  /// <summary>
  /// Truncates toward zero, then keeps the leading digit plus the nearest quarter of its power of
  /// ten. Example: 3460.7 gives integer 3460, exponent 1000, normalized 3.46, frac 0.46 snapped to
  /// 0.5, result 3000 + 500 = 3500.
  /// </summary>
  public static int PrettyRound(this float num)
  {
    int integer = (int)num;
    int exponent = (int)math.pow(10, (int)math.log10(integer));
    float normalized = integer / (float)exponent;
    float frac = math.frac(normalized);
    integer = (int)normalized;

    // Fractions snap to the nearest quarter; 0.875 and above becomes 1.0 and carries into the next
    // leading digit, e.g. 1900 gives 1000 + 1000 = 2000.
    if (frac < 0.125f) //0.0f
      frac = 0.0f;
    else if (frac >= 0.125f && frac < 0.375f) //0.25
      frac = 0.25f;
    else if (frac >= 0.375f && frac < 0.625f) //0.5
      frac = 0.5f;
    else if (frac >= 0.625f && frac < 0.875f) //0.75
      frac = 0.75f;
    else
      frac = 1.0f;
    return integer * exponent + (int)(exponent * frac);
  }

  /// <summary>
  /// Formats the decimal text of i with the delimiter every three digits from the right.
  /// </summary>
  public static string ToNumberFormat(this int i, string delimiter = ".")
  {
    return ToNumberFormat(i.ToString(), delimiter);
  }

  /// <summary>
  /// Works on raw character positions, so the string should hold only digits. Example: "1234567"
  /// has len 7 and n = ceil(7/3) - 1 = 2; inserting at 4 and then at 1 gives "1.234.567". Inserting
  /// from the right first keeps the left positions valid, because each insert only shifts
  /// characters after it.
  /// </summary>
  public static string ToNumberFormat(this string str, string delimiter = ".")
  {
    int len = str.Length;
    if (len < 4)
      return str;
    int n = Mathf.CeilToInt((float)len / 3) - 1;
    string res = str;
    for (int i = 1; i <= n; i++)
    {
      res = res.Insert(len - (3 * i), delimiter);
    }
    return res;
  }

  /// <summary>
  /// Suffix for each thousands tier; index 0 is reached only through a negative offsetUnit, since
  /// tier 0 returns early.
  /// </summary>
  static readonly char[] SYMBOLS = { ' ', 'k', 'M', 'G' };

  /// <summary>
  /// Divides by 1000 per tier and appends SYMBOLS[tier + offsetUnit], which must stay within 0 to
  /// 3. Example: 1,234,567 has log10 ≈ 6.09, giving tier 2, scale 1e6, text "1.23" with two
  /// decimals and suffix 'M', so the result is "1.23M". Zero, negatives and values under 1000 come
  /// back unformatted. offsetUnit shifts the suffix without changing the scale.
  /// </summary>
  public static string AbbreviateNumber(int number, int decimals = 2, int offsetUnit = 0)
  {
    if (number <= 0)
      return number.ToString();
    int tier = (int)(Mathf.Log10(number) / 3) | 0;

    if (tier == 0)
      return number.ToString();
    char suffix = SYMBOLS[tier + offsetUnit];
    float scale = Mathf.Pow(10, tier * 3);
    string scaledNum = (number / scale).ToString("N" + decimals.ToString());
    return scaledNum + suffix;
  }

  /// <summary>
  /// Null or empty input yields an empty string; only the first character changes, and it is
  /// uppercased using the current culture.
  /// </summary>
  public static string UppercaseFirst(this string s)
  {
    // Check for empty string.
    if (string.IsNullOrEmpty(s))
      return string.Empty;
    // Return char and concat substring.
    char[] a = s.ToCharArray();
    a[0] = char.ToUpper(a[0]);
    return new string(a);
  }
  #endregion

  #region Vector
  /// <summary>
  /// The true argument includes inactive children, and the object's own Transform is part of the
  /// result, so the root is relabelled too.
  /// </summary>
  public static void SetLayerRecursively(this GameObject go, int layerNumber)
  {
    foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
    {
      trans.gameObject.layer = layerNumber;
    }
  }

  /// <summary>
  /// Returns the view width and height at distance dist. The orthographic branch ignores dist and
  /// takes its aspect from MUI_Screen. The perspective branch uses 2·dist·tan(fov/2): a 60° view at
  /// distance 10 gives height ≈ 11.55 and width = height × cam.aspect.
  /// </summary>
  public static Vector2 GetCameraFrustrumSizeAt(this Camera cam, float dist)
  {
    float height, width;
    if (cam.orthographic)
    {
      height = 2.0f * cam.orthographicSize;
      width = height * MUI_Screen.width / MUI_Screen.height;
    }
    else
    {
      height = 2.0f * dist * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
      width = height * cam.aspect;
    }
    return new Vector2(width, height);
  }
  /// <summary>
  /// Inverse of the perspective branch above: the vertical FOV in degrees that gives frustum height
  /// frustrum.y at dist. Orthographic cameras return 0.
  /// </summary>
  public static float GetCameraFOVOfFrustumAt(Camera cam, Vector2 frustrum, float dist)
  {
    if (cam.orthographic)
      return 0f;
    else
      return Mathf.Atan2(frustrum.y * 0.5f, dist) * Mathf.Rad2Deg * 2f;
  }

  /// <summary>
  /// Steps by 2·max until the value lies in [-max, max]. With max 1, 2.5 becomes 0.5 and -1.5
  /// becomes 0.5. The loop count grows with the distance from the range, and max must be positive
  /// for the loops to end.
  /// </summary>
  public static float Unwrap(float uv, float max = 1f)
  {
    while (uv > max)
      uv -= max * 2;
    while (uv < -max)
      uv += max * 2;
    return uv;
  }

  public static double Unwrap(double uv, float max = 1f)
  {
    while (uv > max)
      uv -= max * 2;
    while (uv < -max)
      uv += max * 2;
    return uv;
  }

  /// <summary>
  /// With absolute set, negative components gain +max, so [-max, 0) moves into [0, max); with max
  /// 1, -0.25 becomes 0.75.
  /// </summary>
  public static float2 Unwrap(float2 uv, float max = 1f, bool absolute = false)
  {
    uv.x = Unwrap(uv.x, max);
    uv.y = Unwrap(uv.y, max);

    if (absolute)
    {
      if (uv.x < 0)
        uv.x += max;
      if (uv.y < 0)
        uv.y += max;
    }
    return uv;
  }

  /// <summary>
  /// Exponential curve that is about 0.000725 at n = 0 and about 1.0 at n = 1, since e^7.22942 ≈
  /// 1379.5.
  /// </summary>
  public static float Exp01(float n)
  {
    return 0.000724862f * math.exp(7.22942f * n);
  }
  #endregion

  #region Quaternion
  //https://forum.unity.com/threads/get-rotation-on-only-one-axis.842435/
  public static Quaternion GetXRotation(this Quaternion q)
  {
    // Keeps only the twist about X. n = atan2(x, w) is half that rotation angle, so (sin n, 0, 0,
    // cos n) is a unit quaternion about X with the same sign.
    float n = Mathf.Atan2(q.x, q.w);
    return new Quaternion(Mathf.Sin(n), 0f, 0f, Mathf.Cos(n));
  }
  /// <summary>
  /// Same twist extraction, about Y.
  /// </summary>
  public static Quaternion GetYRotation(this Quaternion q)
  {
    float n = Mathf.Atan2(q.y, q.w);
    return new Quaternion(0f, Mathf.Sin(n), 0f, Mathf.Cos(n));
  }

  /// <summary>
  /// Runs Mathf.SmoothDampAngle on each axis. currentVelocity is updated in place and must be kept
  /// between calls for the damping to carry over.
  /// </summary>
  public static Vector3 SmoothDampAngle(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
  {
    return new Vector3(Mathf.SmoothDampAngle(current.x, target.x, ref currentVelocity.x, smoothTime, maxSpeed, deltaTime),
    Mathf.SmoothDampAngle(current.y, target.y, ref currentVelocity.y, smoothTime, maxSpeed, deltaTime),
    Mathf.SmoothDampAngle(current.z, target.z, ref currentVelocity.z, smoothTime, maxSpeed, deltaTime)
    );
  }

  /// <summary>
  /// Mathf.LerpAngle on each axis, so every component goes the shorter way around 360°.
  /// </summary>
  public static Vector3 LerpAngle(Vector3 current, Vector3 target, float time)
  {
    return new Vector3(Mathf.LerpAngle(current.x, target.x, time),
    Mathf.LerpAngle(current.y, target.y, time),
    Mathf.LerpAngle(current.z, target.z, time)
    );
  }

  /// <summary>
  /// Ray–plane intersection: f = dot(center - from, n) / dot(dir, n) scales direction out from
  /// fromPoint to the plane. A direction parallel to the plane throws ArithmeticException, and a
  /// negative f lands behind fromPoint. Example: from the origin with dir (0,0,1) and a plane
  /// through (0,0,5) with normal (0,0,1), d = 1 and f = 5, giving (0,0,5).
  /// </summary>
  public static Vector3 PointOnPlaneDirection(float3 fromPoint, float3 direction, float3 planeCenter, float3 planeNormal)
  {
    float d = Vector3.Dot(direction, planeNormal);
    if (d == 0)
      throw new System.ArithmeticException("Parallel");
    float f = Vector3.Dot(planeCenter - fromPoint, planeNormal) / d;
    return fromPoint + f * direction;
  }
  #endregion
  #region Bounds

  /// <summary>
  /// Finds where a ray from the bounds centre along dir leaves the XY rectangle. adjacent is the y
  /// reached at x = extents.x; if it stays within the half-height the ray exits a side, otherwise
  /// the top or bottom. Example: extents (2,1) and dir (1,1) give adjacent 2 ≥ 1, so the exit is
  /// the top, at (1,1) plus the centre. When dir.x is 0, adjacent becomes infinite and the
  /// top/bottom branch gives x = 0.
  /// </summary>
  public static Vector2 ClampPoint2D(this Bounds bounds, Vector3 dir)
  {
    Vector2 point;
    float sign;

    Vector3 extents = bounds.extents;
    float adjacent = extents.x * dir.y / dir.x;

    if (math.abs(adjacent) < extents.y)
    {
      //Side
      sign = Mathf.Sign(dir.x);
      point = new Vector2(extents.x * sign,
        adjacent * sign
        );
    }
    else
    {
      //Top/Bottom
      sign = Mathf.Sign(dir.y);
      point = new Vector2(extents.y * dir.x / dir.y * sign,
        extents.y * sign
        );
    }
    point.x += bounds.center.x;
    point.y += bounds.center.y;

    return point;
  }

  /// <summary>
  /// Maps view angles in degrees (x pitch, y yaw) to a point on the surface of the box made from
  /// the extents plus offset, relative to its centre. The volume check runs before offset is added;
  /// a zero or negative volume returns Vector3.zero.
  /// </summary>
  public static Vector3 ClampPositionAtAngle(this Bounds bounds, Vector2 angles, Vector3 offset)
  {
    Vector3 position = Vector3.zero;

    Vector3 extents = bounds.extents;
    if (extents.x * extents.y * extents.z <= 0)
      return position;

    extents += offset;

    //Calculate the FOV of reaching inside of the boundaries
    float angleX = Mathf.Atan(extents.x / extents.z) * Mathf.Rad2Deg * 2;
    // angleX and angleZ are full angles, twice the atan of the half-extent ratios; a cube gives
    // 90° for each.
    float angleZ = Mathf.Atan(extents.z / extents.x) * Mathf.Rad2Deg * 2;

    int quadrant = 0;

    // Yaw picks the face. |y| < angleX is quadrant 1 (-z face), between angleX and angleZ is 2 (-x
    // face), beyond ±angleZ is 3 (+z face), and everything else is 4 (+x face), including yaw
    // exactly on a boundary.
    if (math.abs(angles.y) < angleX)
    {
      quadrant = 1;
    }
    else if (angles.y > angleX && angles.y < angleZ)
    {
      quadrant = 2;
    }
    else if (angles.y > angleZ || angles.y < -angleZ)
    {
      quadrant = 3;
    }
    else
    {
      quadrant = 4;
    }

    //Calculate the height based on the new quadrant
    float sign = 0;
    float angleY = 0;
    // The vertical threshold uses the depth of the face being viewed: z for the front and back
    // faces, x for the sides.
    if (quadrant == 1 || quadrant == 3)
    {
      angleY = Mathf.Atan(extents.y / extents.z) * Mathf.Rad2Deg * 2;
    }
    else
    {
      angleY = Mathf.Atan(extents.y / extents.x) * Mathf.Rad2Deg * 2;
    }

    // sign marks pitch beyond the face's vertical range; the Y lock below then pins the point to
    // the top (+1) or the bottom (-1).
    if (angles.x > angleY)
      sign = 1;
    else if (angles.x < -angleY)
      sign = -1;

    float lerp = 0;
    switch (quadrant)
    {
      /// 
      /// Looking at the lower left corner at the center of the backside of the wall from t=0 until t=1 means looking at the upper left corner at the center of the backside of the wall
      /// 
      case 1:
        // Each case turns an angle into 0..1 across its range and lerps along the face; Mathf.Lerp
        // clamps, so ratios outside that range stop at the edge. Here yaw 0 and pitch 0 both give
        // 0.5, so the point is the centre of the -z face.
        lerp = (angleX + angles.y) / (angleX * 2);
        position.x = -Mathf.Lerp(-extents.x, extents.x, lerp);
        lerp = (angleY + angles.x) / (angleY * 2);
        position.y = Mathf.Lerp(-extents.y, extents.y, lerp);
        position.z = -extents.z;
        break;
      case 2:
        lerp = (angles.y - angleX) / (angleZ - angleX);
        position.z = Mathf.Lerp(-extents.z, extents.z, lerp);
        lerp = (angleY + angles.x) / (angleY * 2);
        position.y = Mathf.Lerp(-extents.y, extents.y, lerp);
        position.x = -extents.x;
        break;
      case 3:
        // Measures from angleX using |yaw| and flips x by the sign of the yaw, so both halves of
        // the back face share one formula.
        if (angles.y > 0)
          lerp = (angles.y - angleX) / (angleZ * 2);
        else
          lerp = (-angles.y - angleX) / (angleZ * 2);
        position.x = -Mathf.Lerp(extents.x, -extents.x, lerp) * Mathf.Sign(angles.y);
        lerp = (angleY + angles.x) / (angleY * 2);
        position.y = Mathf.Lerp(-extents.y, extents.y, lerp);
        position.z = extents.z;
        break;
      case 4:
        lerp = (-angles.y - angleX) / (angleZ - angleX);
        position.z = Mathf.Lerp(-extents.z, extents.z, lerp);
        lerp = (angleY + angles.x) / (angleY * 2);
        position.y = Mathf.Lerp(-extents.y, extents.y, lerp);
        position.x = extents.x;
        break;
    }

    //Y lock
    if (sign != 0)
    {
      // Pulls x and z toward the centre as |pitch| rises from angleY to 90°, reaching 0 straight
      // up or down. With angleY 60 and pitch 75, lerp is 0.5.
      lerp = 1f - (math.abs(angles.x) - angleY) / (90f - angleY);
      position.x *= lerp;
      position.z *= lerp;
      position.y = extents.y * sign;
    }

    return position;
  }

  /// <summary>
  /// Resets the pose, recentres on the combined renderer bounds, scales the largest half-extent to
  /// 0.5 and places the object at z = 1, slightly lowered; it returns the scaled size. b starts as
  /// a zero-size box at the origin, so the origin always lies inside it. Renderers whose hideFlags
  /// are exactly NotEditable are skipped.
  /// </summary>
  public static Vector3 SetupObjectToRenderView(this GameObject go)
  {
    //Reset the transformation in the object
    go.transform.position = Vector3.zero;
    go.transform.eulerAngles = Vector3.zero;

    //Get the encapsulated bounds of all renderers in this bin
    Bounds b = new Bounds();
    foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
    {
      if (r.hideFlags != HideFlags.NotEditable)
        b.Encapsulate(r.bounds);
    }

    //Second reset
    go.transform.position = -b.center;

    //Normalize object scale with biggest entry
    float scaleRenderer = Mathf.Max(b.extents.x, b.extents.z);
    scaleRenderer = Mathf.Max(scaleRenderer, b.extents.y);
    if (scaleRenderer == 0)
      scaleRenderer = 1;
    // Example: a largest half-extent of 2 gives a scale of 0.25, so the widest axis spans 1 unit.
    scaleRenderer = 0.5f / scaleRenderer;

    //Normalize object position and scale, make it fit snuggly
    Vector3 lp = go.transform.localPosition * scaleRenderer;
    go.transform.localScale = new Vector3(
      scaleRenderer,
      scaleRenderer,
      scaleRenderer);
    // The centring offset is scaled together with the object. y then drops by at least 0.25, and
    // by more for flat objects: a scale of 0.25 with a y half-extent of 0.04 gives 0.25 / 0.2 =
    // 1.25.
    go.transform.localPosition = new Vector3(
      lp.x,
      lp.y - math.max(0.25f, scaleRenderer / math.sqrt(b.extents.y)),
      1f);

    // Example: bounds of 4×2×1 at scale 0.25 return (1, 0.5, 0.25).
    return (b.size * scaleRenderer);
  }

  /// <summary>
  /// Starts the box at the object's position and leaves the transform untouched, so that position
  /// is always inside the result.
  /// </summary>
  public static Bounds CalculateObjectBounds(this GameObject go)
  {
    Bounds b = new Bounds(go.transform.position, Vector3.zero);

    //Get the encapsulated bounds of all renderers in this bin
    foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
    {
      if (r.hideFlags != HideFlags.NotEditable)
        b.Encapsulate(r.bounds);
    }

    return b;
  }
  #endregion
  #region Transform
  public static void SetGlobalScale(this Transform transform, Vector3 globalScale)
  {
    transform.localScale = Vector3.one;
    // With localScale first set to one, lossyScale equals the parent's world scale, so dividing by
    // it gives the local scale that produces globalScale.
    transform.localScale = new Vector3(globalScale.x / transform.lossyScale.x, globalScale.y / transform.lossyScale.y,
        globalScale.z / transform.lossyScale.z);
  }
  #endregion

  #region System
  /// <summary>
  /// Drops the lowest digit positions, then keeps the next digits positions. Example: 123456 with
  /// digit 2 and digits 2 gives 1234 % 100 = 34. The powers are computed in float.
  /// </summary>
  public static int GetDigit(ulong number, int digit, int digits = 1)
  {
    return (int)(number / (ulong)Mathf.Pow(10, digit)) % (int)Mathf.Pow(10, digits);
  }
  /// <summary>
  /// Same as GetDigit with digits = 2.
  /// </summary>
  public static int GetTwoDigits(ulong number, int digit)
  {
    return (int)(number / (ulong)Mathf.Pow(10, digit)) % 100;
  }

  /// <summary>
  /// Truncates toward zero to a multiple of 10^digits; values below that power come back unchanged,
  /// including every negative value. Example: 12345 with digits 2 gives 123 × 100 = 12300, while 57
  /// stays 57.
  /// </summary>
  public static int RoundToDigit(int x, int digits)
  {
    float x2 = x;
    float digitIDENT = Mathf.Pow(10, digits);
    if (x < digitIDENT)
      return x;
    return (int)(x2 / digitIDENT) * (int)digitIDENT;
  }

  /// <summary>
  /// Scales, rounds and scales back in float: 3.14159 with 2 decimals becomes 314.159, then 314,
  /// then 3.14 as the nearest float.
  /// </summary>
  public static float RoundToDecimals(this float x, int decimals)
  {
    float ident = math.pow(10, decimals);
    return math.round(x * ident) / ident;
  }

  public static Vector2 RoundToDecimals(this Vector2 v, int decimals)
  {
    v.x = RoundToDecimals(v.x, decimals);
    v.y = RoundToDecimals(v.y, decimals);
    return v;
  }

  public static int ToInt(this bool b)
  {
    return b ? 1 : 0;
  }

  /// <summary>
  /// Every comma is read as a decimal point before parsing with the invariant culture, so "1,5" and
  /// "1.5" both give 1.5.
  /// </summary>
  public static float ParseFloat(this string s)
  {
    return float.Parse(s.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);
  }
  #endregion

  #region Math
  /// <summary>
  /// Samples a row-major grid, with index x + y·xLength, at fractional coordinates. Fractions are
  /// taken before wrapping, and only coordinates at or above the length are wrapped. The +1
  /// neighbours are clamped to the last row or column, so the far edge repeats. Example: x = 2.25
  /// and y = 0.5 blend cells 2 and 3 of rows 0 and 1 with tx 0.25 and ty 0.5.
  /// </summary>
  public static float GetBilinear(this NativeArray<float> array, float x, float y, int xLength, int yLength)
  {
    float fracx = x - (int)x;
    float fracy = y - (int)y;
    while (x >= xLength)
      x -= xLength;
    while (y >= yLength)
      y -= yLength;

    int x1y = math.min((int)y, yLength - 1) * xLength;
    int x2y = math.min((int)y + 1, yLength - 1) * xLength;
    int xx1 = math.min((int)x, xLength - 1);
    int xx2 = math.min((int)x + 1, xLength - 1);
    float p11 = array[xx1 + x1y];
    float p21 = array[xx2 + x1y];
    float p12 = array[xx1 + x2y];
    float p22 = array[xx2 + x2y];

    return Blerp(p11, p21, p12, p22, fracx, fracy);
  }

  /// <summary>
  /// Like GetBilinear, but first rewrites one corner so the four values lie on the plane of the
  /// triangle that holds the point. It returns that planar sample in x and the steepest edge,
  /// scaled by nmax, in y.
  /// </summary>
  public static float2 GetBilinearQuad(this NativeArray<float> array, float x, float y, int xLength, int yLength, int triangleOrder, float nmax)
  {
    float fracx = x - (int)x;
    float fracy = y - (int)y;
    while (x >= xLength)
      x -= xLength;
    while (y >= yLength)
      y -= yLength;

    int x1y = math.min((int)y, yLength - 1) * xLength;
    int x2y = math.min((int)y + 1, yLength - 1) * xLength;
    int xx1 = math.min((int)x, xLength - 1);
    int xx2 = math.min((int)x + 1, xLength - 1);

    float p11 = array[xx1 + x1y];
    float p21 = array[xx2 + x1y];
    float p12 = array[xx1 + x2y];
    float p22 = array[xx2 + x2y];

    //Recalculate the current point from a predominant triangle..
    float avg;
    // triangleOrder 1 splits along the p11–p22 diagonal, and any other value splits along p21–p12.
    // Mirroring the far corner through the diagonal's midpoint makes opposite corners sum equally.
    // Example: p11 0, p22 2 and p12 3 give avg 1 and p21 = 1 - 2 = -1.
    if (triangleOrder == 1)
    {
      avg = (p11 + p22) * 0.5f;
      if (fracx - fracy < 0)
        p21 = avg - (p12 - avg);
      else
        p12 = avg - (p21 - avg);
    }
    else
    {
      avg = (p21 + p12) * 0.5f;
      // 1 - fracx - fracy < 0 means the point lies past the p21–p12 line toward p22, so p11 is
      // mirrored instead.
      if (1f - fracx - fracy < 0)
        p11 = avg - (p22 - avg);
      else
        p22 = avg - (p11 - avg);
    }

    //Calculate Quad Length
    float n = math.abs(p11 - p12) * nmax;
    // Example: corners p11 0, p21 -1, p12 3 and p22 2 with nmax 1 give edges 3, 3, 1 and 1, so
    // result.y is 3.
    float n2 = math.abs(p21 - p22) * nmax;
    float n3 = math.abs(p12 - p22) * nmax;
    float n4 = math.abs(p11 - p21) * nmax;

    float2 result;
    result.x = Blerp(p11, p21, p12, p22, fracx, fracy);
    float temp = math.max(n, n2);
    float temp2 = math.max(n3, n4);
    result.y = math.max(temp, temp2);

    return result;
  }

  /// <summary>
  /// Interleaved byte channels: channel c of cell (x, y) sits at c + (x + y·xLength)·totalChannels,
  /// so channel 1 of cell 5 with 3 channels is index 16. Values are scaled to 0..1 by dividing by
  /// 255.
  /// </summary>
  public static float GetBilinear(this NativeArray<byte> array, float x, float y, int xLength, int yLength, int channel, int totalChannels = 3)
  {
    float fracx = x - (int)x;
    float fracy = y - (int)y;
    while (x >= xLength)
      x -= xLength;
    while (y >= yLength)
      y -= yLength;

    int x1y = math.min((int)y, yLength - 1) * xLength;
    int x2y = math.min((int)y + 1, yLength - 1) * xLength;
    int xx1 = math.min((int)x, xLength - 1);
    int xx2 = math.min((int)x + 1, xLength - 1);
    float p11 = (float)array[channel + (xx1 + x1y) * totalChannels] / 0xff;
    float p21 = (float)array[channel + (xx2 + x1y) * totalChannels] / 0xff;
    float p12 = (float)array[channel + (xx1 + x2y) * totalChannels] / 0xff;
    float p22 = (float)array[channel + (xx2 + x2y) * totalChannels] / 0xff;

    return Blerp(p11, p21, p12, p22, fracx, fracy);
  }

  /// <summary>
  /// Unlike the NativeArray samplers, the neighbours use modulo, so the cell after the last column
  /// or row is 0 and the grid tiles; x = 3.5 on a 4-wide grid blends columns 3 and 0.
  /// </summary>
  public static float GetBilinear(this float[] array, float x, float y, int xLength, int yLength)
  {
    float fracx = x - (int)x;
    float fracy = y - (int)y;
    while (x >= xLength)
      x -= xLength;
    while (y >= yLength)
      y -= yLength;

    int x1y = ((int)y % yLength) * xLength;
    int x2y = (((int)y + 1) % yLength) * xLength;
    int xx1 = (int)x % xLength;
    int xx2 = ((int)x + 1) % xLength;
    float p11 = array[xx1 + x1y];
    float p21 = array[xx2 + x1y];
    float p12 = array[xx1 + x2y];
    float p22 = array[xx2 + x2y];

    return Blerp(p11, p21, p12, p22, fracx, fracy);
  }

  private static float Blerp(float c00, float c10, float c01, float c11, float tx, float ty)
  {
    // Lerps along x on both rows, then along y between the two results; tx = ty = 0 returns c00
    // and tx = ty = 1 returns c11.
    return math.lerp(math.lerp(c00, c10, tx), math.lerp(c01, c11, tx), ty);
  }
  #endregion
}
