/*
 * Each frame, destroys this object once its particle system has stopped and no particles remain.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoCleanParticleSystem : MonoBehaviour
{
    public virtual void Update()
    {
        if (!particleSystem)
        {
            return;
        }

        if (!particleSystem.isPlaying && particleSystem.particleCount <= 0)
        {
            // Detaching first keeps child objects alive after the destroy.
            transform.DetachChildren();
            Destroy(gameObject);
        }
    }

    public virtual void Main()
    {
    }
}
