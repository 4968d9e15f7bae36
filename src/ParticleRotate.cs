/*
 * Rotates live particles once so each faces along its velocity. RotateParticles starts a coroutine
 * that waits frame by frame until the system has particles, sets their z rotation, then writes
 * them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleRotate : MonoBehaviour
{
    private ParticleSystem particleSystem;
    private ParticleSystem.Particle[] particles;
    
    private void Awake()
    {
        particleSystem = GetComponent<ParticleSystem>();
        // Sized to the main module's maximum so GetParticles can copy every live particle.
        particles = new ParticleSystem.Particle[particleSystem.main.maxParticles];
    }

    public void RotateParticles()
    {
        StartCoroutine("Rotate");
    }

    IEnumerator Rotate()
    {
        int count;

        while ((count = particleSystem.GetParticles(particles)) == 0)
        {
            yield return null;
        }

        for (int i = 0; i < count; i++)
        {
            Vector2 velocity = particles[i].velocity;
            float rotationAngle = Mathf.Atan2(velocity.y, velocity.x)*Mathf.Rad2Deg;
            // E.g. a particle moving straight up gives an angle of 90, so z becomes 90.
            particles[i].rotation3D = new Vector3(0, 0, 180 - rotationAngle);
        }
        particleSystem.SetParticles(particles, count);
    }
}
