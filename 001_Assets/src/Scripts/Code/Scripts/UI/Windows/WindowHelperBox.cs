/*
 * Description box whose SetText applies the text, then reruns line breaking, box sizing and corner
 * slicing in that order. Toggle shows or hides it.
 */
using UnityEngine;

public class WindowHelperBox : MonoBehaviour
{
	[SerializeField] private TextMesh text;
	[SerializeField] private MUI_setup_LineBreak lineBreak;
	[SerializeField] private MUI_setup_SliceCorners slicer;
	[SerializeField] private MUI_TextSizedBox box;
	
	public void SetText(string text)
	{
		this.text.text = text;
		lineBreak.BreakNowText(false);
		box.Recalculate();
		slicer.Calculate();
	}
	public void Toggle(bool toggle)
	{
		gameObject.SetActive(toggle);
	}
}
