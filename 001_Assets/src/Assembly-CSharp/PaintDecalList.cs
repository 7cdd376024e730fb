/*
 * Builds the ship paint panel. An id below 4 shows a grid of preset color buttons for that color
 * slot; any other id shows decal buttons for decal slot id minus 4. All buttons are cloned from
 * prefab under a ButtonsGroup object made in Awake. PaintColor and SetDecal write the chosen color
 * or decal into the base ship's colorSetup and raise static update flags. A purchasable customize
 * mode swaps in editable custom color buttons with RGBA sliders, a saturation and brightness
 * gradient and a hue palette, all reading or writing Player's custom color at currCustomizeIndex
 * through SetCurrCustomColor.
 */
using System;
using System.Collections;
using UnityEngine;

public class PaintDecalList : MonoBehaviour
{
	private void Awake()
	{
		// Keeps the unshrunk spacing, because OnEnable may shrink distY to fit; custom color
		// buttons are laid out with this original value.
		this.distY_org = this.distY;
		this.buttonsGroup = new GameObject("ButtonsGroup");
		this.buttonsGroup.transform.parent = base.gameObject.transform;
		this.buttonsGroup.transform.localScale = Vector3.one;
		this.customizeGroup.SetActive(false);
		this.checkBoxSwitchCustomize.isChecked = false;
	}

	public void OnEnable()
	{
		// Done once, after the check first runs. Preset buttons form columns of three, so their
		// right edge is prefab x plus scale times distY times the integer column count. If that
		// edge passes the left edge of maxWidthLimit, spacing and prefab scale shrink by the same
		// ratio. Example: prefab x 0, scale 1, distY 1 and 30 colors give 10 columns and an edge
		// at 10; a limit at 8 gives d 0.8, so distY becomes 0.8.
		if (this.checkMaxWidth && this.maxWidthLimit != null && this.maxWidthLimit.GetComponent<Renderer>() != null)
		{
			this.checkMaxWidth = false;
			float buttonsRightX = this.prefab.transform.position.x + MUI_data.scale * this.distY * (ColorsList.GetList().Length / 3);
			float x = this.maxWidthLimit.GetComponent<Renderer>().bounds.min.x;
			if (buttonsRightX > x)
			{
				float d = (x - this.prefab.transform.position.x) / (MUI_data.scale * (ColorsList.GetList().Length / 3));
				this.prefab.transform.localScale *= d / this.distY;
				this.distY = d;
			}
		}
		// instance is set before Setup so that SetID and RefreshAfterSetColorType reach this list.
		// After OnDisable, currentId is -1, which leaves colorID at -1 and so builds the decal
		// grid for slot 0.
		PaintDecalList.instance = this;
		this.Setup(PaintDecalList.currentId);
		// Must precede InitCustomColorButtons, which reads Player's custom color for each button.
		Player.InitCustomizedShipColors(ColorsList.GetList(), this.customButtonsCount);
		this.InitCustomColorButtons();
		this.UpdateCustomizeSliders(true);
		if (this.customizePaletteTexture == null && this.customizePaletteColor != null)
		{
			this.customizePaletteTexture = this.CreateCustomizePaletteTexture();
			this.customizePaletteColor.GetComponent<Renderer>().material.mainTexture = this.customizePaletteTexture;
		}
	}

	public void OnDisable()
	{
		// The clones are destroyed and the slot is forgotten, so the next enable uses whatever
		// SetID stored in the meantime, or -1.
		this.ClearButtons();
		PaintDecalList.currentId = -1;
	}

	public void Start()
	{
		// The template stays hidden; Setup activates it only while cloning, so the clones start
		// active.
		this.prefab.SetActive(false);
	}

	public void Reset()
	{
		this.ClearButtons();
		PaintDecalList.currentId = -1;
	}

