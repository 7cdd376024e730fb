/*
 * A paint menu button that forwards either a decal index or a paint color to its owning
 * PaintDecalList. SetPaintColor or SetDecal picks which renderer shows the swatch and what Click
 * sends. SetOwner must run before Click, and a visible padlock blocks clicks.
 */
using UnityEngine;

public class ColorButton : MonoBehaviour
{
	public GameObject closeOnClick;
	public Renderer colorR;
	public Renderer textureR;
	public Renderer decalR;
	public Renderer planeR;
	public GameObject planeBkg;
	public GameObject padlock;
	private PaintDecalList owner;
	private Renderer color;

	private Color currColor;
	private bool isCustomColor;
	/// <summary>
	/// -10 means no decal, so Click takes the color path until SetDecal stores an index of 0 or
	/// more.
	/// </summary>
	private int decal = -10;
	private string textureName = "";

	void Awake()
	{
		if (padlock != null)
			padlock.SetActive(false);
	}
	public void SetOwner(PaintDecalList l)
	{
		owner = l;
	}
	public void SetPaintColor(Color c)
	{
		color = colorR;
		color.enabled = true;
		currColor = c;
		color.material.color = c;
	}
	public Color GetColor()
	{
		return currColor;
	}
	public void SetCustomColor()
	{
		isCustomColor = true;
	}

	public void SetTextureName(string tn)
	{
		textureName = tn;
	}
	public void SetDecal(int d)
	{
		color = decalR;
		color.enabled = true;
		decal = d;
		color.material.mainTexture = DecalsManager.GetTexture(d);
	}
	public void Locked(bool b)
	{
		if (padlock != null)
			padlock.SetActive(b);
	}
	public void Click()
	{
		if (padlock != null && padlock.activeSelf)
			return;

		// Decal clicks return early, so closeOnClick is hidden only after a color pick.
		if(decal >= 0)
		{
			owner.SetDecal(decal);
			return;
		}
		else
		{
			owner.PaintColor(currColor);
			ColorTypePick.SetColor(currColor);
			if (isCustomColor)
				owner.OnClickCustomColor(this);
		}
		
		if (closeOnClick)
			closeOnClick.SetActive(false);
	}
}
