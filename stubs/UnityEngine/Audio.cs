// Stand-in for UnityEngine's AudioClip and AudioSource and UnityEngine.Audio's AudioMixer and
// AudioMixerSnapshot: no sound is made; the playing state, mixer values and the active
// snapshot are kept for the game and tests to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        AudioClip current;
        public float pitch = 1f;
        bool playing;
        /// <summary>As in Unity, giving the source a clip stops it.</summary>
        public AudioClip clip { get => current; set { current = value; playing = false; } }
        /// <summary>Every clip given to PlayOneShot, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>The snapshot last transitioned to.</summary>
        public static AudioMixerSnapshot active { get; private set; }

        public void TransitionTo(float timeToReach) => active = this;
    }
}
