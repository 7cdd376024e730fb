using System;
using UnityEngine;

// MUI_setup_TextArea kept as a plain serialized field (for objects that do not want one more component).
[Serializable]
public class MUI_setup_TextArea_nomono
{
	public TextMesh textMesh;
	public float W = 5;
	public float H = 1;

	private float baseCharacterSize = -1;

	public void Calculate()
	{
		if (textMesh == null)
			return;
		if (baseCharacterSize < 0)
			baseCharacterSize = textMesh.characterSize;
		MUI_setup_TextArea.Fit(textMesh, baseCharacterSize, W, H);
	}
}
