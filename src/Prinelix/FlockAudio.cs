using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// The sound of a whole flock: a looping source that plays while the flock's container is
    /// active and glides towards the flock's current waypoint.
    /// </summary>
    public class FlockAudio : MonoBehaviour
    {
        [SerializeField, PREFAB_PROCESSOR_GetComponent]
        private AudioSource _audioSource;

        [SerializeField]
        private float _followSpeed = 3f;

        public AudioSource AudioSource { get { return _audioSource; } }

        public Vector3 TargetPosition { get; set; }

        private void OnEnable()
        {
            AudioSource.loop = true;
            if (AudioSource.clip) AudioSource.Play();
        }

        private void OnDisable()
        {
            AudioSource.Stop();
        }

        private void Update()
        {
            transform.position = Vector3.MoveTowards(transform.position, TargetPosition, _followSpeed * Time.deltaTime);
        }
    }
}
