// Stand-in for Unity's audio (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer), particles and
// Animator: nothing is heard or drawn; each keeps what it was asked to do.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();
        /// <summary>
        /// Always false here; Unity gives true while the source plays its clip.
        /// </summary>
        public bool isPlaying => false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => played.Add(clip);
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
    }

    public class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position, velocity;
            public float startLifetime, startSize;
            public Color32 startColor;
        }

        public int emitted, plays;
        public readonly List<EmitParams> emits = new List<EmitParams>();

        /// <summary>Collision events that the physics would report, queued by the host or a test.</summary>
        public readonly List<ParticleCollisionEvent> collisions = new List<ParticleCollisionEvent>();

        public void Emit(int count) => emitted += count;

        public void Emit(EmitParams emitParams, int count)
        {
            emitted += count;
            emits.Add(emitParams);
        }

        public void Play() => plays++;

        /// <summary>
        /// The other object is ignored, and every queued event is handed over and then cleared, so
        /// a second call gets none; Unity gives only the collisions with that object.
        /// </summary>
        public int GetCollisionEvents(GameObject other, List<ParticleCollisionEvent> events)
        {
            events.Clear();
            events.AddRange(collisions);
            collisions.Clear();
            return events.Count;
        }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public void SetTrigger(string name) => lastTrigger = name;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
