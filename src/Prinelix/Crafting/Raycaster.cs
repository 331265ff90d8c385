/*
 * Each CheckInput call casts a ray through the centre of the main camera's screen, up to
 * RAYCASTING_DISTANCE and against the mask, then resolves the hit to a BaseObject. When that
 * object changes, listeners get LeaveObject for the old one and then EnterObject for the new one.
 * When nothing usable is hit, the current object is left and cleared. _left records the last
 * object reported as left, so the same leave is not reported twice in a row.
 */
using Prinelix.Events;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Raycaster : MonoBehaviour, IInputHandler
	{
		public const float RAYCASTING_DISTANCE = 2.5f;

		[SerializeField] LayerMask _raycastingMask;
		public LayerMask RaycastingMask { get { return _raycastingMask; } }

        /// <summary>
        /// The current target, and the object that LeaveObject reports when the ray moves off it.
        /// </summary>
        [SerializeField] BaseObject _currentObject;
		public IBase CurrentObject { get { return _currentObject; } }

		Ray _ray;
		public Ray Ray { get { return _ray; } }

		RaycastHit _lastHitInfo;
		public RaycastHit LastHitInfo { get { return _lastHitInfo; } }

        IInputController _controller;

        /// <summary>
        /// The last object passed to LeaveObject; entering clears it so that the next leave always
        /// fires.
        /// </summary>
        IBase _left;

		public Condition IsBusy;

        public event RaycasterEventHandler EnterObject;
        protected virtual void OnEnterObject(IBase obj)
        {
            _left = null;
            if (EnterObject != null)
            {
                EnterObject(obj);
            }
        }

        public event RaycasterEventHandler LeaveObject;
        protected virtual void OnLeaveObject(IBase obj)
        {
            // After looking away from A, the first miss fires Leave(A) and the next miss fires
            // Leave(null) once. From then on _left is null and further misses stay silent.
            if(_left != obj)
            {
                if(LeaveObject != null)
                {
                    LeaveObject(obj);
                }
                _left = obj;
            }
        }

		public void Initialize(IInputController controller)
        {
            _controller = controller;
        }

        void OnDestroy()
        {
            EnterObject = null;
            LeaveObject = null;
        }

        public void CheckInput()
        {
            _ray = Cameras.Main.ScreenPointToRay(
                new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));

            RaycastHit _hit;
            if (Physics.Raycast(_ray, out _hit, RAYCASTING_DISTANCE, _raycastingMask))
            {
                BaseObject _object = null;

                // A projectile is resolved from the collider itself. Anything else needs an
                // attached rigidbody, and falls back to the object a RagdollChild on that
                // rigidbody points to.
                if (_hit.collider.gameObject.layer == Layers.PROJECTILES)
                {
                    _object = _hit.collider.GetComponent<BaseObject>();
                }
                else
                {
                    if (_hit.rigidbody)
                    {
                        _object = _hit.rigidbody.GetComponent<BaseObject>();
                        if (!_object)
                        {
                            var ragdollChild = _hit.rigidbody.GetComponent<RagdollChild>();
                            if (ragdollChild)
                            {
                                _object = ragdollChild.InteractiveObject;
                            }
                        }
                    }
                }

                // Null check.
                if (_object == null)
                {
                    DeselectCurrentObject();
                }
                else if (_currentObject == null || _currentObject.gameObject.GetInstanceID() != _object.gameObject.GetInstanceID())
                {
                    _lastHitInfo = _hit;

                    if (_currentObject)
                    {
                        OnLeaveObject(_currentObject);
                    }

                    _currentObject = _object;


                    OnEnterObject(_currentObject);
                }
            }
            else
            {
                DeselectCurrentObject();
            }
        }

        private void DeselectCurrentObject()
        {
            OnLeaveObject(_currentObject);
            _currentObject = null;
        }

		/// <summary>
		/// Unlike DeselectCurrentObject, this fires LeaveObject directly and skips the _left check,
		/// so it fires even when that object was already reported.
		/// </summary>
		public void Reset()
		{
			if(LeaveObject != null)
				LeaveObject(_currentObject);
			_currentObject = null;
		}
	}
}
