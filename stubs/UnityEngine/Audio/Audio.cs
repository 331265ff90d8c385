// Stand-in for UnityEngine's audio components and AudioMixer (engine is absent): values kept (the last clip played, the mixer's parameters), playback tracked by clip length in game time, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        // Clips are blank placeholders (the sounds are not shipped): they hold no samples, so they last no time.
        public float length { get { return 0f; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        // What the inspector shows (m_*): the volume and the last clip played, a one-shot too.
        public float m_Volume = 1f;
        [System.NonSerialized] public AudioClip m_PlayedClip;
        public float volume { get { return m_Volume; } set { m_Volume = value; } }
        public float pitch = 1f;
        public bool loop;
        public int priority = 128;
        [System.NonSerialized] private bool _playing;
        [System.NonSerialized] private float _startTime;

        // Playing from Play until Stop, or until the clip has run out (a looping clip never does).
        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null) return false;
                if (loop) return true;
                float speed = System.Math.Abs(pitch);
                return speed > 0f && Time.time - _startTime < clip.length / speed;
            }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
            if (clip != null) m_PlayedClip = clip;
        }

        public void Stop() { _playing = false; }

        // One-shots overlay the source without changing its state; the last one is kept (what was heard).
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { m_PlayedClip = clip; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonanceQ = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // The exposed parameters as last set (the inspector shows them).
        public readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }
    }
}
