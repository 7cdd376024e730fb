/*
 * Shifts every live particle in the listed systems by the object's own movement when it jumps far
 * in one frame, so effects keep their place relative to it. Awake seeds lastPos, LateUpdate
 * measures each frame's move, and MoveParticles offsets particles through the shared m_Particles
 * buffer.
 */
using UnityEngine;

public class ParticleMover : MonoBehaviour 
{
	public ParticleSystem[] particle;
	
	private Vector3 lastPos;
	
	public ParticleSystem.Particle[] m_Particles;  // Particles in the current frame
		
	public void Awake()
	{
		lastPos = transform.position;
	}
	
	public void LateUpdate()
	{
		Vector3 move = transform.position - lastPos;
		// A squared length of 10000 means 100 units, so smaller moves leave the particles alone.
		if (move.sqrMagnitude > 10000)
		{
			foreach(ParticleSystem sys in particle)
			{
			MoveParticles(sys, move);
		}
		}
		lastPos = transform.position;
	}
	
	public void MoveParticles(ParticleSystem m_System, Vector3 offset)
	{
		// Allocate ParticleSystem.Particle array
		if (m_Particles == null || m_Particles.Length < m_System.main.maxParticles)
		{
			m_Particles = new ParticleSystem.Particle[m_System.main.maxParticles];
		}
		
		int numParticlesAlive = m_System.GetParticles(m_Particles);
	
		for (int i = 0; i < numParticlesAlive; i++)
		{
			
			m_Particles[i].position += offset;
		}
		// Apply the particle changes to the particle system
		m_System.SetParticles(m_Particles, numParticlesAlive);	
	}	
}
