/*
 * Trigger volume for a smoker: colliders with a Smoking component are added to the smoker on entry
 * and removed on exit, and other colliders are ignored.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class SmokingTrigger : MonoBehaviour
    {
        #region Fields
        [SerializeField] private Constructing_SMOKER _smoker;
        #endregion

        #region Unity Methods

        private void OnTriggerEnter(Collider collided)
        {
            var smokable = collided.GetComponent<Smoking>();

            if (!smokable)
            {
                return;
            }

            // The result of adding is not checked here.
            _smoker.AddSmokable(smokable);
        }

        private void OnTriggerExit(Collider collided)
        {
            var smokable = collided.GetComponent<Smoking>();

            if (!smokable)
            {
                return;
            }

            _smoker.RemoveSmokable(smokable);
        }
        #endregion
    }
}
