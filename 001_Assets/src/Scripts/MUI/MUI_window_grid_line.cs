/*
 * Serializable line settings: colour, alignment, target object, margin, and a position string that
 * GetPosInfo returns.
 */
using System;
using UnityEngine;

[Serializable]
public class MUI_window_grid_line
{
	public enum eAlign
	{
		center_vertical, center_horizontal, left, right, top, bottom
	}

	public Color color=Color.white;
	public eAlign alignTo;

	public GameObject alignObject;
	public float margin;

	public string pos = "";

	public string GetPosInfo()
	{
		return pos;
	}
}
