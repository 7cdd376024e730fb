/*
 * Rewinds its particle system to time zero and plays it on every enable.
 */
using UnityEngine;

public class ResetParticleOnEnable : MonoBehaviour {
    private ParticleSystem particle;

	public void OnEnable () {
        if (particle == null) particle = GetComponent<ParticleSystem>();
        particle.time = 0;
        particle.Play();
	}
}