	/// <summary>
	/// Stores the id for the next Setup. When an instance exists, it also gets colorID set to the
	/// raw id without rebuilding; RefreshAfterSetColorType does the rebuild.
	/// </summary>
	public static void SetID(int id)
	{
		PaintDecalList.currentId = id;
		if (PaintDecalList.instance)
		{
			PaintDecalList.instance.colorID = id;
		}
	}

	public static void RefreshAfterSetColorType()
	{
		if (!PaintDecalList.instance)
		{
			return;
		}
		PaintDecalList.instance.Setup(PaintDecalList.currentId);
	}

	public static int GetCurrentID()
	{
		return PaintDecalList.currentId;
	}

	public void Setup(int id)
	{
		this.colorID = -1;
		this.decalID = 0;
		// Ids 0 to 3 pick a color slot. Larger ids pick a decal slot, so id 6 gives decal slot 2
		// with colorID left at -1.
		if (id < 4)
		{
			this.colorID = id;
		}
		else
		{
			this.decalID = id - 4;
		}
		this.ClearButtons();
		if (this.buttons != null)
		{
			foreach (GameObject gameObject in this.buttons)
			{
				if (gameObject != null)
				{
					gameObject.SetActive(false);
					UnityEngine.Object.Destroy(gameObject);
				}
			}
		}
		this.prefab.SetActive(true);
		int index;
		float x;
		if (this.colorID > -1)
		{
			this.colors = ColorsList.GetList();
			index = this.colors.Length;
			this.buttons = new GameObject[index];
			x = 0f;
			while (index-- > 0)
			{
				// Columns of three are filled bottom to top, from the last index down. Index 7
				// goes to column 2 (7 / 3) and row 1 (7 % 3), an offset of (2, 1) times distY,
				// scaled by MUI_data.scale like the clone itself.
				this.buttons[index] = UnityEngine.Object.Instantiate(this.prefab, this.prefab.transform.position + MUI_data.scale * new Vector3(x + index / 3 * this.distY, index % 3 * this.distY, 0f), this.prefab.transform.rotation);
				ColorButton colorButton = this.buttons[index].GetComponent<ColorButton>();
				colorButton.SetOwner(this);
				colorButton.SetPaintColor(this.colors[index]);
				this.buttons[index].transform.parent = this.buttonsGroup.transform;
				this.buttons[index].transform.localScale *= MUI_data.scale;
			}
		}
		else
		{
			index = DecalsManager.GetCount();
			this.buttons = new GameObject[index];
			// Decals use two rows, and x starts a quarter of count times distY to the left, which
			// is half the column span: 8 decals give 4 columns starting at -2 distY. Neither these
			// positions nor the clones are scaled by MUI_data.scale.
			x = -(index * this.distY) / 4f;
			while (index-- > 0)
			{
				this.buttons[index] = UnityEngine.Object.Instantiate(this.prefab, this.prefab.transform.position + new Vector3(x + index / 2 * this.distY, index % 2 * this.distY, 0f), this.prefab.transform.rotation);
				ColorButton decalButton = this.buttons[index].GetComponent<ColorButton>();
				decalButton.SetOwner(this);
				decalButton.SetDecal(index);
				this.buttons[index].transform.parent = this.buttonsGroup.transform;
			}
		}
		this.prefab.SetActive(false);
	}

