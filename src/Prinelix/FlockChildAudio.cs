using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The call of a single bird, heard while it sits idle on a landing spot.
    /// </summary>
    public class FlockChildAudio : MonoBehaviour
    {
        [SerializeField, PREFAB_PROCESSOR_GetComponent]
        private AudioSource _audioSource;

        public void Play()
        {
            if (!_audioSource.isPlaying) _audioSource.Play();
        }

        public void Stop()
        {
            _audioSource.Stop();
        }
    }
}
