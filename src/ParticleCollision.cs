/*
 * Turns particle hits into fire extinguishing. Each collision event the particle system reports is
 * checked for an ExtinguishableFire on the collider it struck, and any fire found is put out.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleCollision : MonoBehaviour
{
    ParticleSystem m_ParticleSystem;
    List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();
    
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();

    }

    void OnParticleCollision(GameObject other)
    {
        Component col = null;
        // The event list is reused on every call. GetCollisionEvents refills it and returns how
        // many entries are valid.
        int numCollisionEvents = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);
        for (int i = 0; i < numCollisionEvents; i++)
        {
            col = m_CollisionEvents[i].colliderComponent;

            ExtinguishableFire f = col.GetComponent<ExtinguishableFire>();
            if (f != null)
            {
                f.Extinguish();
            }
        }
    }
}
