/*
 * Perch point for one bird species that registers itself with the LandingSpotController singleton
 * on Start and unregisters when destroyed. FlockChild and Occupied are set from outside. A spot
 * destroyed while holding a bird sends that bird into TakingOff.
 */
using UnityEngine;

namespace Prinelix
{
    public class LandingSpot : MonoBehaviour
    {
        public event EmptyEventHandler Landed;
        private LandingSpotController _landingSpotController;
        [SerializeField]
        private FlockSpecies _species;
        public FlockSpecies Species
        {
            get { return _species; }
        }
        public FlockChild FlockChild { get; set; }
        public bool Occupied { get; set; }
        protected virtual void OnLanded()
        {
            if (Landed != null) Landed();
        }
        void Start()
        {
            _landingSpotController = Singleton<LandingSpotController>.Instance;
            _landingSpotController?.AddLandingSpot(this);
        }
        void OnDestroy()
        {
            if (FlockChild) FlockChild.CurrentState = FlockChildState.TakingOff;
            _landingSpotController?.RemoveLandingSpot(this);
        }
        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            // Scene-view marker: a cyan wire sphere of radius 0.3 at the spot.
            Gizmos.DrawWireSphere(transform.position, 0.3f);
        }
    }
}
