/*
 * Marks the BaseObject it sits on as a platform, and between OnEnter and OnExit switches its
 * rigidbody to extrapolation and blocks dragging. OnEnter saves the rigidbody's interpolation mode
 * before overriding it, and OnExit puts the saved mode back, so calls must come in enter-then-exit
 * pairs. Calibrated shows which of the two ran last.
 */
using UnityEngine;
using Prinelix.Crafting;

public class MovingPlatform : MonoBehaviour
{
    [SerializeField]
    private BaseObject _baseObject;
    private RigidbodyInterpolation _interpolation;
    private bool _canDrag;
    public bool Calibrated;
    private IPlatform _platform;

    public IPlatform Platform
    {
        get
        {
            return _platform;
        }
    }

    private void Awake()
    {
        if (!_baseObject)
            _baseObject = GetComponent<BaseObject>();

        _platform = _baseObject as IPlatform;
        _platform.IsPlatform = true;
    }

    public void OnEnter()
    {
        if (_platform == null) return;

        _canDrag = false;
        _platform.CanDrag = false;

        _interpolation = _platform.rigidbody.interpolation;
        _platform.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
        Calibrated = true;
    }

    public void OnExit()
    {
        if (_platform == null)
            return;

        _platform.CanDrag = true;        
        _platform.rigidbody.interpolation = _interpolation;
        Calibrated = false;
    }
}
