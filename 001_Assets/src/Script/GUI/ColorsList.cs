/*
 * Builds a rows*columns palette sampled from colorTexture in Awake, then lets its alpha and
 * brightness be adjusted, refreshing PaintDecalList after each change. GetList returns the shared
 * array through instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorsList : MonoBehaviour
{
	public static ColorsList instance;

	public int rows = 3;
	public int columns = 11;
	public Texture2D colorTexture;
	public Color[] colors;
	public Color[] colorsB;

	private Color[] fullList;

	public void Awake()
	{
		instance = this;
		fullList = new Color[rows * columns];

		float step = 5f; //buttons x step
		float step2 = 32 / rows;
		for (int c = 0; c < columns; c++)
		{
			for (int r = 0; r < rows; r++)
			{
				// Samples 3 pixels into each cell, using a column step of 5 and a row step of
				// 32/rows in integer division, for example 10 for 3 rows.
				Color color = colorTexture.GetPixel((int)(c * step) + 3, (int)(r * step2) + 3);
				fullList[c * rows + r] = color;
			}
		}
		SetColorsAlpha(128);
	}
	public void OnEnable()
	{
	}
	public void OnDisable()
	{
	}
	public void SetColorsAlpha(int alpha)
	{
		float a = (float)alpha / 255;
		for (int c2 = 0; c2 < fullList.Length; c2++)
			fullList[c2].a = a;
		PaintDecalList.RefreshAfterSetColorType();
	}
	public void SetColorsBrightness(int change)
	{
		// A change of 1 gives 1.4x and -1 gives 0.6x; the palette is first reloaded from colors
		// and colorsB so repeated calls do not compound, and the previous alpha is kept.
		float mul = 1f + change * 0.4f;

		float a = fullList[0].a;
		int c = 0;
		for (c = 0; c < colors.Length; c++)
			fullList[c] = colors[c];
		for (c = 0; c < colorsB.Length; c++)
			fullList[c + colors.Length] = colorsB[c];

		for (c = 0; c < fullList.Length; c++)
		{
			fullList[c] *= mul;
			fullList[c].a = a;
		}
		
		PaintDecalList.RefreshAfterSetColorType();
	}

	public void Update()
	{
	}

	public static Color[] GetList()
	{
		return instance.fullList;
	}
	void OnCloseColorsList()
	{
		PaintDecalList.instance.Reset();
	}
}
