/*
 * Keeps one scene-wide set of ParticleSystem objects and replays them at requested positions,
 * rotations or colours. Callers pick a system by index into Particles or by GameObject name. Each
 * call moves that same system and plays it, so the set works as reused effect instances rather
 * than spawning new ones.
 */
using UnityEngine;

public class ParticleController: MonoBehaviour
{
    public static ParticleController Instance;

    public ParticleSystem[] Particles;

    /// <summary>
    /// The first instance is kept; any later one is destroyed at once together with its GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void PlayAtPosition(int explosionIndex, Vector3 position)
    {
        Particles[explosionIndex].transform.position = position;
        Particles[explosionIndex].Play();
    }

    public void PlayAtPosition(string particleName, Vector3 position)
    {
        ParticleSystem particle = FindParticleByName(particleName);
        particle.transform.position = position;
        particle.Play();
    }

    public void PlayAtPosition(int explosionIndex, Vector3 position, Quaternion rotation)
    {
        Particles[explosionIndex].transform.position = position;
        Particles[explosionIndex].transform.rotation = rotation;
        Particles[explosionIndex].Play();
    }

    public void PlayAtPosition(string particleName, Vector3 position, Quaternion rotation)
    {
        ParticleSystem particle = FindParticleByName(particleName);
        particle.transform.position = position;
        particle.transform.rotation = rotation;
        particle.Play();
    }

    /// <summary>
    /// Returns the first entry whose GameObject name matches exactly, or null when none does.
    /// </summary>
    private ParticleSystem FindParticleByName(string particleName)
    {
        for (int i = 0; i < Particles.Length; i++)
        {
            if (Particles[i].name == particleName)
            {
                return Particles[i];
            }
        }

        return null;
    }

    /// <summary>
    /// startColor is written to the system's main module, so it persists on that system for later
    /// plays through the other overloads.
    /// </summary>
    public void PlayAtPosition(int explosionIndex, Vector3 position, Color color)
    {
        Particles[explosionIndex].transform.position = position;
        var mainModule = Particles[explosionIndex].main;
        mainModule.startColor = color;
        Particles[explosionIndex].Play();
    }
}
