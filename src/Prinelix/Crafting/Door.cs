/*
 * Drives one door leaf. Awake turns the hinge axis and swing direction into a signed unit axis,
 * and RotateDoor sets the leaf's local rotation to an angle about that axis. The range, durations
 * and LeanTween ease types are only exposed for a caller that animates the leaf.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Door : MonoBehaviour
    {
        public enum DoorHingeAxis
        {
            X,
            Y,
            Z
        }

        public enum Direction
        {
            In,
            Out
        }

        [SerializeField] private DoorHingeAxis _doorHingeAxis = DoorHingeAxis.Y;
        [SerializeField] private Direction _direction = Direction.Out;

        [SerializeField] private float _rangeOfMotion = 120f;
        /// <summary>
        /// Durations are in seconds: 0.4 to open and 1 to close.
        /// </summary>
        [SerializeField] private float _openingDuration = 400f / 1000f;
        [SerializeField] private float _closingDuration = 1000f / 1000f;
        [SerializeField] private LeanTweenType _openingEaseType = LeanTweenType.easeInOutCubic;
        [SerializeField] private LeanTweenType _closingEaseType = LeanTweenType.easeOutBounce;

        private Vector3 _axis;

        #region Properties
        public float RangeOfMotion
        {
            get { return _rangeOfMotion; }
        }

        public float OpeningDuration
        {
            get { return _openingDuration; }
        }

        public float ClosingDuration
        {
            get { return _closingDuration; }
        }

        public LeanTweenType OpeningEaseType
        {
            get { return _openingEaseType; }
        }

        public LeanTweenType ClosingEaseType
        {
            get { return _closingEaseType; }
        }

        public Vector3 Axis
        {
            get { return _axis; }
        }
        #endregion

        private void Awake()
        {
            // In flips the sign, so Y with In gives the axis (0,-1,0) and positive angles swing
            // the other way.
            int m = _direction == Direction.In ? -1 : 1;
            switch (_doorHingeAxis)
            {
                case DoorHingeAxis.X:
                    _axis = new Vector3(1 * m, 0, 0);
                    break;
                case DoorHingeAxis.Y:
                    _axis = new Vector3(0, 1 * m, 0);
                    break;
                case DoorHingeAxis.Z:
                    _axis = new Vector3(0, 0, 1 * m);
                    break;
            }
        }

        public void RotateDoor(float rotation)
        {
            // Sets an absolute local rotation rather than adding to the current one: 120 on axis
            // (0,1,0) gives Euler(0,120,0), 0 gives identity, and before Awake the zero axis gives
            // identity for any angle.
            transform.localRotation = Quaternion.Euler(rotation * _axis);
        }
    }
}
