/*
 * Keeps a fixed ring of map-dot positions and, each time one is added, pushes all of them into the
 * attached particle system as stationary particles. Start sizes both arrays to maxDecals and parks
 * every slot at (1000, 1000, 1000). Refresh parks them again, which clears the trail.
 */
using UnityEngine;

public class MapParticlePool : MonoBehaviour
{
    ParticleSystem m_particleSystem;
    public int maxDecals = 100;
    int decalCount = 0;
    public float decalSizeMin = 0.5f;
    public float decalSizeMax = 1.5f;

    Vector3[] decalPosition;

    ParticleSystem.Particle[] particles;

    void Start()
    {
        m_particleSystem = GetComponent<ParticleSystem>();

        particles = new ParticleSystem.Particle[maxDecals];

        decalPosition = new Vector3[maxDecals];
        for (int i = 0; i < maxDecals; i++)
        {
            decalPosition[i] = new Vector3(1000, 1000, 1000);
        }
    }

    public void AddPos(Vector3 pos)
    {
        AddParticle(pos);
        UpdateParticles();
    }

    void AddParticle(Vector3 p)
    {
        // When the ring is full, writing wraps to slot 0 and overwrites the oldest dot; with
        // maxDecals at 100, the 101st position replaces the first.
        if (decalCount >= maxDecals)
        {
            decalCount = 0;
        }

        if (decalPosition == null)
        {
            return;
        }

        decalPosition[decalCount] = p;

        decalCount++;
    }

    //generates a decal particle system with each decal staying stationary relative to the parent system
    public void UpdateParticles()
    {

        if (decalPosition == null)
        {
            return;
        }

        // Every slot is sent, including parked ones, at a fixed size of 0.01 instead of the size
        // fields.
        for (int i = 0; i < decalPosition.Length; i++)
        {
            particles[i].position = decalPosition[i];
            particles[i].rotation3D = Vector3.zero;
            particles[i].startSize = 0.01f;
            particles[i].startColor = Color.white;
        }

        m_particleSystem.SetParticles(particles, particles.Length);
    }

    public void Refresh()
    {
        for (int i = 0; i < maxDecals; i++)
        {
            decalPosition[i] = new Vector3(1000, 1000, 1000);
        }

        UpdateParticles();
    }

}
