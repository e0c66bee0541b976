using UnityEngine;

/// <summary>
/// A fire that water particles put out; putting it out again does nothing more.
/// </summary>
public class ExtinguishableFire : MonoBehaviour
{
    public ParticleSystem fireParticleSystem;

    public void Extinguish()
    {
        fireParticleSystem.Stop();
    }
}
