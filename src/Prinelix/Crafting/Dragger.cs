/*
 * Lets the player grab a physics object under the crosshair, pull it around with a spring joint,
 * and then drop or throw it. CheckInput, polled through the controller supplied to Initialize,
 * starts the Drag coroutine when the drag key is pressed. Drag takes control from that controller,
 * moves the joint's rigidbody each frame, and restores the object's physics settings when it ends.
 * A FreezeUsingEvent turns polling off and on through _poll.
 */
using System.Collections; using Prinelix.Events; using Prinelix.Utilities; using UnityEngine;

namespace Prinelix.Crafting {
  /// <summary>Dragger: Implementation for dragging logic in a level.</summary>
  public class Dragger : MonoBehaviour, IInputHandler {
    /// <summary>
    /// Lift added to the joint's target so the held point stays a little above the surface the ray
    /// hits.
    /// </summary>
    private const float DRAGGING_OFFSET_Y = 0.2f;

    private IInputController _controller;
    private Raycaster _raycaster;

    [SerializeField]
    private LayerMask _draggingLayerMask;

    [SerializeField]
    private SpringJoint _draggingJoint;
    /// <summary>
    /// Body of the spring joint; moving it pulls the connected object along.
    /// </summary>
    private Rigidbody _draggingJointRigidbody;

    private IDraggable _draggable;
    private bool _isDragging;

    void Awake() {
      _draggingJointRigidbody = _draggingJoint.GetComponent<Rigidbody>();
    }

    void Start() {
      EventManager.AddListener<FreezeUsingEvent>(EventManager_FreezeUsing);
    }

    /// <summary>
    /// Must run before CheckInput, which reads _raycaster.
    /// </summary>
    public void Initialize(IInputController controller, Raycaster raycaster) {
      _controller = controller; _raycaster = raycaster;
    }

    void OnDestroy() {
      EventManager.RemoveListener<FreezeUsingEvent>(EventManager_FreezeUsing);
    }

    void EventManager_FreezeUsing(FreezeUsingEvent e) {
      _poll = !e.Freeze;
    }

    /// <summary>
    /// Does nothing when the raycaster has no current object or polling is frozen. Otherwise the
    /// joint is moved to the ray hit point and connected there, and the hit distance becomes the
    /// fixed holding distance.
    /// </summary>
    public void CheckInput() {
      if (_raycaster.CurrentObject == null || !_poll) {
        return;
      }

      if (CInput.GetKeyDown("DragObject")) {
        IDraggable draggable = _raycaster.CurrentObject as IDraggable;
        if (draggable != null && draggable.CanDrag) {
          _draggable = draggable;
          _draggingJoint.connectedBody = _draggable.rigidbody;
          _draggingJoint.transform.position = _raycaster.LastHitInfo.point;
          _draggingJoint.anchor = Vector3.zero;
          StartCoroutine(Drag(_raycaster.LastHitInfo.distance));
        }
      }
    }

    private IEnumerator Drag(float distance) {
      _controller.TakeControl(this);
      _isDragging = true;
      bool throwObject = false;

      _draggable.IsDragging = true;

      // Interpolation and collision mode are saved for restoring afterwards. Heavy drag and
      // continuous collision make the object follow the joint smoothly and keep it from tunnelling
      // while held.
      RigidbodyInterpolation interpolation = _draggable.rigidbody.interpolation;
      CollisionDetectionMode collisionDetection = _draggable.rigidbody.collisionDetectionMode;

      _draggable.rigidbody.drag = 8.0f;
      _draggable.rigidbody.angularDrag = 8.0f;
      _draggable.rigidbody.isKinematic = false;
      _draggable.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
      _draggable.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

      while (!_draggable.IsNullOrDestroyed() && _isDragging) {
        EventManager.RaiseEvent(new FreezeMainMenuEvent(true));

        if (_draggable.IsNullOrDestroyed()) {
          yield return null;
        }

        Ray ray = Cameras.Main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        RaycastHit hit;

        // The target is the first hit on the dragging layers within the grab distance, or
        // otherwise the point at that distance along the view ray.
        if (Physics.Raycast(ray, out hit, distance, _draggingLayerMask)) {
          _draggingJointRigidbody.MovePosition(hit.point + new Vector3(0, DRAGGING_OFFSET_Y, 0));
        } else {
          _draggingJointRigidbody.MovePosition(ray.GetPoint(distance) + new Vector3(0, DRAGGING_OFFSET_Y, 0));
        }

        // Releasing the drag key, the object refusing drag, or pressing UseItem ends the loop;
        // only UseItem marks a throw.
        if (CInput.GetKeyUp("DragObject") || !_draggable.CanDrag) {
          _isDragging = false;
        }

        if (CInput.GetButtonDown("UseItem")) {
          throwObject = true;
          _isDragging = false;
        }

        yield return null;
      }

      if (!_draggable.IsNullOrDestroyed()) {
        _draggable.IsDragging = false;
        // Drag values come back from the draggable's CurrentDrag and CurrentAngularDrag rather
        // than from saved copies.
        _draggable.rigidbody.drag = _draggable.CurrentDrag;
        _draggable.rigidbody.angularDrag = _draggable.CurrentAngularDrag;
        _draggable.rigidbody.interpolation = interpolation;
        _draggable.rigidbody.collisionDetectionMode = collisionDetection;
        _draggingJoint.connectedBody = null;

        if (throwObject) {
          // A throw adds 6 units per second of velocity along the camera's forward, regardless of
          // mass.
          _draggable.rigidbody.AddForce(Cameras.Main.transform.forward * 6.0f, ForceMode.VelocityChange);
        }

        _draggable = null;
      }

      // Control and the main menu are released even if the object was destroyed mid-drag.
      _isDragging = false;
      _controller.ReleaseControl();
      EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
    }

    /// <summary>
    /// Cleared by a FreezeUsingEvent whose Freeze is true, which blocks new drags in CheckInput.
    /// </summary>
    private bool _poll = true;
  }
}
