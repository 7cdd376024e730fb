using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Platform and graphics setup, shared utilities, developer tools.
	public class StartConfigTests
	{
		// store-specific objects stay only on their store; the shader test sets the shader level; the frame cap follows simple camera.
		[Fact]
		public void PlatformAndGraphicsSetup()
		{
			TestWorld.Fresh();
			GameObject steamOnly = new GameObject("SteamLink");
			steamOnly.SetActive(false);
			// The fields are set before activation, which is when the condition is applied.
			PlatformCondition pc = steamOnly.AddComponent<PlatformCondition>();
			pc.destroyIfNotShow = true;
			pc.showIfWindowsOther = false;
			steamOnly.SetActive(true);
			EngineHost.RunFrames(1);
			// Unity's == reports a destroyed object as null, although the C# reference remains, so
			// Assert.Null would not pass here.
			Assert.True(steamOnly == null); // Windows without Steam: hidden and removed

			GameObject cam = new GameObject("ShaderTestCamera");
			cam.AddComponent<Camera>();
			cam.AddComponent<TestShader>();
			GameObject fps = new GameObject("FPS");
			fps.AddComponent<Cap_FPS>();
			MUI_data.Set((int)eCheck.simple_camera, false);
			EngineHost.RunFrames(2);
			Assert.Equal(300, GraphicQuality.maxShadersLOD); // the test camera's picture is not black: full shaders
			Assert.True(cam == null);
			Assert.Equal(60, Application.targetFrameRate);

			MUI_data.Set((int)eCheck.simple_camera, true);
			// A newly started Cap_FPS picks up the changed setting.
			new GameObject("FPS2").AddComponent<Cap_FPS>();
			EngineHost.RunFrames(1);
			Assert.Equal(30, Application.targetFrameRate);
			// The setting is put back for later tests.
			MUI_data.Set((int)eCheck.simple_camera, false);
		}

		// shared utilities: number formats, colour hex, the 256-bit set and its text form.
		[Fact]
		public void SharedUtilities()
		{
			TestWorld.Fresh();
			Assert.Equal("1.234.567", 1234567.ToNumberFormat());
			Assert.Equal("999", 999.ToNumberFormat());
			// The decimal separator depends on the culture, so it is normalised before comparing.
			Assert.Equal("1.50k", GameExtensions.AbbreviateNumber(1500).Replace(',', '.'));
			Assert.Equal("0", GameExtensions.AbbreviateNumber(0));
			Assert.Equal("Frontier", "frontier".UppercaseFirst());
			Assert.Equal("", "".UppercaseFirst());
			// Components are clamped and scaled by 255: 1 gives FF, 0.503 gives 128 (80), and -1
			// gives 00.
			Assert.Equal("#FF8000", ColorTypeConverter.ToRGBHex(new Color(1f, 0.503f, -1f)));

			ByteList set = new ByteList();
			set.Add(0);
			set.Add(200);
			set.Add(255);
			ByteList copy = new ByteList();
			// The text form writes all 256 places, so the copy must match exactly.
			copy.FromString(set.ToString()); // all 256 places
			Assert.True(copy.Contains(200) && copy.Contains(255) && copy.Contains(0));
			Assert.False(copy.Contains(1));
			Assert.Equal(set.ToString(), copy.ToString());
		}

		// developer tools stay out of a player build: tester ship name and editor-only objects remove themselves.
		[Fact]
		public void DeveloperToolsStayOutOfThePlayerBuild()
		{
			TestWorld.Fresh();
			Assert.False(Platform.editor);
			GameObject shipName = new GameObject("CurrentShipName");
			shipName.AddComponent<TextMesh>();
			shipName.AddComponent<CurrentShipName>();
			GameObject editorOnly = new GameObject("EditorOnly");
			editorOnly.AddComponent<EditorOnlyObject>();
			EngineHost.RunFrames(1);
			Assert.True(shipName == null);
			Assert.True(editorOnly == null);
		}
	}
}
