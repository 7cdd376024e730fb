/*
 * Renders its camera once into a 32x32 texture, reads pixel (5,5) and sets
 * GraphicQuality.maxShadersLOD to 300 if it is lit or 200 if not, then destroys the textures and
 * itself.
 */
using UnityEngine;

public class TestShader: MonoBehaviour
{
	void Start()
	{
		Camera camera = GetComponent< Camera >();
		RenderTexture tempRT = new RenderTexture(32, 32, 0, RenderTextureFormat.ARGB32);
		tempRT.useMipMap = false;
		tempRT.autoGenerateMips = false;
		tempRT.filterMode = FilterMode.Bilinear;
		tempRT.wrapMode = TextureWrapMode.Repeat;
		tempRT.Create();



		camera.targetTexture = tempRT;
		RenderTexture tmp = camera.targetTexture;
		// ReadPixels copies from the active render texture, so it is set here and cleared after.
		RenderTexture.active = tmp;
		camera.Render();
		Texture2D image = new Texture2D( tmp.width, tmp.height, TextureFormat.ARGB32, false );
		image.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
		image.Apply();
		RenderTexture.active = null;

		Color c = image.GetPixel(5, 5);
		// A channel sum of 0.09, e.g. (0.05,0.03,0.01), gives 200.
		if (c.r + c.g + c.b > 0.1f)
		{
			GraphicQuality.maxShadersLOD = 300;
		}
		else
		{
			GraphicQuality.maxShadersLOD = 200;
		}

		Debug.Log("TestShader color=" + c.ToString() + " Max Shaders LOD set to :" + GraphicQuality.maxShadersLOD.ToString());
		Destroy(image);
		Destroy(tempRT);

		Destroy(gameObject);
	}
}
