/*
 * Keeps a CPU-side shadow texture covering world x and z from -3000 to 3000, exposed to shaders as
 * _Shadows. Callers stamp shadow pixels and then call Apply to upload them.
 */
using UnityEngine;
using UnityEngine.Profiling;

public class Lightmap : MonoBehaviour
{
	public static Texture2D rt;

	public static int res = 1024;
	/// <summary>
	/// Pixels per world unit, about 0.171 for 1024, so world x 0 maps to pixel 512. It is computed
	/// once at class load, so changing res later leaves it stale.
	/// </summary>
	static float mul = res / 6000f;

	static Color c2 = new Color( 1f, 1f, 1f, 1f );
	static Color c3 = new Color( 0.6f, 0.7f, 0.8f, 1f ) * 0.5f;

	public static void AddShadow( Vector3 v )
	{
		if ( Mathf.Abs( v.x ) > 2950f || Mathf.Abs( v.z ) > 2950f ) return;
		if ( rt == null )
			Init();

		int x = (int) ( ( v.x + 3000 ) * mul );
		int z = (int) ( ( v.z + 3000 ) * mul );
		float dx = Weather.lightmapSunDir.x;
		float dz = Weather.lightmapSunDir.y;
		
		// A dark pixel at the object, then three progressively lighter ones stepping along the sun
		// direction, forming a short trailing shadow.
		rt.SetPixel( x, z, c2 * 0.4f );

		rt.SetPixel( (int)( x + dx ), (int)( z + dz ), c2 * 0.3f );
		rt.SetPixel( (int)( x + dx * 2 ), (int)( z + dz * 2 ), c2 * 0.5f );
		rt.SetPixel( (int)( x + dx * 3 ), (int)( z + dz * 3 ), c2 * 0.7f );
	}

	public static void AddShadowHouse( Vector3 v )
	{
		if ( Mathf.Abs( v.x ) > 2950f || Mathf.Abs( v.z ) > 2950f ) return;
		if ( rt == null )
			Init();

		int x = (int) ( ( v.x + 3000 ) * mul );
		int z = (int) ( ( v.z + 3000 ) * mul );

		rt.SetPixel( x, z, c3 );
	}

	public static void Apply()
	{
		if ( rt != null )
			rt.Apply();
	}

	/// <summary>
	/// Resets every pixel to white; the change only reaches shaders after Apply.
	/// </summary>
	public static void Clear()
	{
		if ( rt == null )
			Init();

		Color col = new Color( 1f, 1f, 1f, 1f );
		for ( int x = 0; x < res; x++ )
			for ( int z = 0; z < res; z++ )
				rt.SetPixel( x, z, col );

	}

	public static void Init()
	{
		rt = new Texture2D( res, res, TextureFormat.RGB24, false );
		rt.wrapMode = TextureWrapMode.Clamp;
		
		Shader.SetGlobalTexture( "_Shadows", rt );
	}
}
