/*
 * Copies editor-set button settings onto the parent object and its first child TextMesh: material,
 * scale, slice-side margin, text position, size, style, colour, text area and shadow. Zero or null
 * settings mean "leave as is", and helper components are added only when a setting needs them; the
 * shadow component is added or destroyed to match textAddShadow, then given its colour and offset.
 */
using UnityEngine;

public class MUI_button_creator : MonoBehaviour
{
	public Vector2 buttonSize = Vector2.zero;
	public Material buttonMaterial;
	public float buttonSliceSidesMargin;
	public float textCharacterSize = 0.1f;
	public TextAnchor textAnchor = TextAnchor.MiddleCenter;
	public TextAlignment textAlignment = TextAlignment.Center;
	public int textFontSize = 33;
	public float textPosX;
	public float textPosY;
	public Color textColor = Color.white;
	public FontStyle textFontStyle;
	public Font textFont;
	public float textAreaW;
	public float textAreaH;
	public bool textAddShadow;
	public Color textShadowColor = new Color( 0.5f, 0.5f, 0.5f, 1f );
	public Vector3 textShadowOffset = new Vector3( 0.03f, -0.03f, 0.1f );

	public void UpdateInEditor()
	{
		// Every setting targets the parent, so without one nothing is applied.
		if ( transform.parent == null )
			return;

		GameObject go = transform.parent.gameObject;

		Renderer r = go.GetComponent<Renderer>();
		if ( r != null && buttonMaterial != null )
		{
			r.material = buttonMaterial;
		}

		// A zero component keeps that axis of the scale; for example, a size of (2, 0) sets x to 2
		// and keeps the current y.
		if ( buttonSize.x != 0 || buttonSize.y != 0 )
		{
			Vector3 buttonTransform = go.transform.localScale;
			if ( buttonSize.x != 0 )
				buttonTransform.x = buttonSize.x;
			if ( buttonSize.y != 0 )
				buttonTransform.y = buttonSize.y;

			go.transform.localScale = buttonTransform;
		}

		if ( buttonSliceSidesMargin != 0 )
		{
			// Adds MUI_setup_SliceSides only when a margin is set, then recalculates it with the
			// new margin.
			MUI_setup_SliceSides sliceSides = go.GetComponent<MUI_setup_SliceSides>();
			if ( sliceSides == null )
				sliceSides = go.AddComponent<MUI_setup_SliceSides>();

			sliceSides.margin = buttonSliceSidesMargin;
			sliceSides.Calculate();
		}

		TextMesh textMesh = GetChildTextMesh( go );
		if ( textMesh != null )
		{
			Vector3 v = textMesh.transform.localPosition;
			v.x = textPosX;
			v.y = textPosY;
			textMesh.transform.localPosition = v;

			if ( textCharacterSize != 0 )
				textMesh.characterSize = textCharacterSize;

			textMesh.anchor = textAnchor;
			textMesh.alignment = textAlignment;
			if ( textFontSize != 0 )
				textMesh.fontSize = textFontSize;
			textMesh.fontStyle = textFontStyle;
			if ( textFont != null )
				textMesh.font = textFont;

			textMesh.color = textColor;

			if ( textAreaW != 0 || textAreaH != 0 )
			{
				MUI_setup_TextArea textArea = textMesh.gameObject.GetComponent<MUI_setup_TextArea>();
				if ( textArea == null )
					textArea = textMesh.gameObject.AddComponent<MUI_setup_TextArea>();

				// Only non-zero sides are written, so an existing text area keeps its other
				// dimension.
				if ( textAreaW != 0 )
					textArea.W = textAreaW;
				if ( textAreaH != 0 )
					textArea.H = textAreaH;
			}

			// Recalculates an existing text scale after the text settings change; none is added
			// here.
			MUI_setup_TextScale textScale = textMesh.gameObject.GetComponent<MUI_setup_TextScale>();
			if ( textScale != null )
				textScale.Calculate();

			MUI_CreateTextShadow textShadow = textMesh.gameObject.GetComponent<MUI_CreateTextShadow>();
			if ( textShadow != null )
			{
				if ( !textAddShadow )
					Object.DestroyImmediate( textShadow );
			}
			else
			{
				if ( textAddShadow )
					textShadow = textMesh.gameObject.AddComponent<MUI_CreateTextShadow>();
			}
			// Unity's null check treats the destroyed component as null, so shadow settings are
			// written only when a shadow remains.
			if ( textShadow != null )
			{
				textShadow.shadowColor = textShadowColor;
				textShadow.shadowOffset = textShadowOffset;
			}
		}
	}

	/// <summary>
	/// Checks direct children only, in order, and returns the first TextMesh found, or null when
	/// none has one.
	/// </summary>
	protected TextMesh GetChildTextMesh( GameObject go )
	{
		int numChildren = go.transform.childCount;
		for ( int c = 0; c < numChildren; c++ )
		{
			TextMesh tMesh = go.transform.GetChild( c ).gameObject.GetComponent<TextMesh>();
			if ( tMesh != null )
			{
				return tMesh;
			}
		}
		return null;
	}
}
