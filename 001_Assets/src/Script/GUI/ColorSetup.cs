/*
 * Renders the main camera into an offscreen texture that a full-screen quad displays. The texture
 * is sized by a resolution factor, which drops below 1 on screens taller than 1080 unless the
 * quality level is named High or Best. Change rebuilds the texture, the camera targets, the quad
 * scale and a command buffer that copies the opaque pass into _OpaqueTexture; when disabled, it
 * returns the camera to the screen and frees the texture. Update recomputes a settings checksum
 * every frame and calls Change when it differs. Static members go through instance, so OnEnable
 * must run before Set or Change.
 */
using System;
using UnityEngine;
using Rewired.Demos;

public class ColorSetup : MonoBehaviour
{
	public GameObject quad;
	public Camera cam;
	public Camera cam2; //if this is second camera drawing objects
	public static int colorStyle;

	public float resolution = -1f;

	public static ColorSetup instance;
	private Renderer quadr;
	private static RenderTexture renderTexture;
	private int currentSettingsChecksum;

	private UnityEngine.Rendering.RenderTargetIdentifier opaqueRtId;
	private UnityEngine.Rendering.CommandBuffer cbOpaque;
	private int opaqueNameId;

	public void Awake()
	{
		quadr = quad.GetComponent<Renderer>();
		CreateOpaqueSchema();
	}
	public void OnEnable()
	{
		instance = this;
		resolution = -1f; //to make a change
		quad.SetActive(IsEnabled());
		Change();
	}
    public static bool IsEnabled()
    {
		if (TestingHelper.instance && TestingHelper.instance.dontUseColorSetup)
			return false;
		return true;
    }
	private int GetChangedSettingsChecksum()
	{
		// A weighted sum in which only equality matters; for example, 1920x1080 alone contributes
		// 1920*1000 + 1080*10000 = 12,720,000.
		return 
			(IsEnabled() ? 1000 : 0) +
			(Screen.width * 1000 + Screen.height * 10000) +
			((MUI_setup_Scaler.currTestResolutionsIndex * 4 + MUI_setup_Scaler.testResolutionDownscale * 2 + (Screen.fullScreen ? 1 : 0)) +
			QualitySettings.GetQualityLevel() * 313);
	}
	public static void Set(Material m)
	{
		instance.quadr.sharedMaterial = m;
		Change();
	}
	public static bool Change()
	{
		instance.currentSettingsChecksum = instance.GetChangedSettingsChecksum();
		instance.resolution = 1f;
		bool canBeLowResolution = false;
		if (QualitySettings.GetQualityLevel() >= 0 && QualitySettings.GetQualityLevel() < QualitySettings.names.Length)
		{
			if (String.Equals(QualitySettings.names[QualitySettings.GetQualityLevel()], "High", System.StringComparison.OrdinalIgnoreCase) ||
				String.Equals(QualitySettings.names[QualitySettings.GetQualityLevel()], "Best", System.StringComparison.OrdinalIgnoreCase))
				canBeLowResolution = true;
		}
		// For example, height 2160 gives 1080/2160 = 0.5 and height 1440 gives 0.75, clamped to
		// the range 0.5 to 1.
		if (!canBeLowResolution && MUI_Screen.height > 1080) //4K can be quite slow with 24bit depth buffer)
			instance.resolution = Mathf.Clamp(1080f / MUI_Screen.height, 0.5f, 1f);

		if (IsEnabled())
		{
			Release(renderTexture);						//this must be first (this release all render targets)

			CreateRT(out renderTexture, 24, "main");
			instance.cam.targetTexture = renderTexture;
			instance.cam.clearFlags = CameraClearFlags.SolidColor;
			if(instance.cam2 != null)	//all drawed objects are assigned to cam2
				instance.cam2.targetTexture = renderTexture;
			instance.quad.SetActive(true);
			instance.quadr.material.SetTexture("_MainTex", renderTexture);
			instance.quadr.material.SetFloat("_gain", 3f);

			Vector3 s = instance.quad.transform.localScale;
			s.y = 10f; //height is ortographic size * 2
			// Width keeps the screen aspect: 1920x1080 gives 10*1920/1080 ≈ 17.78.
			s.x = 10f * Screen.width / Screen.height;
			instance.quad.transform.localScale = s;

			instance.SetupOpaqueCommand();
			// Removing before adding keeps the buffer attached only once, since Change runs again
			// on every settings change.
			instance.cam.RemoveCommandBuffer(UnityEngine.Rendering.CameraEvent.AfterForwardOpaque, instance.cbOpaque);
			instance.cam.AddCommandBuffer(UnityEngine.Rendering.CameraEvent.AfterForwardOpaque, instance.cbOpaque);
		}
		else
		{
			instance.resolution = 1f;
			instance.cam.targetTexture = null;
			instance.cam.clearFlags = CameraClearFlags.Depth;
			instance.cam.RemoveCommandBuffer(UnityEngine.Rendering.CameraEvent.AfterForwardOpaque, instance.cbOpaque);

			instance.quad.SetActive(false);
			Release(renderTexture);
		}
		return true;
	}
	private void CreateOpaqueSchema()
	{
		cbOpaque = new UnityEngine.Rendering.CommandBuffer();
		cbOpaque.name = "Opaque texture";
		opaqueNameId = Shader.PropertyToID("_OpaqueTexture");
		opaqueRtId = new UnityEngine.Rendering.RenderTargetIdentifier(opaqueNameId);
	}
	//CommandBuffer is added in: camera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, cb);and removed: cam.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, cb); This will draw all current big objects on screen
	private void SetupOpaqueCommand()//we created opaque texture with our supersambple resolution (500rs)
	{
		cbOpaque.Clear();
		// The temporary target matches the main texture's size; the currently active target is
		// copied into it, so later passes can read it under _OpaqueTexture.
		cbOpaque.GetTemporaryRT(opaqueNameId, (int)(Screen.width * instance.resolution * MUI_setup_Scaler.testResolutionDownscale), (int)(Screen.height * instance.resolution * MUI_setup_Scaler.testResolutionDownscale), 0, FilterMode.Bilinear);
		cbOpaque.Blit(UnityEngine.Rendering.BuiltinRenderTextureType.CurrentActive, opaqueRtId);
		cbOpaque.ReleaseTemporaryRT(opaqueNameId);
	}
	private static void CreateRT(out RenderTexture rt, int depth, string name)
	{
		// For example, resolution 0.5 with downscale 1 on a 3840x2160 screen gives a 1920x1080
		// texture.
		float f = instance.resolution * MUI_setup_Scaler.testResolutionDownscale;
		RenderTexture rt1 = new RenderTexture((int)(Screen.width * f), (int)(Screen.height * f), depth);
		rt1.filterMode = FilterMode.Bilinear;
		rt1.name = name;
		rt = rt1;
	}
	private static void Release(RenderTexture rt)
	{
		// The null check makes the first Change, before any texture exists, do nothing here.
		if (rt != null)
		{
			rt.Release();
			Destroy(rt);
		}
	}
	public static string GetResolutionText()
	{
		if (instance == null)
			return "";
		int w = Screen.width;
		int h = Screen.height;
		// Only factors below 1 are applied, and testResolutionDownscale is not included in the
		// reported size.
		if (instance.resolution < 1)
		{
			float r = instance.resolution;
			w = (int)(w * r);
			h = (int)(h * r);
		}
		return w.ToString() + "x" + h.ToString();
	}
	public void Update()
	{
		bool fromInputManager = false;
		if (currentSettingsChecksum != GetChangedSettingsChecksum())
			fromInputManager = true;

		if (fromInputManager)
			Change();
	}
}
