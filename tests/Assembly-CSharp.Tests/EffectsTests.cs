using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Visual effects under the player loop (60 frames a second): what each script changes frame by frame.
	public class EffectsTests
	{
		/// <summary>
		/// A new object per script. Pass renderer false for scripts that only move a transform or
		/// set global shader values.
		/// </summary>
		static T Add<T>(string name, bool renderer = true) where T : Component
		{
			GameObject g = new GameObject(name);
			if (renderer)
			{
				g.AddComponent<MeshFilter>();
				g.AddComponent<MeshRenderer>();
			}
			return g.AddComponent<T>();
		}

		// hologram offset, scrolling textures and a pulsing shader value change with the frames.
		[Fact]
		public void MaterialEffectsChangeShaderValuesEachFrame()
		{
			TestWorld.Fresh();
			// No renderer is needed: this script sets the global "HologramOffset".
			Add<AnimateShaderVariable>("Hologram", false);
			ScrollUV scroll = Add<ScrollUV>("Belt");
			scroll.speed = new Vector2(1, 0.5f);
			AutoScrollMaterialOffset auto = Add<AutoScrollMaterialOffset>("Screen");
			auto.speedX = -2;
			PulseShaderParam pulse = Add<PulseShaderParam>("Glow");
			pulse.target = pulse.GetComponent<Renderer>();
			pulse.paramName = "_Glow";
			pulse.maxVal = 1;
			pulse.speed = 2;

			EngineHost.RunFrames(20);
			float rising = pulse.target.material.GetFloat("_Glow");
			EngineHost.RunFrames(25);
			float falling = pulse.target.material.GetFloat("_Glow");
			EngineHost.RunFrames(1);
			// After 20 frames at 60 a second, a third of a second has passed. At speed 2 that
			// gives 2/3, still rising toward maxVal 1.
			Assert.Equal(20 / 30f, rising, 2);
			Assert.InRange(falling, 0.3f, 0.99f);   // turned back at the top
			Assert.True(pulse.target.material.GetFloat("_Glow") < falling);
			EngineHost.RunFrames(14);
			// 20 + 25 + 1 + 14 frames make one second, so each offset equals its speed per second:
			// 6, then (1, 0.5), then -2.
			Assert.Equal(6f, Shader.GetGlobalFloat("HologramOffset"), 2);
			Assert.Equal(1f, scroll.GetComponent<Renderer>().material.mainTextureOffset.x, 2);
			Assert.Equal(0.5f, scroll.GetComponent<Renderer>().material.mainTextureOffset.y, 2);
			Assert.Equal(-2f, auto.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 2);
		}

		// a station ring turns, a part swings by a sine, a sinking ship goes down and is removed, a marker moves its parent, a lamp stays upright.
		[Fact]
		public void MotionScriptsMoveTransformsOverTime()
		{
			TestWorld.Fresh();
			RotateStationRing ring = Add<RotateStationRing>("Ring", false);
			TransformAnimation swing = Add<TransformAnimation>("Crane", false);
			swing.positionSpeedX = 1;
			swing.positionDeltaX = 10;
			SinkingShip ship = Add<SinkingShip>("Wreck", false);
			ship.transform.position = new Vector3(0, -49.5f, 0);
			GameObject parent = new GameObject("Zeppelin");
			ChangeParentPosition marker = Add<ChangeParentPosition>("Marker", false);
			marker.transform.parent = parent.transform;
			marker.transform.localPosition = new Vector3(0, 0, 30);
			marker.delay = 0.5f;
			// The parent is tilted 30 degrees, so the lamp counters with 330 (-30) to stay
			// upright.
			parent.transform.localEulerAngles = new Vector3(30, 0, 0);
			Transform lamp = Add<StayVertical>("Lamp", false).transform;
			lamp.parent = parent.transform;

			EngineHost.RunFrames(1);
			float angle0 = ring.transform.localEulerAngles.z;
			Vector3 mark = marker.transform.position;
			Assert.Equal(330f, lamp.localEulerAngles.x, 1);
			EngineHost.RunFrames(60);
			float turned = Mathf.DeltaAngle(angle0, ring.transform.localEulerAngles.z);
			// The ring turns about five degrees in one second.
			Assert.InRange(Mathf.Abs(turned), 4.4f, 6.1f);
			// 61 frames is 61/60 s; at speed 1 and delta 10 the offset is 10·sin(61/60).
			Assert.Equal(10 * Mathf.Sin(61 / 60f), swing.transform.localPosition.x, 2);
			Assert.True(ship.transform.position.y < -49.5f);
			Assert.True((mark - parent.transform.position).magnitude < 1e-3f); // the marker moved its parent onto its place
			// One frame after moving its parent, the marker is removed.
			EngineHost.RunFrames(1);
			Assert.True(marker == null);
			EngineHost.RunFrames(300);
			Assert.True(ship == null);
		}

		// the star sky is one cached mesh of 3000 quads on a 6500 m sphere, tilted 23 degrees; a generated tree's
		// leaves use only the columns of its sprite sheet; the tree camera sets its axes for the billboard shader.
		[Fact]
		public void SkyStarsAndGeneratedTreesBuildTheirMeshes()
		{
			TestWorld.Fresh();
			StarsGenerator sky = Add<StarsGenerator>("Stars");
			Mesh stars = sky.GetComponent<MeshFilter>().sharedMesh;
			// 3000 quads of 4 vertices each give 12000 vertices.
			Assert.Equal(12000, stars.vertexCount);
			// Every 97th vertex is sampled; each must lie on the 6500 m sphere.
			Assert.All(stars.vertices.Where((v, i) => i % 97 == 0), v => Assert.Equal(6500f, v.magnitude, 0));
			Assert.Equal(23f, sky.transform.localEulerAngles.z, 2);
			// A second generator gets the same cached mesh, not a new one.
			Assert.Same(stars, Add<StarsGenerator>("Stars2").GetComponent<MeshFilter>().sharedMesh);

			TreeGenerator tree = Add<TreeGenerator>("Tree");
			tree.shape = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(0.5f, 1), new Keyframe(1, 0));
			tree.fullLight = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
			tree.fullShadow = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
			tree.maxLeaves = 60;
			tree.Init();
			Mesh leaves = tree.GetComponent<MeshFilter>().sharedMesh;
			Assert.True(leaves.vertexCount >= 40, leaves.vertexCount + " vertices");
			Assert.All(leaves.uv, uv => Assert.InRange(uv.x, 0f, 1f));
			Assert.All(leaves.vertices, v => Assert.InRange(v.y, 0f, tree.height));

			Transform cam = Add<TreeCameraUpdate>("TreeCamera", false).transform;
			cam.eulerAngles = new Vector3(0, 90, 0);
			EngineHost.RunFrames(1);
			// Yawed 90 degrees, the camera's right axis (1,0,0) turns to (0,0,-1).
			Assert.True(((Vector3)(Shader.GetGlobalVector("_CameraRight")) - new Vector3(0, 0, -1)).magnitude < 1e-4f);
		}

		// a blinking mark shows on its beat only while blinking is asked; an icon shakes after its delay and settles;
		// a panel flies in from its start mark; a pulse follows its curve.
		[Fact]
		public void UiAnimationsFollowTheirTiming()
		{
			TestWorld.Fresh();
			MUI_effect_Blink blink = Add<MUI_effect_Blink>("Alert");
			Renderer lamp = blink.GetComponent<Renderer>();
			GameObject gift = new GameObject("Gift");
			gift.SetActive(false); // as in a prefab: the delay is set before Awake
			ShakeIcon shake = gift.AddComponent<ShakeIcon>();
			shake.initDelay = 0.5f;
			shake.shakeTime = 1;
			gift.SetActive(true);
			GameObject from = new GameObject("From");
			from.transform.position = new Vector3(-100, 0, 0);
			GameObject panelGo = new GameObject("Panel");
			// Kept inactive so the start mark and timing are set before the script's OnEnable
			// runs.
			panelGo.SetActive(false);
			panelGo.transform.position = new Vector3(20, 0, 0);
			OnEnableMoveAnim fly = panelGo.AddComponent<OnEnableMoveAnim>();
			fly.startPosition = from;
			fly.moveTime = 1;
			fly.speedPow = 1;
			panelGo.SetActive(true);
			MUI_effect_Pulse pulse = Add<MUI_effect_Pulse>("Pulse");
			pulse.scale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 2));

			EngineHost.RunFrames(20);
			Assert.False(lamp.enabled);
			// 20 frames of a one-second linear move cover a third of the 120 from -100, putting it
			// near -60.
			Assert.InRange(panelGo.transform.position.x, -70f, -55f); // a third of the way from the start mark
			blink.SetBlink(true);
			bool seenOn = false, seenOff = false;
			float maxShake = 0;
			for (int i = 0; i < 60; i++)
			{
				EngineHost.RunFrames(1);
				seenOn |= lamp.enabled;
				seenOff |= !lamp.enabled;
				maxShake = Mathf.Max(maxShake, Mathf.Abs(Mathf.DeltaAngle(0, shake.transform.localEulerAngles.z)));
			}
			Assert.True(seenOn && seenOff);
			// The shake stays within about six degrees.
			Assert.InRange(maxShake, 3f, 6.01f);
			Assert.Equal(20f, panelGo.transform.position.x, 2);
			Assert.InRange(pulse.transform.localScale.x, 1.3f, 1.5f); // 80 frames into a 3 s ease from 1 to 2
			EngineHost.RunFrames(60);
			// 140 frames after it began, the 0.5 s delay and 1 s shake are long over, so the icon
			// is back at zero.
			Assert.Equal(0f, shake.transform.localEulerAngles.z);
		}
	}
}