	private void ClearButtons()
	{
		if (this.buttons != null)
		{
			foreach (GameObject gameObject in this.buttons)
			{
				if (gameObject != null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
		}
	}

	public void PaintColor(Color c)
	{
		this.InitializePlaneColorSetup();
		PlayerShip playerPlane = PlayerShipsInBase.playerPlane;
		// In decal mode, colorID is -1 and the color is dropped, though colorSetup has already
		// been created.
		if (this.colorID < 0)
		{
			return;
		}
		playerPlane.colorSetup.colors[this.colorID] = c;
		PaintDecalList.updateNow = true;
	}

	public void SetDecal(int d)
	{
		this.InitializePlaneColorSetup();
		PlayerShip playerPlane = PlayerShipsInBase.playerPlane;
		playerPlane.colorSetup.decals[this.decalID] = d;
		PaintDecalList.updateDecalNow = 8;
	}

	public void InitializePlaneColorSetup()
	{
		// Creates colorSetup from the ship's applyColors only when none exists, so earlier edits
		// are kept.
		PlayerShip playerPlane = PlayerShipsInBase.playerPlane;
		if (playerPlane.colorSetup != null)
		{
			return;
		}
		playerPlane.colorSetup = new PlaneColorSetup(playerPlane.applyColors);
	}

	private void OnSwitchPredefinedOrCustom()
	{
		// Ticking customize without owning it unticks the box again and starts the purchase
		// prompt. Otherwise, either the preset buttons with the gloss group or the customize group
		// is shown, never both.
		if (this.checkBoxSwitchCustomize.isChecked && !Player.HasCustomization())
		{
			this.checkBoxSwitchCustomize.isChecked = false;
			base.StartCoroutine(this.ShowPurchaseCustomize());
			return;
		}
		this.buttonsGroup.SetActive(!this.checkBoxSwitchCustomize.isChecked);
		this.groupGloss.SetActive(!this.checkBoxSwitchCustomize.isChecked);
		this.customizeGroup.SetActive(this.checkBoxSwitchCustomize.isChecked);
	}

	private IEnumerator ShowPurchaseCustomize()
	{
		if (IAPManager.Instance() == null)
		{
			yield break;
		}
		Dialogue.ShowYesNo(Trl.GetFormat("tIAPPurchaseCustomizationQuestion",
			IAPManager.Instance().GetRealPriceInfo(IAPSku.sku_spacecommander_customization)
		), "", "", null);
		// Polls each frame until the yes/no dialogue closes, then buys only on a yes.
		while (Dialogue.IsVisible())
		{
			yield return null;
		}
		if (!Dialogue.result)
		{
			yield break;
		}
		IAPManager.Instance().BuySku(IAPSku.sku_spacecommander_customization, new Action<string>(this.CallbackAfterPurchaseCustomize), false);
		yield break;
	}

	private void CallbackAfterPurchaseCustomize(string sku)
	{
		// The box is re-ticked only when the purchase actually granted customization.
		if (Player.HasCustomization())
		{
			this.checkBoxSwitchCustomize.isChecked = true;
			this.OnSwitchPredefinedOrCustom();
		}
	}

	private void InitCustomColorButtons()
	{
		// Built once. Buttons go in columns of three at distY_org, last index first. From index 3
		// on, a button whose right edge (centre plus half a spacing) passes maxWidthLimit is
		// destroyed, customButtonsCount drops to its index, and the array is cut to that count,
		// keeping lower entries, which the loop fills later. With 15 buttons in 5 columns where
		// the last two columns cross the limit, 9 buttons remain.
		if (this.colorCustomizedButtons == null)
		{
			this.colorCustomizeButtonPrefab.SetActive(true);
			int index = 0;
			float startX = 0f;
			index = this.customButtonsCount;
			this.colorCustomizedButtons = new ColorButton[index];
			startX = 0f;
			while (index-- > 0)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(this.colorCustomizeButtonPrefab, this.colorCustomizeButtonPrefab.transform.position + MUI_data.scale * new Vector3(startX + index / 3 * this.distY_org, index % 3 * this.distY_org, 0f), this.colorCustomizeButtonPrefab.transform.rotation);
				ColorButton component = gameObject.GetComponent<ColorButton>();
				this.colorCustomizedButtons[index] = component;
				gameObject.transform.parent = this.colorCustomizeButtonPrefab.transform.parent;
				gameObject.transform.localScale *= MUI_data.scale;
				if (index >= 3 && this.maxWidthLimit != null && this.maxWidthLimit.GetComponent<Renderer>() != null)
				{
					float buttonRightX = gameObject.transform.position.x + MUI_data.scale * this.distY_org / 2f;
					float x = this.maxWidthLimit.GetComponent<Renderer>().bounds.min.x;
					if (buttonRightX > x)
					{
						UnityEngine.Object.Destroy(gameObject);
						this.colorCustomizedButtons[index] = null;
						this.customButtonsCount = index;
					}
				}
				if (this.colorCustomizedButtons.Length > this.customButtonsCount)
				{
					ColorButton[] oldButtons = this.colorCustomizedButtons;
					this.colorCustomizedButtons = new ColorButton[this.customButtonsCount];
					index = 0;
					while (index < this.customButtonsCount)
					{
						this.colorCustomizedButtons[index] = oldButtons[index];
						index++;
					}
				}
			}
			this.colorCustomizeButtonPrefab.SetActive(false);
		}
		// Every enable re-binds the remaining buttons and reloads their colors from Player.
		for (int i = 0; i < this.colorCustomizedButtons.Length; i++)
		{
			this.colorCustomizedButtons[i].SetOwner(this);
			this.colorCustomizedButtons[i].SetPaintColor(Player.GetCustomizedShipColor(i));
			this.colorCustomizedButtons[i].SetCustomColor();
		}
	}

	public void OnClickCustomColor(ColorButton btn)
	{
		// Marks the clicked button as current and moves the selection frame over it, keeping the
		// frame's z.
		for (int i = 0; i < this.colorCustomizedButtons.Length; i++)
		{
			if (btn == this.colorCustomizedButtons[i])
			{
				this.currCustomizeIndex = i;
				Vector3 position = this.currCustomButtonSelection.transform.position;
				position.x = this.colorCustomizedButtons[i].transform.position.x;
				position.y = this.colorCustomizedButtons[i].transform.position.y;
				this.currCustomButtonSelection.transform.position = position;
			}
		}
		// Selecting a swatch loads its color into the editors without repainting the ship.
		this.SetCurrCustomColor(btn.GetColor(), true, false);
	}

	/// <summary>
	/// The single write path: saves the color to Player's slot, optionally paints the ship's
	/// current slot and ColorTypePick, then refreshes the swatch and sliders. setGradientTex false
	/// keeps the gradient's hue and marker, for colors that came from the gradient itself.
	/// </summary>
	private void SetCurrCustomColor(Color color, bool setGradientTex, bool paintObject = true)
	{
		Player.SetCustomizedShipColor(this.currCustomizeIndex, color);
		if (paintObject)
		{
			this.PaintColor(color);
			ColorTypePick.SetColor(color);
		}
		this.colorCustomizedButtons[this.currCustomizeIndex].SetPaintColor(color);
		this.UpdateCustomizeSliders(setGradientTex);
	}

	private void UpdateCustomizeSliders(bool setGradientTex)
	{
		Color customizedShipColor = Player.GetCustomizedShipColor(this.currCustomizeIndex);
		this.customizeRSlider.SetCustomVal(customizedShipColor.r);
		this.customizeGSlider.SetCustomVal(customizedShipColor.g);
		this.customizeBSlider.SetCustomVal(customizedShipColor.b);
		this.customizeASlider.SetCustomVal(customizedShipColor.a);
		this.customizeRSlider.SetValChangedCallback(new Action<MUI_Slider, float>(this.OnCustomColorSliderChanged));
		this.customizeGSlider.SetValChangedCallback(new Action<MUI_Slider, float>(this.OnCustomColorSliderChanged));
		this.customizeBSlider.SetValChangedCallback(new Action<MUI_Slider, float>(this.OnCustomColorSliderChanged));
		this.customizeASlider.SetValChangedCallback(new Action<MUI_Slider, float>(this.OnCustomColorSliderChanged));
		// Must run first: with setGradientTex, it refreshes currCustomizeColorForGradient, which
		// the marker below reads.
		this.UpdateCustomizeSlidersTexture(setGradientTex);
		// The marker goes to the right edge (full saturation) at height brightness minus 0.5, in a
		// unit square centred on 0. Brightness 0.8 gives y 0.3; near-black puts it at mid-height.
		if (setGradientTex)
		{
			float brightness = Mathf.Max(this.currCustomizeColorForGradient.r, Mathf.Max(this.currCustomizeColorForGradient.g, this.currCustomizeColorForGradient.b));
			Vector3 localPosition = this.customizeGradientMarker.transform.localPosition;
			localPosition.x = 0.5f;
			if (brightness > 0.001f)
			{
				localPosition.y = -0.5f + brightness;
			}
			else
			{
				localPosition.y = 0f;
			}
			this.customizeGradientMarker.transform.localPosition = localPosition;
		}
	}

	private void UpdateCustomizeSlidersTexture(bool setGradientTex)
	{
		Color customizedShipColor = Player.GetCustomizedShipColor(this.currCustomizeIndex);
		Renderer redRenderer = this.customizeRColor.GetComponent<Renderer>();
		// Each channel bar starts at the current color with that channel zeroed and has that
		// channel alone as delta, so the bar shows the color as the channel runs from 0 to 1. The
		// alpha bar runs from black to white.
		redRenderer.material.SetColor("_ColorStart", new Color(0f, customizedShipColor.g, customizedShipColor.b, 1f));
		redRenderer.material.SetColor("_ColorDelta", new Color(1f, 0f, 0f, 1f));
		Renderer greenRenderer = this.customizeGColor.GetComponent<Renderer>();
		greenRenderer.material.SetColor("_ColorStart", new Color(customizedShipColor.r, 0f, customizedShipColor.b, 1f));
		greenRenderer.material.SetColor("_ColorDelta", new Color(0f, 1f, 0f, 1f));
		Renderer blueRenderer = this.customizeBColor.GetComponent<Renderer>();
		blueRenderer.material.SetColor("_ColorStart", new Color(customizedShipColor.r, customizedShipColor.g, 0f, 1f));
		blueRenderer.material.SetColor("_ColorDelta", new Color(0f, 0f, 1f, 1f));
		Renderer alphaRenderer = this.customizeAColor.GetComponent<Renderer>();
		alphaRenderer.material.SetColor("_ColorStart", new Color(0f, 0f, 0f, 1f));
		alphaRenderer.material.SetColor("_ColorDelta", new Color(1f, 1f, 1f, 1f));
		if (setGradientTex)
		{
			this.currCustomizeColorForGradient = customizedShipColor;
			this.currCustomizeFullColorForGradient = this.GetFullColorForGradient(customizedShipColor);
			this.customizeGradientColor.GetComponent<Renderer>().material.SetColor("_ColorFull", this.currCustomizeFullColorForGradient);
		}
	}

	/// <summary>
	/// Divides by the largest RGB channel so that it becomes 1: (0.2, 0.4, 0.1) gives (0.5, 1,
	/// 0.25). Near-black colors are kept as they are, which avoids dividing by about zero, and
	/// alpha is forced to 1.
	/// </summary>
	private Color GetFullColorForGradient(Color customColor)
	{
		Color color = customColor;
		float brightness = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		if (brightness > 0.001f)
		{
			color /= brightness;
		}
		color.a = 1f;
		return color;
	}

	private void OnCustomColorSliderChanged(MUI_Slider slider, float val)
	{
		// Only the moved slider's channel changes; the others come from the stored custom color.
		Color customizedShipColor = Player.GetCustomizedShipColor(this.currCustomizeIndex);
		if (slider == this.customizeRSlider)
		{
			customizedShipColor.r = val;
		}
		else if (slider == this.customizeGSlider)
		{
			customizedShipColor.g = val;
		}
		else if (slider == this.customizeBSlider)
		{
			customizedShipColor.b = val;
		}
		else if (slider == this.customizeASlider)
		{
			customizedShipColor.a = val;
		}
		this.SetCurrCustomColor(customizedShipColor, true, true);
	}

	public void OnDragCustomizedGradientColor()
	{
		this.OnCustomizedGradientColorFromInput(false);
	}

	private void OnClickCustomizedGradientColor()
	{
		this.OnCustomizedGradientColorFromInput(true);
	}

	private void OnCustomizedGradientColorFromInput(bool clamp)
	{
		// The marker moves to the hit point, keeping its z. Its local position, over a unit square
		// centred on 0, becomes X and Y in the range 0 to 1.
		Vector3 position = this.customizeGradientMarker.transform.position;
		Vector3 newPosition = position;
		newPosition.x = MUI_Input.hitPointMUI.x;
		newPosition.y = MUI_Input.hitPointMUI.y;
		this.customizeGradientMarker.transform.position = newPosition;
		float gradientX = this.customizeGradientMarker.transform.localPosition.x + 0.5f;
		float gradientY = this.customizeGradientMarker.transform.localPosition.y + 0.5f;
		// A click clamps to the square; a drag outside it puts the marker back and changes
		// nothing.
		if (clamp)
		{
			gradientX = Mathf.Clamp(gradientX, 0f, 1f);
			gradientY = Mathf.Clamp(gradientY, 0f, 1f);
		}
		else if ((double)gradientX < 0.0 || (double)gradientX > 1.0 || (double)gradientY < 0.0 || (double)gradientY > 1.0)
		{
			this.customizeGradientMarker.transform.position = position;
			return;
		}
		// X acts as saturation and Y as brightness: X 1 gives the full color times Y, and X 0
		// gives grey at level Y. For full (1, 0.5, 0) with X 0.5 and Y 0.8, the result is (0.8,
		// 0.4, 0) plus (0, 0.5, 1) times 0.4, which is (0.8, 0.6, 0.4).
		Color color = this.currCustomizeFullColorForGradient * gradientY + (new Color(1f, 1f, 1f, 1f) - this.currCustomizeFullColorForGradient) * gradientY * (1f - gradientX);
		color.a = Player.GetCustomizedShipColor(this.currCustomizeIndex).a;
		this.SetCurrCustomColor(color, false, true);
	}

	private Texture2D CreateCustomizePaletteTexture()
	{
		if (this.customizePaletteColor == null)
		{
			return null;
		}
		// Pixel size follows on-screen size: world scale over the camera's orthographic
		// half-height, times half the screen height, rounded up to an even number.
		int width = (int)(this.customizePaletteColor.transform.lossyScale.x / Camera.main.orthographicSize * MUI_Screen.height / 2f);
		int height = (int)(this.customizePaletteColor.transform.lossyScale.y / Camera.main.orthographicSize * MUI_Screen.height / 2f);
		width = (width + 1) / 2 * 2;
		height = (height + 1) / 2 * 2;
		Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGBA32, false);
		if (!texture2D)
		{
			return null;
		}
		Color black = new Color(0f, 0f, 0f, 1f);
		Color white = new Color(1f, 1f, 1f, 1f);
		int red = 0;
		int green = 0;
		int blue = 0;
		Color[] pixels = texture2D.GetPixels();
		for (int i = 0; i < width; i++)
		{
			// Columns sweep the hue over six equal segments: red to yellow, green, cyan, blue,
			// magenta and back to red.
			int segment = i / (width / 6);
			switch (segment)
			{
			case 0:
				red = 255;
				green = (int)(255f * (i / (width / 6f)));
				blue = 0;
				break;
			case 1:
				red = (int)(255f - 255f * ((i - width / 6f) / (width / 6f)));
				green = 255;
				blue = 0;
				break;
			case 2:
				red = 0;
				green = 255;
				blue = (int)(255f * ((i - width / 6f * 2f) / (width / 6f)));
				break;
			case 3:
				red = 0;
				green = (int)(255f - 255f * ((i - width / 6f * 3f) / (width / 6f)));
				blue = 255;
				break;
			case 4:
				red = (int)(255f * ((i - width / 6f * 4f) / (width / 6f)));
				green = 0;
				blue = 255;
				break;
			case 5:
				red = 255;
				green = 0;
				blue = (int)(255f - 255f * ((i - width / 6f * 5f) / (width / 6f)));
				break;
			}
			Color hueColor = new Color(red / 255f, green / 255f, blue / 255f, 1f);
			for (int j = 0; j < height; j++)
			{
				// Row j counts from the top, since GetPixels starts at the bottom row. The top
				// half fades from white at j 0 to the pure hue at the middle along a square-root
				// curve; the bottom half fades linearly to black.
				int pixelIndex = (height - j - 1) * width + i;
				float yRatio = j / (height / 2f);
				Color pixelColor;
				if (j >= height / 2)
				{
					pixelColor = hueColor + (black - hueColor) * (yRatio - 1f);
				}
				else
				{
					pixelColor = hueColor + (white - hueColor) * (1f - Mathf.Sqrt(yRatio));
				}
				pixels[pixelIndex] = pixelColor;
			}
		}
		texture2D.SetPixels(pixels);
		texture2D.Apply();
		return texture2D;
	}

