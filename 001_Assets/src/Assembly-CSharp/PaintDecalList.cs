using System;
using System.Collections;
using UnityEngine;

public class PaintDecalList : MonoBehaviour
{
	private void Awake()
	{
		this.distY_org = this.distY;
		this.buttonsGroup = new GameObject("ButtonsGroup");
		this.buttonsGroup.transform.parent = base.gameObject.transform;
		this.buttonsGroup.transform.localScale = Vector3.one;
		this.customizeGroup.SetActive(false);
		this.checkBoxSwitchCustomize.isChecked = false;
	}

	public void OnEnable()
	{
		if (this.checkMaxWidth && this.maxWidthLimit != null && this.maxWidthLimit.GetComponent<Renderer>() != null)
		{
			this.checkMaxWidth = false;
			float num = this.prefab.transform.position.x + MUI_data.scale * this.distY * (ColorsList.GetList().Length / 3);
			float x = this.maxWidthLimit.GetComponent<Renderer>().bounds.min.x;
			if (num > x)
			{
				float d = (x - this.prefab.transform.position.x) / (MUI_data.scale * (ColorsList.GetList().Length / 3));
				this.prefab.transform.localScale *= d / this.distY;
				this.distY = d;
			}
		}
		PaintDecalList.instance = this;
		this.Setup(PaintDecalList.currentId);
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
		this.ClearButtons();
		PaintDecalList.currentId = -1;
	}

	public void Start()
	{
		this.prefab.SetActive(false);
	}

	public void Reset()
	{
		this.ClearButtons();
		PaintDecalList.currentId = -1;
	}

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
		int num2;
		float x;
		if (this.colorID > -1)
		{
			this.colors = ColorsList.GetList();
			num2 = this.colors.Length;
			this.buttons = new GameObject[num2];
			x = 0f;
			while (num2-- > 0)
			{
				this.buttons[num2] = UnityEngine.Object.Instantiate(this.prefab, this.prefab.transform.position + MUI_data.scale * new Vector3(x + num2 / 3 * this.distY, num2 % 3 * this.distY, 0f), this.prefab.transform.rotation);
				ColorButton component = this.buttons[num2].GetComponent<ColorButton>();
				component.SetOwner(this);
				component.SetPaintColor(this.colors[num2]);
				this.buttons[num2].transform.parent = this.buttonsGroup.transform;
				this.buttons[num2].transform.localScale *= MUI_data.scale;
			}
		}
		else
		{
			num2 = DecalsManager.GetCount();
			this.buttons = new GameObject[num2];
			x = -(num2 * this.distY) / 4f;
			while (num2-- > 0)
			{
				this.buttons[num2] = UnityEngine.Object.Instantiate(this.prefab, this.prefab.transform.position + new Vector3(x + num2 / 2 * this.distY, num2 % 2 * this.distY, 0f), this.prefab.transform.rotation);
				ColorButton component2 = this.buttons[num2].GetComponent<ColorButton>();
				component2.SetOwner(this);
				component2.SetDecal(num2);
				this.buttons[num2].transform.parent = this.buttonsGroup.transform;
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
		GameObject currentShip = PlayerShipsInBase.currentShip;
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
		GameObject currentShip = PlayerShipsInBase.currentShip;
		playerPlane.colorSetup.decals[this.decalID] = d;
		PaintDecalList.updateDecalNow = 8;
	}

	public void InitializePlaneColorSetup()
	{
		PlayerShip playerPlane = PlayerShipsInBase.playerPlane;
		if (playerPlane.colorSetup != null)
		{
			return;
		}
		playerPlane.colorSetup = new PlaneColorSetup(playerPlane.applyColors);
	}

	private void OnSwitchPredefinedOrCustom()
	{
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
		if (Player.HasCustomization())
		{
			this.checkBoxSwitchCustomize.isChecked = true;
			this.OnSwitchPredefinedOrCustom();
		}
	}

	private void InitCustomColorButtons()
	{
		if (this.colorCustomizedButtons == null)
		{
			this.colorCustomizeButtonPrefab.SetActive(true);
			int num = 0;
			float num2 = 0f;
			num = this.customButtonsCount;
			this.colorCustomizedButtons = new ColorButton[num];
			num2 = 0f;
			while (num-- > 0)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(this.colorCustomizeButtonPrefab, this.colorCustomizeButtonPrefab.transform.position + MUI_data.scale * new Vector3(num2 + num / 3 * this.distY_org, num % 3 * this.distY_org, 0f), this.colorCustomizeButtonPrefab.transform.rotation);
				ColorButton component = gameObject.GetComponent<ColorButton>();
				this.colorCustomizedButtons[num] = component;
				gameObject.transform.parent = this.colorCustomizeButtonPrefab.transform.parent;
				gameObject.transform.localScale *= MUI_data.scale;
				if (num >= 3 && this.maxWidthLimit != null && this.maxWidthLimit.GetComponent<Renderer>() != null)
				{
					float num3 = gameObject.transform.position.x + MUI_data.scale * this.distY_org / 2f;
					float x = this.maxWidthLimit.GetComponent<Renderer>().bounds.min.x;
					if (num3 > x)
					{
						UnityEngine.Object.Destroy(gameObject);
						this.colorCustomizedButtons[num] = null;
						this.customButtonsCount = num;
					}
				}
				if (this.colorCustomizedButtons.Length > this.customButtonsCount)
				{
					ColorButton[] array = this.colorCustomizedButtons;
					this.colorCustomizedButtons = new ColorButton[this.customButtonsCount];
					num = 0;
					while (num < this.customButtonsCount)
					{
						this.colorCustomizedButtons[num] = array[num];
						num++;
					}
				}
			}
			this.colorCustomizeButtonPrefab.SetActive(false);
		}
		for (int i = 0; i < this.colorCustomizedButtons.Length; i++)
		{
			this.colorCustomizedButtons[i].SetOwner(this);
			this.colorCustomizedButtons[i].SetPaintColor(Player.GetCustomizedShipColor(i));
			this.colorCustomizedButtons[i].SetCustomColor();
		}
	}

