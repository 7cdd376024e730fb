/*
 * Builds reflection cubemaps once the object has waited a few frames and moved onto the "Cubemap"
 * layer. A temporary camera first renders the surrounding scene into a 128-pixel cubemap. It then
 * re-renders only the "Cubemap" layer into smaller cubemaps, with PrepareRotation setting global
 * rotation matrices before each pass. Each result is published as a global shader texture, so
 * later passes and other materials read the newest cubemap under the same names. The cubemaps are
 * static and shared by every instance; the camera is created per call and destroyed at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderCubemap : MonoBehaviour {
	public Transform cameraPos;
	public GameObject inside;
	public GameObject outside;
	static Cubemap cubemapGlass;
	static Cubemap cubemap64;
	static Cubemap cubemapBlur32;
	static Cubemap cubemapBlur16;
	static Cubemap cubemapBlur8;
	/// <summary>
	/// Start yields once per count, so the first capture is delayed by five frames.
	/// </summary>
	private int skipFrames = 5;

	public System.Collections.IEnumerator Start() {
		while( skipFrames > 0 ) {
			skipFrames--;
			yield return null;
		}
		// Putting this object on the "Cubemap" layer makes it visible to the later passes, whose
		// culling mask holds only that layer.
		gameObject.layer = LayerMask.NameToLayer( "Cubemap" );
		RenderCM();
	}

	public static float reflectionMul = 1;
	Camera cam;
	Color[][] faceArray;

	/// <summary>
	/// Publishes six global matrices with no translation and unit scale. They rotate by +blurAngle
	/// and -blurAngle degrees: the "X" pair about the Y axis, the "Y" pair about X, and the "Z"
	/// pair about Z.
	/// </summary>
	public void PrepareRotation( float blurAngle ) {
		var mat = new Matrix4x4();
		var q = Quaternion.Euler( 0, blurAngle, 0 );
		mat.SetTRS( Vector3.zero, q, new Vector3( 1, 1, 1 ) );
		Shader.SetGlobalMatrix( "_CubeRotationX1", mat );
		q = Quaternion.Euler( 0, -blurAngle, 0 );
		mat.SetTRS( Vector3.zero, q, new Vector3( 1, 1, 1 ) );
		Shader.SetGlobalMatrix( "_CubeRotationX2", mat );


		q = Quaternion.Euler( blurAngle, 0, 0 );
		mat.SetTRS( Vector3.zero, q, new Vector3( 1, 1, 1 ) );
		Shader.SetGlobalMatrix( "_CubeRotationY1", mat );
		q = Quaternion.Euler( -blurAngle, 0, 0 );
		mat.SetTRS( Vector3.zero, q, new Vector3( 1, 1, 1 ) );
		Shader.SetGlobalMatrix( "_CubeRotationY2", mat );

		q = Quaternion.Euler( 0, 0, blurAngle );
		mat.SetTRS( Vector3.zero, q, new Vector3( 1, 1, 1 ) );
		Shader.SetGlobalMatrix( "_CubeRotationZ1", mat );
		q = Quaternion.Euler( 0, 0, -blurAngle );
		mat.SetTRS( Vector3.zero, q, new Vector3( 1, 1, 1 ) );
		Shader.SetGlobalMatrix( "_CubeRotationZ2", mat );

	}

	public void RenderCM() {
		if(Location.HasTerrain()) {
			transform.position = new Vector3(0.0f, 300.0f ,0.0f);
		}
		// 63 is binary 111111, one bit per cubemap face, so all six faces are rendered.
		UpdateWholeCubemapNow( 63 );
		// The helper object is hidden once capturing is over; UpdateWholeCubemapNow enables it
		// only for the capture passes.
		GetComponent<Renderer>().enabled = false;
	}

	public void UpdateWholeCubemapNow( int faceMask ) {
		// Exit destroys the camera at the end of every call, so it is rebuilt each time; this also
		// resets the culling mask that was changed to "Cubemap" at the previous call.
		if( cam == null ) {
			var go = new GameObject( "CubemapCamera", typeof( Camera ) );
			go.transform.position = transform.position;
			go.transform.rotation = Quaternion.identity;
			cam = go.GetComponent<Camera>();
			cam.farClipPlane = 8000;
			cam.nearClipPlane = 1;
			cam.clearFlags = CameraClearFlags.SolidColor;
			// Dark clear colour written in 0–255 units and divided into Unity's 0–1 range.
			cam.backgroundColor = new Color( 8, 10, 15,255 )/255f;
			if( Player.IsInBase() ) {
				cam.cullingMask = LayerMask.GetMask("Sky") | LayerMask.GetMask("Ground") | LayerMask.GetMask("Hull") | LayerMask.GetMask("Hangar") | LayerMask.GetMask("Stars");
			}
			else {
				cam.cullingMask = LayerMask.GetMask("Sky") | LayerMask.GetMask("Ground") | LayerMask.GetMask("Stars");
			}
			// Kept disabled so it draws only through the explicit RenderToCubemap calls below.
			cam.enabled = false;
		}
		if( cameraPos == null ) {
			cameraPos = transform;
		}
		// When docked, the capture point moves to 3 units above the docked position, overriding
		// cameraPos.
		if( DockingTrigger.GetDockedPos()!=null ) {
			cameraPos.position = DockingTrigger.GetDockedPos().position + Vector3.up * 3;
		}
		cam.transform.position = cameraPos.position;
		// Each cubemap is created only the first time and then reused by all instances and later
		// calls.
		if( cubemapGlass == null )cubemapGlass = new Cubemap( 128, TextureFormat.RGB565, false );
		if( cubemap64 == null )cubemap64 = new Cubemap( 64, TextureFormat.RGB565, false );
		if( cubemapBlur32 == null )cubemapBlur32 = new Cubemap( 32, TextureFormat.RGB565, false );
		if( cubemapBlur16 == null )cubemapBlur16 = new Cubemap( 16, TextureFormat.RGB565, false );
		if( cubemapBlur8 == null )cubemapBlur8 = new Cubemap( 8, TextureFormat.RGB565, false );
		// First pass captures the scene layers. The result is bound to all three sky names so that
		// anything sampling them sees this capture before any smaller cubemap exists.
		cam.RenderToCubemap( cubemapGlass, faceMask );
		cubemapGlass.Apply();
		Shader.SetGlobalTexture( "_SkyCubeGlass", cubemapGlass );
		Shader.SetGlobalTexture( "_SkyCube", cubemapGlass );
		Shader.SetGlobalTexture( "_SkyCubeBlur", cubemapGlass );
		// From here the camera sees only the "Cubemap" layer, which includes this object while its
		// renderer is on. Each pass therefore captures that layer under the globals bound at that
		// moment.
		cam.cullingMask = LayerMask.GetMask("Cubemap");
		GetComponent<Renderer>().enabled = true;
		// The 64, 32 and 8 pixel passes use a 1 degree rotation. Before each pass, _SkyCubeBlur
		// points to the previous result, so the 8 pixel pass is rendered while it holds the 32
		// pixel cubemap.
		PrepareRotation( 1 );
		cam.RenderToCubemap( cubemap64, faceMask );
		cubemap64.Apply();
		Shader.SetGlobalTexture( "_SkyCubeBlur", cubemap64 );
		cam.RenderToCubemap( cubemapBlur32, faceMask );
		cubemapBlur32.Apply();
		Shader.SetGlobalTexture( "_SkyCube", cubemapBlur32 );
		Shader.SetGlobalTexture( "_SkyCubeBlur", cubemapBlur32 );
		cam.RenderToCubemap( cubemapBlur8, faceMask );
		cubemapBlur8.Apply();
		Shader.SetGlobalTexture( "_SkyCubeLightBlur", cubemapBlur8 );
		// The 16 pixel cubemap is rendered four times with angles shrinking from 30 to 15. Each
		// result is republished as _SkyCubeBlur before the next pass.
		PrepareRotation( 30 );
		cam.RenderToCubemap( cubemapBlur16, faceMask );
		cubemapBlur16.Apply();
		Shader.SetGlobalTexture( "_SkyCubeBlur", cubemapBlur16 );
		PrepareRotation( 25 );
		cam.RenderToCubemap( cubemapBlur16, faceMask );
		cubemapBlur16.Apply();
		Shader.SetGlobalTexture( "_SkyCubeBlur", cubemapBlur16 );
		PrepareRotation( 20 );
		cam.RenderToCubemap( cubemapBlur16, faceMask );
		cubemapBlur16.Apply();
		Shader.SetGlobalTexture( "_SkyCubeBlur", cubemapBlur16 );
		PrepareRotation( 15 );
		cam.RenderToCubemap( cubemapBlur16, faceMask );
		cubemapBlur16.Apply();
		Shader.SetGlobalTexture( "_SkyCubeBlur", cubemapBlur16 );
		// The camera must go only after all passes are done; the next call builds a new one.
		Exit();
	}

	void Exit() {
		Destroy( cam.gameObject );
	}
}