	private void OnClickCustomizedPaletteColor()
	{
		if (this.customizePaletteColor == null)
		{
			return;
		}
		GameObject gameObject = new GameObject
		{
			transform = 
			{
				parent = this.customizePaletteColor.transform,
				position = MUI_Input.hitPointMUI
			}
		};
		// A temporary child converts the hit point into the palette's local space. Clamping below
		// 1 keeps the pixel index under the width and height.
		float paletteX = Mathf.Clamp(gameObject.transform.localPosition.x + 0.5f, 0f, 0.9999f);
		float paletteY = Mathf.Clamp(gameObject.transform.localPosition.y + 0.5f, 0f, 0.9999f);
		UnityEngine.Object.Destroy(gameObject);
		if (this.customizePaletteTexture != null)
		{
			Color pixel = this.customizePaletteTexture.GetPixel((int)(paletteX * customizePaletteTexture.width), (int)(paletteY * customizePaletteTexture.height));
			// Keeps the current alpha and refreshes the gradient to the picked hue.
			pixel.a = Player.GetCustomizedShipColor(this.currCustomizeIndex).a;
			this.SetCurrCustomColor(pixel, true, true);
		}
	}

	public float distY = 1f;

	public int customButtonsCount = 15;

	private bool checkMaxWidth = true;

	public GameObject prefab;

	public GameObject maxWidthLimit;

	private static int currentId = -1;

	public static bool updateNow = false;

	public static int updateDecalNow = 0;

	public GameObject groupGloss;

	public CloudSave_Checkbox checkBoxSwitchCustomize;

	public GameObject customizeGroup;

	public MUI_Slider customizeRSlider;

	public GameObject customizeRColor;

	public MUI_Slider customizeGSlider;

	public GameObject customizeGColor;

	public MUI_Slider customizeBSlider;

	public GameObject customizeBColor;

	public MUI_Slider customizeASlider;

	public GameObject customizeAColor;

	public GameObject currCustomButtonSelection;

	public GameObject customizeGradientColor;

	public GameObject customizeGradientMarker;

	public GameObject customizePaletteColor;

	public GameObject colorCustomizeButtonPrefab;

	private int colorID;

	private Color[] colors;

	private int decalID;

	private GameObject buttonsGroup;

	private GameObject[] buttons;

	private float distY_org;

	private ColorButton[] colorCustomizedButtons;

	private int currCustomizeIndex;

	private Color currCustomizeFullColorForGradient;

	private Color currCustomizeColorForGradient;

	private Texture2D customizePaletteTexture;

	public static PaintDecalList instance;
}
