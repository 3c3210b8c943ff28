/*
 * Spawns small white particles at each point where baseParticle's particles hit an object,
 * emitting them from collisionParticle.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlesCollision : MonoBehaviour
{
    public ParticleSystem collisionParticle;
    public ParticleSystem baseParticle;
    private static readonly Color32 color = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Reused buffer that GetCollisionEvents refills on each call, so no new list is made per
    /// collision.
    /// </summary>
    private readonly List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

    private void EmitHit(ParticleSystem p, ref Vector3 pos)
    {
        // The integer Random.Range excludes its maximum, so each hit emits 2 to 4 particles, one
        // per pass.
        for (int i = Random.Range(2, 5); i > 0; i--)
        {
            // The y velocity is drawn from 1 to 3 and x and z from -2 to 2, so the particles
            // always rise while scattering sideways.
            var side = Random.Range(1f, 3f);
            var fw = Random.Range(-2f, 2f);
            var rw = Random.Range(-2f, 2f);
            var size = Random.Range(0.05f, 0.1f);
            var emitParams = new ParticleSystem.EmitParams
            {
                position = pos,
                velocity = new Vector3(rw, side, fw),
                startLifetime = 0.75f,
                startSize = size,
                startColor = color
            };
            p.Emit(emitParams, 1);
        }
    }

    private void OnParticleCollision(GameObject obj)
    {
        if (collisionParticle != null && baseParticle != null)
        {
            var numCollisionEvents = baseParticle.GetCollisionEvents(obj, collisionEvents);

            for (var i = 0; i < numCollisionEvents; i++)
            {
                var pos = collisionEvents[i].intersection;
                EmitHit(collisionParticle, ref pos);
            }
        }
    }
}
