/*
 * Formats a Color as "#RRGGBB", clamping each channel and truncating it to a byte.
 */
using UnityEngine;

public static class ColorTypeConverter
{
	public static string ToRGBHex(Color c)
	{
		return $"#{ToByte(c.r):X2}{ToByte(c.g):X2}{ToByte(c.b):X2}";
	}

	private static byte ToByte(float f)
	{
		f = Mathf.Clamp01(f);
		return (byte)(f * 255f);
	}
}
