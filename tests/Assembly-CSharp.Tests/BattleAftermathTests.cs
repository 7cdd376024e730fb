using UnityEngine;
using Xunit;

namespace GameTests
{
	// What follows the shots: wrecks, kill scores, the music of the battle, and tilt steering on a device with an accelerometer.
	public class BattleAftermathTests
	{
		/// <summary>
		/// At 44100 samples a second, 44100 * 300 samples make a 300 second clip, longer than any
		/// run of frames in these tests.
		/// </summary>
		static AudioClip Clip(string name) => new AudioClip { name = name, samples = 44100 * 300, frequency = 44100 };

		// the music object of the scene: an audio source and its songs, ambient at full volume, battle at half
		static MusicManager2 Music(eMusic type)
		{
			GameObject go = new GameObject("Music");
			// The object stays inactive while type and clips are set, so the component wakes only
			// at SetActive(true) with both in place.
			go.SetActive(false);
			go.AddComponent<AudioSource>();
			MusicManager2 m = go.AddComponent<MusicManager2>();
			m.type = type;
			m.clips = new[] {
				new Song { type = eMusic.ambient, nextType = eMusic.ambient, clip = Clip("ambient") },
				new Song { type = eMusic.battle, nextType = eMusic.battle, clip = Clip("battle"), volume = 0.5f } };
			go.SetActive(true);
			return m;
		}

		// the ambient music fades in; with enemies in the battle the mixer turns it to battle music at the slider's volume
		[Fact]
		public void MusicTurnsToBattleWhileEnemiesAreAlive()
		{
			TestWorld.Fresh();
			AudioSource audio = Music(eMusic.ambient).GetComponent<AudioSource>();
			FlightTests.MissionScene(1, eShip.P_interceptor_A);
			new GameObject("MusicMixer").AddComponent<MusicMixer>();
			EngineHost.RunFrames(60);
			Assert.Equal("ambient", audio.clip.name);
			Assert.True(audio.isPlaying);
			// 60 * 7 more frames give the mixer time to see the enemies and turn to the battle
			// song.
			EngineHost.RunFrames(60 * 7);
			Assert.Equal("battle", audio.clip.name);
			// The battle song plays at 0.5 of the music slider; the upper bound leaves a little
			// room above that.
			Assert.InRange(audio.volume, MUI_data.GetFloat(eSlider.Music) * 0.5f, MUI_data.GetFloat(eSlider.Music) * 0.55f);
		}

		// the music of the next scene is handed to the one that plays on; in the level editor the music falls silent
		[Fact]
		public void NextSceneMusicIsHandedOnAndTheEditorSilencesIt()
		{
			TestWorld.Fresh();
			MusicManager2 first = Music(eMusic.ambient);
			AudioSource audio = first.GetComponent<AudioSource>();
			EngineHost.RunFrames(10);
			MusicManager2 second = Music(eMusic.battle);
			EngineHost.RunFrames(60 * 5);
			// Unity's == counts a destroyed object as null, which Assert.Null would not.
			Assert.True(second == null);
			Assert.Equal("battle", audio.clip.name);
			LevelEditorScene.Build();
			EngineHost.RunFrames(10);
			Assert.False(audio.isPlaying);
		}

		// a fighter shot down leaves its wreck flying on; the wreck bursts when it hits something
		[Fact]
		public void ShotDownFighterLeavesAWreckThatBurstsOnContact()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			EngineHost.RunFrames(60);
			Hull enemy = FlightTests.EnemyAhead(300);
			EngineHost.RunFrames(2);
			enemy.Kill();
			EngineHost.RunFrames(2);
			// The kill destroys the hull within these two frames and leaves a wreck in its place.
			Assert.True(enemy == null);
			PlaneDestroyed wreck = Object.FindObjectOfType<PlaneDestroyed>();
			// The wreck has no parent, so it moves on by itself and not with the destroyed ship.
			Assert.Null(wreck.transform.parent);
			Vector3 at = wreck.transform.position;
			EngineHost.RunFrames(30);
			Assert.NotEqual(at, wreck.transform.position);
			// The collision is sent straight to the wreck as the physics would send it.
			wreck.SendMessage("OnTriggerEnter", new GameObject("rock").AddComponent<BoxCollider>());
			EngineHost.RunFrames(1);
			Assert.True(wreck == null);
		}

		/// <summary>
		/// Each section gets front and back slots 10 units ahead of and behind its centre, so
		/// neighbouring sections 20 apart meet at their slots.
		/// </summary>
		static Transform Section(string name, Transform body, float z)
		{
			Transform t = new GameObject(name).transform;
			t.parent = body;
			t.localPosition = new Vector3(0, 0, z);
			foreach (string slot in new[] { "_Slot_Front", "_Slot_Back" })
			{
				Transform s = new GameObject(slot).transform;
				s.parent = t;
				s.localPosition = new Vector3(0, 0, slot == "_Slot_Front" ? 10 : -10);
			}
			return t;
		}

