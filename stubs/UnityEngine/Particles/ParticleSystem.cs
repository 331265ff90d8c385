// Stand-in for UnityEngine's ParticleSystem (engine is absent): play state tracked in game time over its duration; no particles are simulated.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool loop = true;
        public float duration = 5f;
        public bool enableEmission = true;
        public float emissionRate = 10f;
        [System.NonSerialized] private bool? _playing;                 // null until Play or Stop: playOnAwake decides
        [System.NonSerialized] private float _startTime = Time.time;   // a play-on-awake system starts when it is created

        // Playing until stopped, or until the duration has passed for a system that does not loop.
        public bool isPlaying
        {
            get
            {
                if (!(_playing ?? playOnAwake)) return false;
                return loop || Time.time - _startTime < duration;
            }
        }

        public bool isStopped { get { return !isPlaying; } }

        public float time { set { _startTime = Time.time - value; } }

        // Without simulated particles a system is alive exactly while it plays.
        public bool IsAlive() { return isPlaying; }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Targets(withChildren))
            {
                if (system.isPlaying && system._playing == true) continue;
                system._playing = true;
                system._startTime = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Targets(withChildren)) system._playing = false;
        }

        // Removes the particles; there are none to remove.
        public void Clear(bool withChildren = true) { }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
