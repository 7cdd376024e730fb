// Stand-in for UnityEngine.Rendering (Unity engine): CommandBuffer and the identifiers it takes; commands are recorded, not executed.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum CameraEvent { BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer,
		BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque, BeforeImageEffectsOpaque,
		AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha, BeforeImageEffects, AfterImageEffects, AfterEverything }

	public enum BuiltinRenderTextureType { None = 0, CurrentActive = 1, CameraTarget = 2, Depth = 3, DepthNormals = 4, PropertyName = -4, BufferPtr = -3, BindableTexture = -1 }

	public struct RenderTargetIdentifier
	{
		readonly BuiltinRenderTextureType type;
		readonly int nameID;
		readonly Texture texture;

		public RenderTargetIdentifier(BuiltinRenderTextureType type) { this.type = type; nameID = -1; texture = null; }
		public RenderTargetIdentifier(int nameID) { type = BuiltinRenderTextureType.PropertyName; this.nameID = nameID; texture = null; }
		public RenderTargetIdentifier(Texture tex) { type = BuiltinRenderTextureType.BindableTexture; nameID = -1; texture = tex; }

		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
		public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
		public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);

		public override string ToString() => type == BuiltinRenderTextureType.PropertyName ? "NameID " + nameID : texture != null ? texture.name : type.ToString();
	}

	public class CommandBuffer
	{
		readonly List<string> commands = new List<string>();

		public string name { get; set; } = "";

		public void Clear() => commands.Clear();
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) =>
			commands.Add($"GetTemporaryRT {nameID} {width}x{height} depth {depthBuffer} {filter}");
		public void ReleaseTemporaryRT(int nameID) => commands.Add($"ReleaseTemporaryRT {nameID}");
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => commands.Add($"Blit {source} -> {dest}");
	}
}
