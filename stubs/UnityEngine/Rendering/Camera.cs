// Stand-in for UnityEngine (Unity engine): Camera with real perspective/orthographic screen maths; rendering only clears the target.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		readonly Dictionary<CameraEvent, List<CommandBuffer>> buffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
		float fixedAspect = -1f;

		// The first enabled camera tagged "MainCamera".
		public static Camera main => Array.Find(allCameras, c => c.CompareTag("MainCamera"));
		public static Camera[] allCameras => Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled);

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// Pixel area on the target: the render texture when there is one, else the screen.
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		public float aspect
		{
			get => fixedAspect > 0f ? fixedAspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
			set => fixedAspect = value;
		}

		// Point in camera space at depth z for a screen position.
		Vector3 ScreenToCamera(Vector3 p, float z)
		{
			Rect pr = pixelRect;
			float vx = (p.x - pr.x) / pr.width * 2f - 1f, vy = (p.y - pr.y) / pr.height * 2f - 1f;
			float halfH = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(vx * halfH * aspect, vy * halfH, z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * ScreenToCamera(position, position.z);

		// A ray from the near plane through the screen point: from the eye for perspective, along the view for orthographic.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToCamera(position, nearClipPlane);
			Quaternion rot = transform.rotation;
			Vector3 dir = orthographic ? rot * Vector3.forward : rot * near;
			return new Ray(transform.position + rot * near, dir);
		}

		// Nothing is drawn: the target is only cleared as the clear flags say.
		public void Render()
		{
			if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
				targetTexture.Fill(backgroundColor);
		}
		public bool RenderToCubemap(Cubemap cubemap) => RenderToCubemap(cubemap, 63);
		public bool RenderToCubemap(Cubemap cubemap, int faceMask) => cubemap != null;

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (!buffers.TryGetValue(evt, out var list)) buffers[evt] = list = new List<CommandBuffer>();
			list.Add(buffer);
		}
		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (buffers.TryGetValue(evt, out var list)) list.RemoveAll(b => b == buffer);
		}
		public CommandBuffer[] GetCommandBuffers(CameraEvent evt) => buffers.TryGetValue(evt, out var list) ? list.ToArray() : Array.Empty<CommandBuffer>();
	}
}
