/*
 * Runs the player's boost and its heat, which all instances share through static fields. On is
 * called each frame the boost input is held: it raises the temperature and sets either throttle or
 * side thrusters. Update lets the engine cool once the working counter has run out. After the
 * temperature passes 1, boosting stays locked until a later On call finds it below 0.67. Update
 * also starts and stops the looped boost and thruster sounds from the plane's throttle and
 * thruster flag.
 */
using UnityEngine;

public class Accelerate : MonoBehaviour {
	static float		temperature	= 0;
	static bool			canStart	= true;
	static int			working		= 0;
	
	float				boostStartTime;
	AudioSource			boostAS;
	AudioSource			thrustAS;

	void Start () {
		
	}

	void Update () {
		// Cooling is scaled by the engine multiplier and divided by overdrive, and it waits until
		// working reaches zero, so the heat holds while the boost is in use.
		if(temperature > 0 && working < 1 && PlayerSquadron.GetPlaneBody() != null) temperature = Mathf.Max(0, temperature - Time.deltaTime * (0.3f * EnergyConfig.GetEngineMul() / PlayerSquadron.GetPlaneBody().overdrive));
		if(working > 0) working--;

		BoostAudio();
		ThrustersAudio();
	}

	void OnDestroy () {
		if(boostAS != null) {
			boostAS.Stop();
			boostAS = null;
		}

		if(thrustAS != null) {
			thrustAS.Stop();
			thrustAS = null;
		}
	}

	public static bool IsOn() { return working > 0; }

	public static float GetTemperature() { return temperature; }

	public static void Brake() {
		if(working > 0) return;
		PlayerSquadron.GetPlaneBody().sii.trottle = 0.5f;
	}

	public static void Reset() { temperature = 0; }

	public static void On(Vector2 joystick) {
		if(!canStart) {
			canStart = temperature < 0.67f;
			return;
		}
		
		// Update counts this down by one per frame, so IsOn stays true for a frame after the last
		// On call.
		working = 2;
		if(Mathf.Abs(joystick.x) > 0.7f) {
			PlayerSquadron.GetPlaneBody().sii.trusters = true;
			PlayerSquadron.GetPlaneBody().sii.trottle = 0.5f;
			temperature += Time.deltaTime / PlayerSquadron.GetPlaneBody().overdrive;
		} else {
			PlayerSquadron.GetPlaneBody().sii.trottle = 2;
			if(!AimComputer.IsAiming()) PlaneCamera.SetFOV(80);
		}

		// This adds to the earlier increment on the sideways path, so sideways boosting heats
		// twice as fast as forward boosting.
		temperature += Time.deltaTime * 1 / PlayerSquadron.GetPlaneBody().overdrive;
		if(temperature > 1) canStart = false;
	}

	public void BoostAudio() {
		PlaneBody pb = PlayerSquadron.GetPlaneBody();
		if(pb == null) return;
		float t = pb.GetTrottle();

		if(boostAS == null && t > 1.02f) {
			boostAS = SoundManager.PlayLooped(eSoundFX.boost_loop, pb.gameObject);
			// The start sound plays at most once every 3 seconds, even if the loop restarts
			// sooner.
			if(boostStartTime < Time.time) {
				boostStartTime = Time.time + 3;
				SoundManager.Play(eSoundFX.boost_start, pb.gameObject);
			}
		} else if(boostAS && t < 1.01f) {
			boostAS.Stop();
			boostAS = null;
		}
		// Volume rises with throttle above 1; for example, throttle 2 gives the full sound slider
		// volume.
		if(boostAS) boostAS.volume = (t - 1) * MUI_data.GetFloat(eSlider.soundFX);
	}

	public void ThrustersAudio() {
		PlaneBody pb = PlayerSquadron.GetPlaneBody();
		if(pb == null) return;
		float t = pb.GetTrottle();

		if(thrustAS == null && pb.sii.trusters) {
			thrustAS = SoundManager.PlayLooped(eSoundFX.trusters_loop, pb.gameObject);
			return;
		}

		if(thrustAS && !pb.sii.trusters) {
			thrustAS.Stop();
			thrustAS = null;
		}
	}
}
