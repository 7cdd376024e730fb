// Stand-in for UnityEngine (Unity engine): number formatting shared by the maths types' ToString (two decimals, invariant).
using System.Globalization;

namespace UnityEngine
{
	internal static class Fmt
	{
		public static string F(float v) => v.ToString("F2", CultureInfo.InvariantCulture);
		public static string F(float v, string format) => v.ToString(format, CultureInfo.InvariantCulture);
	}
}
