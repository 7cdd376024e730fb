/*
 * Serializable pairs map an original material, or a font, to its clipped material, and the
 * component holds two inspector-set arrays of them.
 */
using System;
using UnityEngine;

[Serializable]
public class ClippedMaterialPair
{
	public Material materialOrg;

	public Material materialClipped;
}

[Serializable]
public class ClippedFontMaterialPair
{
	public Font font;

	public Material materialClipped;
}

public class MUI_ClippedScroll_Materials : MonoBehaviour
{
	public ClippedMaterialPair[] materials;

	public ClippedFontMaterialPair[] fonts;
}