		// a destroyed capital ship breaks in two at its middle; the halves drift apart and sink
		[Fact]
		public void DestroyedCapitalShipBreaksIntoTwoWrecks()
		{
			TestWorld.Fresh();
			GameObject ship = new GameObject("Cruiser");
			ship.SetActive(false);
			ship.AddComponent<PlaneBody>();
			ship.AddComponent<Hull>().maxHP = 3000;
			ship.AddComponent<DestroyBigShip>();
			Transform body = new GameObject("_ShipHull").transform;
			body.parent = ship.transform;
			// Sections at z -30, -10, 10 and 30; the middle break gives sections 2 and 3 to the
			// front wreck.
			for (int i = 0; i < 4; i++) Section("section" + i, body, i * 20 - 30);
			ship.SetActive(true);
			EngineHost.RunFrames(2);
			ship.GetComponent<Hull>().Kill();
			EngineHost.RunFrames(2);
			Assert.True(ship == null);
			GameObject front = GameObject.Find("Destroyed f"), back = GameObject.Find("Destroyed b");
			Assert.Equal(new[] { "section2", "section3" }, new[] { front.transform.GetChild(0).name, front.transform.GetChild(1).name });
			Assert.Equal(2, back.transform.childCount);
			// Gap and height are taken right after the break; both must change over the next
			// frames.
			float gap = front.transform.position.z - back.transform.position.z;
			float y = front.transform.position.y;
			EngineHost.RunFrames(60 * 2);
			Assert.True(front.transform.position.z - back.transform.position.z > gap);
			Assert.True(front.transform.position.y < y);
		}

		// the combo counter of the battle HUD
		static ComboKill ComboHud()
		{
			GameObject go = new GameObject("ComboKill");
			ComboKill c = go.AddComponent<ComboKill>();
			c.text = new GameObject("comboText").AddComponent<TextMesh>();
			c.progress = new GameObject("progress").AddComponent<MeshRenderer>();
			c.progress2 = new GameObject("progress2").AddComponent<MeshRenderer>();
			c.audioSource = go.AddComponent<AudioSource>();
			c.comboBreak = Clip("comboBreak");
			c.combos = new AudioClip[15];
			for (int i = 0; i < 15; i++) c.combos[i] = Clip("combo" + i);
			return c;
		}

		// the player picks a downloaded community campaign whose author turned its leaderboard on or off
		static void PlayCampaign(bool leaderboard)
		{
			// Only the "l" field differs between the two calls, turning the campaign's leaderboard
			// on or off.
			const string id = "Social__lb_test";
			SaveWrapper.SetString(SocialCampaignLoader.GetSavedCampaignKey(id),
				"{\"ld\":{\"u\":\"lb\",\"r\":true,\"l\":" + (leaderboard ? "true" : "false") + ",\"ch\":\"\",\"s\":{\"nodes\":[],\"nations\":\"OOOOOOOOOOOOO\"}}}");
			Player.Init();
			Player.SetCurrentCampaign(id);
			Player.LoadCurrentCampaign();
		}

		// two enemies shot down by the player, the first after the combo window of the battle start has run out
		static int ScoreOfTwoKills()
		{
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			// 60 * 16 frames let the combo window of the battle start run out, so the first kill
			// scores alone.
			EngineHost.RunFrames(60 * 16);
			int score = Player.GetScore();
			for (int n = 0; n < 2; n++)
			{
				Hull enemy = FlightTests.EnemyAhead(120);
				EngineHost.RunFrames(1);
				// At 1 HP a single plasma hit kills; up to 60 frames of fire are allowed for it to
				// land.
				enemy.SetHP(1);
				for (int i = 0; i < 60 && enemy != null; i++)
				{
					FlightTests.Steering().firePlasma = true;
					EngineHost.RunFrames(1);
				}
				Assert.True(enemy == null);
			}
			return Player.GetScore() - score;
		}

		// on a leaderboard campaign the first kill scores 1, a second within the combo time scores the combo, shown on the HUD
		[Fact]
		public void KillsInQuickSuccessionScoreACombo()
		{
			TestWorld.Fresh();
			PlayCampaign(true);
			ComboKill hud = ComboHud();
			// The first kill scores 1; the second, within the combo time, scores 2.
			Assert.Equal(1 + 2, ScoreOfTwoKills());
			Assert.True(hud.text.gameObject.activeSelf);
			Assert.Equal("COMBO x2", hud.text.text);
		}

		// without a leaderboard the kills give experience but no score; a missing hull gives nothing
		[Fact]
		public void KillsScoreNothingWithoutLeaderboard()
		{
			TestWorld.Fresh();
			PlayCampaign(false);
			ComboKill hud = ComboHud();
			Assert.Equal(0, ScoreOfTwoKills());
			// A kill with no hull must neither score nor throw.
			ComboKill.Kill(null, true);
			Assert.StartsWith("2|", Skills.GetSaveString());
			Assert.False(hud.text.gameObject.activeSelf);
		}

		// on a device with an accelerometer, calibrating takes the held tilt as level; tilting from it steers the ship
		[Fact]
		public void CalibratedTiltSteersTheShip()
		{
			TestWorld.Fresh();
			Platform.haveAccelerometer = true;
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			// This tilt is held while calibrating, so it becomes level and the joystick reads
			// zero.
			InputHost.SetAcceleration(new Vector3(0, -0.5f, -0.5f));
			PlaneSteering.CallibrateAccelerometer();
			EngineHost.RunFrames(120);
			PlaneBody pb = PlayerSquadron.GetPlaneBody();
			// Only x and y of the joystick are compared.
			Assert.Equal(Vector2.zero, (Vector2)pb.sii.joystick);
			// From level, x rises by 0.2 and z by 0.2, and both joystick axes must swing past
			// -0.3.
			InputHost.SetAcceleration(new Vector3(0.2f, -0.5f, -0.3f));
			EngineHost.RunFrames(60);
			Assert.True(pb.sii.joystick.x < -0.3f);
			Assert.True(pb.sii.joystick.y < -0.3f);
		}
	}
}
