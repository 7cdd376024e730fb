// Stand-in for UnityEngine (Unity engine): ParticleSystem as plain data (play state, module values, the particle list); nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		/// <summary>
		/// Only a constant is held; Unity's MinMaxCurve also holds curves and a mode that says
		/// which of them is used.
		/// </summary>
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float remainingLifetime { get; set; }
		}

		// Modules are views on their system, as in Unity: setting a value through a copy changes the system.
		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
			public float startSpeedMultiplier { get => ps.startSpeedMultiplier; set => ps.startSpeedMultiplier = value; }
			public MinMaxCurve startRotation { get => ps.startRotation; set => ps.startRotation = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
		}

		int maxParticles = 1000;
		float startSpeedMultiplier = 5f;
		MinMaxCurve startRotation;
		MinMaxCurve rateOverTime = 10f;
		Particle[] particles = Array.Empty<Particle>();

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		/// <summary>
		/// Holds only what is set, since nothing plays here; in Unity this position advances while
		/// the system plays.
		/// </summary>
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public int particleCount => particles.Length;

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;

		public int GetParticles(Particle[] output)
		{
			int n = Math.Min(output.Length, particles.Length);
			Array.Copy(particles, output, n);
			return n;
		}
		public void SetParticles(Particle[] input, int size)
		{
			particles = new Particle[Math.Min(size, maxParticles)];
			Array.Copy(input, particles, particles.Length);
		}
	}
}