	public void OnClickCustomColor(ColorButton btn)
	{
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
		this.SetCurrCustomColor(btn.GetColor(), true, false);
	}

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
		this.UpdateCustomizeSlidersTexture(setGradientTex);
		if (setGradientTex)
		{
			float num = Mathf.Max(this.currCustomizeColorForGradient.r, Mathf.Max(this.currCustomizeColorForGradient.g, this.currCustomizeColorForGradient.b));
			Vector3 localPosition = this.customizeGradientMarker.transform.localPosition;
			localPosition.x = 0.5f;
			if (num > 0.001f)
			{
				localPosition.y = -0.5f + num;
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
		Renderer component = this.customizeRColor.GetComponent<Renderer>();
		component.material.SetColor("_ColorStart", new Color(0f, customizedShipColor.g, customizedShipColor.b, 1f));
		component.material.SetColor("_ColorDelta", new Color(1f, 0f, 0f, 1f));
		Renderer component2 = this.customizeGColor.GetComponent<Renderer>();
		component2.material.SetColor("_ColorStart", new Color(customizedShipColor.r, 0f, customizedShipColor.b, 1f));
		component2.material.SetColor("_ColorDelta", new Color(0f, 1f, 0f, 1f));
		Renderer component3 = this.customizeBColor.GetComponent<Renderer>();
		component3.material.SetColor("_ColorStart", new Color(customizedShipColor.r, customizedShipColor.g, 0f, 1f));
		component3.material.SetColor("_ColorDelta", new Color(0f, 0f, 1f, 1f));
		Renderer component4 = this.customizeAColor.GetComponent<Renderer>();
		component4.material.SetColor("_ColorStart", new Color(0f, 0f, 0f, 1f));
		component4.material.SetColor("_ColorDelta", new Color(1f, 1f, 1f, 1f));
		if (setGradientTex)
		{
			this.currCustomizeColorForGradient = customizedShipColor;
			this.currCustomizeFullColorForGradient = this.GetFullColorForGradient(customizedShipColor);
			this.customizeGradientColor.GetComponent<Renderer>().material.SetColor("_ColorFull", this.currCustomizeFullColorForGradient);
		}
	}

	private Color GetFullColorForGradient(Color customColor)
	{
		Color color = customColor;
		float num = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		if (num > 0.001f)
		{
			color /= num;
		}
		color.a = 1f;
		return color;
	}

	private void OnCustomColorSliderChanged(MUI_Slider slider, float val)
	{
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
		Vector3 position = this.customizeGradientMarker.transform.position;
		Vector3 position2 = position;
		position2.x = MUI_Input.hitPointMUI.x;
		position2.y = MUI_Input.hitPointMUI.y;
		this.customizeGradientMarker.transform.position = position2;
		float num = this.customizeGradientMarker.transform.localPosition.x + 0.5f;
		float num2 = this.customizeGradientMarker.transform.localPosition.y + 0.5f;
		if (clamp)
		{
			num = Mathf.Clamp(num, 0f, 1f);
			num2 = Mathf.Clamp(num2, 0f, 1f);
		}
		else if ((double)num < 0.0 || (double)num > 1.0 || (double)num2 < 0.0 || (double)num2 > 1.0)
		{
			this.customizeGradientMarker.transform.position = position;
			return;
		}
		Color color = this.currCustomizeFullColorForGradient * num2 + (new Color(1f, 1f, 1f, 1f) - this.currCustomizeFullColorForGradient) * num2 * (1f - num);
		color.a = Player.GetCustomizedShipColor(this.currCustomizeIndex).a;
		this.SetCurrCustomColor(color, false, true);
	}

	private Texture2D CreateCustomizePaletteTexture()
	{
		if (this.customizePaletteColor == null)
		{
			return null;
		}
		int num = (int)(this.customizePaletteColor.transform.lossyScale.x / Camera.main.orthographicSize * MUI_Screen.height / 2f);
		int num2 = (int)(this.customizePaletteColor.transform.lossyScale.y / Camera.main.orthographicSize * MUI_Screen.height / 2f);
		num = (num + 1) / 2 * 2;
		num2 = (num2 + 1) / 2 * 2;
		Texture2D texture2D = new Texture2D(num, num2, TextureFormat.RGBA32, false);
		if (!texture2D)
		{
			return null;
		}
		Color color = new Color(0f, 0f, 0f, 1f);
		Color color2 = new Color(1f, 1f, 1f, 1f);
		int num3 = 0;
		int num4 = 0;
		int num5 = 0;
		Color[] pixels = texture2D.GetPixels();
		for (int i = 0; i < num; i++)
		{
			int num6 = i / (num / 6);
			switch (num6)
			{
			case 0:
				num3 = 255;
				num4 = (int)(255f * (i / (num / 6f)));
				num5 = 0;
				break;
			case 1:
				num3 = (int)(255f - 255f * ((i - num / 6f) / (num / 6f)));
				num4 = 255;
				num5 = 0;
				break;
			case 2:
				num3 = 0;
				num4 = 255;
				num5 = (int)(255f * ((i - num / 6f * 2f) / (num / 6f)));
				break;
			case 3:
				num3 = 0;
				num4 = (int)(255f - 255f * ((i - num / 6f * 3f) / (num / 6f)));
				num5 = 255;
				break;
			case 4:
				num3 = (int)(255f * ((i - num / 6f * 4f) / (num / 6f)));
				num4 = 0;
				num5 = 255;
				break;
			case 5:
				num3 = 255;
				num4 = 0;
				num5 = (int)(255f - 255f * ((i - num / 6f * 5f) / (num / 6f)));
				break;
			}
			Color color3 = new Color(num3 / 255f, num4 / 255f, num5 / 255f, 1f);
			for (int j = 0; j < num2; j++)
			{
				int num7 = (num2 - j - 1) * num + i;
				float num8 = j / (num2 / 2f);
				Color color4;
				if (j >= num2 / 2)
				{
					color4 = color3 + (color - color3) * (num8 - 1f);
				}
				else
				{
					color4 = color3 + (color2 - color3) * (1f - Mathf.Sqrt(num8));
				}
				pixels[num7] = color4;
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
		float num = Mathf.Clamp(gameObject.transform.localPosition.x + 0.5f, 0f, 0.9999f);
		float num2 = Mathf.Clamp(gameObject.transform.localPosition.y + 0.5f, 0f, 0.9999f);
		UnityEngine.Object.Destroy(gameObject);
		if (this.customizePaletteTexture != null)
		{
			Color pixel = this.customizePaletteTexture.GetPixel((int)(num * customizePaletteTexture.width), (int)(num2 * customizePaletteTexture.height));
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
