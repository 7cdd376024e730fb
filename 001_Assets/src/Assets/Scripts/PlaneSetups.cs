/*
 * PlaneColorSetup holds decal indices and colours and turns them into a comma-separated string.
 * The string is the decal count, the decals, the colour count, then each colour as eight uppercase
 * hex digits (RRGGBBAA). LoadFromString reads the same layout back.
 */
using UnityEngine;

[System.Serializable]
public class PlaneColorSetup
{
	public int[] decals;
	public Color[] colors;

	public PlaneColorSetup(ApplyColors ac = null)
	{
		decals = new int[4];
		colors = new Color[4];
		if (ac == null)
			return;
		// The loop runs i = 2, 1, 0, so colors[3] keeps the default all-zero colour.
		for (int i = 3; i-- > 0; )
			colors[i] = ac.GetMaterialColor(i);
	}

	/// <summary>
	/// Example: decals 5 and 7 with one white colour give "2,5,7,1,FFFFFFFF,", trailing comma
	/// included.
	/// </summary>
	public string GetSaveString()
	{
		int i = 0;
		string s = "";

		if (decals == null)
			s += "0,";
		else
		{
			s += decals.Length + ",";
			for (i = 0; i < decals.Length; i++)
				s += decals[i] + ",";
		}

		if (colors == null)
			s += "0,";
		else
		{
			s += colors.Length + ",";
			for (i = 0; i < colors.Length; i++)
				s += RGBA2Hex(colors[i]) + ",";
		}

		return s;
	}

	/// <summary>
	/// A count of zero leaves the existing array untouched. A missing or non-numeric field throws
	/// from int.Parse or the array index.
	/// </summary>
	public void LoadFromString(string s)
	{
		string[] tmp = s.Split(',');
		int qty = int.Parse(tmp[0]);
		int pos = 1;
		int j;

		if (qty > 0)
		{
			decals = new int[qty];

			for (j = 0; j < qty; j ++)
				decals[j] = int.Parse(tmp[pos++]);
		}

		qty = int.Parse(tmp[pos++]);
		if (qty > 0)
		{
			colors = new Color[qty];

			for (j = 0; j < qty; j ++)
				colors[j] = Hex2RGBA(tmp[pos++]);
		}
	}

	/// <summary>
	/// decim must be 0..15, or the string index throws.
	/// </summary>
	public string GetHex(int decim)
	{
		return "0123456789ABCDEF"[decim].ToString();
	}

	/// <summary>
	/// Only uppercase hex digits are recognised; '0', lowercase letters and any other character
	/// give 0.
	/// </summary>
	public int HexToInt(char hexChar)
	{
		string s = hexChar.ToString();
		int i = 0;

		switch (s)
		{
			case "1": i = 1; break;
			case "2": i = 2; break;
			case "3": i = 3; break;
			case "4": i = 4; break;
			case "5": i = 5; break;
			case "6": i = 6; break;
			case "7": i = 7; break;
			case "8": i = 8; break;
			case "9": i = 9; break;
			case "A": i = 10; break;
			case "B": i = 11; break;
			case "C": i = 12; break;
			case "D": i = 13; break;
			case "E": i = 14; break;
			case "F": i = 15; break;
		}

		return i;
	}

	string RGBA2Hex(Color color)
	{
		// Channels are truncated, not rounded: 0.5 gives 127, written "7F".
		int red = (int)(color.r * 255);
		int green = (int)(color.g * 255);
		int blue = (int)(color.b * 255);
		int alpha = (int)(color.a * 255);
		red = Mathf.Clamp(red, 0, 255);
		green = Mathf.Clamp(green, 0, 255);
		blue = Mathf.Clamp(blue, 0, 255);
		alpha = Mathf.Clamp(alpha, 0, 255);
		
		// red / 16 is already integer division, so Floor and Round change nothing; 127 splits into
		// 7 and 15.
		string hRed = GetHex((int)Mathf.Floor(red / 16));
		string lRed = GetHex((int)Mathf.Round(red % 16));
		string hGreen = GetHex((int)Mathf.Floor(green / 16));
		string lGreen = GetHex((int)Mathf.Round(green % 16));
		string hBlue = GetHex((int)Mathf.Floor(blue / 16));
		string lBlue = GetHex((int)Mathf.Round(blue % 16));
		string hAlpha = GetHex((int)Mathf.Round(alpha / 16));
		string lAlpha = GetHex((int)Mathf.Round(alpha % 16));
		return hRed + lRed + hGreen + lGreen + hBlue + lBlue + hAlpha + lAlpha;
	}

	Color Hex2RGBA(string color)
	{
		Color c = new Color();
		// The high nibble comes first: "7F" gives (15 + 7 * 16) / 255 = 127/255.
		c.r = (HexToInt(color[1]) + HexToInt(color[0]) * 16f) / 255f;
		c.g = (HexToInt(color[3]) + HexToInt(color[2]) * 16f) / 255f;
		c.b = (HexToInt(color[5]) + HexToInt(color[4]) * 16f) / 255f;
		c.a = (HexToInt(color[7]) + HexToInt(color[6]) * 16f) / 255f;

		return c;
	}
}
