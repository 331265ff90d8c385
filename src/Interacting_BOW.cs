/*
 * A held bow whose secondary action fires arrows taken from the holder's storage.
 * ValidateSecondary and Reload look for an arrow of the prefab's type, and if one is found they
 * copy its mesh and material onto the proxy shown on the bow. UseSecondary pops that arrow from
 * storage, places it at the proxy and launches it toward the screen centre. PreSecondary,
 * UseSecondary and PostSecondary play the pullback, release and pullback-release string
 * animations. Letting go of the bow hides the proxy and clears the reloaded flag.
 */
using Prinelix.Crafting;
using Prinelix.Player;
using FullInspector;
using UnityEngine;

public class Interacting_BOW : ConstructionObject, IChargeable, IAnimatableSecondary
{
    [SerializeField]
    private bool _canUseSecondary;

    /// <summary>
    /// Set by Reload, and cleared after a shot or when the bow is let go.
    /// </summary>
    private bool _reloaded;

    [SerializeField]
    [InspectorHeader("Secondary Animations")]
    private AnimationType _secondaryIdle;

    [SerializeField]
    private AnimationType _secondary;

    [SerializeField]
    private AnimationType _reloadAnimation;

    [SerializeField]
    [InspectorHeader("Secondary Audio")]
    private AudioClip _secondaryChargeClip;

    [SerializeField]
    private AudioClip _secondaryUseClip;

    /// <summary>
    /// Used only for its type, which selects matching arrows in storage and in CanReloadWith.
    /// </summary>
    [SerializeField]
    private Interacting_ARROW _arrowPrefab;

    [SerializeField]
    private float _arrowSpeed;

    [SerializeField]
    private float _arrowSpread = 0.3f;

    /// <summary>
    /// Arrow model on the bow, shown while an arrow is ready and hidden after firing or when the
    /// bow is put away.
    /// </summary>
    [SerializeField]
    private BaseObjectProxy _arrowProxy;

    [SerializeField]
    private BowString _bowString;

    public bool CanUseSecondary
    {
        get { return _canUseSecondary; }
        set { _canUseSecondary = value; }
    }

    public bool Reloaded
    {
        get { return _reloaded; }
    }

    public AnimationType SecondaryIdle
    {
        get { return _secondaryIdle; }
    }

    public AnimationType Secondary
    {
        get { return _secondary; }
    }

    public AnimationType ReloadAnimation
    {
        get { return _reloadAnimation; }
    }

    public AudioClip SecondaryChargeClip
    {
        get { return _secondaryChargeClip; }
    }

    public AudioClip SecondaryUseClip
    {
        get { return _secondaryUseClip; }
    }

    /// <summary>
    /// The base hold runs first. Letting go hides the proxy and clears the reload, and the
    /// bowstring component is enabled only while the bow is held.
    /// </summary>
    public override void Hold(bool holding)
    {
        base.Hold(holding);
        if (!holding)
        {
            _arrowProxy.gameObject.SetActive(false);
            _reloaded = false;
        }

        if (_bowString)
        {
            _bowString.enabled = holding;
        }
    }

    /// <summary>
    /// An item can reload the bow only when its type equals the arrow prefab's type.
    /// </summary>
    public bool CanReloadWith(IPickupable pickupable)
    {
        return pickupable.CType.IType == _arrowPrefab.CType.IType;
    }

    public void Reload()
    {
        // Reloaded reflects whether storage holds an arrow, and ValidateSecondary also shows the
        // proxy as a side effect.
        _reloaded = ValidateSecondary(null);
    }

    /// <summary>
    /// The target argument is ignored, so success depends only on storage holding an arrow. Copying
    /// that arrow's shared mesh and material makes the proxy look like it.
    /// </summary>
    public bool ValidateSecondary(IBase obj)
    {
        Interacting_ARROW arrow = Holder.Instance.Storage.Get<Interacting_ARROW>(_arrowPrefab.CType.IType);
        if (arrow != null)
        {
            _arrowProxy.MeshFilter.sharedMesh = arrow.Proxy.MeshFilter.sharedMesh;
            _arrowProxy.MeshRenderer.sharedMaterial = arrow.Proxy.MeshRenderer.sharedMaterial;
            _arrowProxy.gameObject.SetActive(true);
            return true;
        }

        return false;
    }

    public void PreSecondary()
    {
        if (_bowString)
        {
            _bowString.Pullback();
        }
    }

    public void UseSecondary()
    {
        Interacting_ARROW arrow = Holder.Instance.Storage.Get<Interacting_ARROW>(_arrowPrefab.CType.IType);
        if (arrow != null)
        {
            // The arrow is popped before it is positioned, so storage no longer holds it when it
            // is fired.
            Holder.Instance.Storage.Pop(arrow);

            // Aims at a point five units in front of the screen centre.
            Vector3 screenPos = new Vector3(Screen.width / 2, Screen.height / 2, 5);
            screenPos = Cameras.Main.ScreenToWorldPoint(screenPos);
            arrow.transform.position = _arrowProxy.transform.position;
            arrow.transform.LookAt(screenPos);

            // Keeps the arrow, which appears at the proxy on the bow, from colliding with the
            // bow's own collider.
            Physics.IgnoreCollision(arrow.GetComponent<Collider>(), this.GetComponent<Collider>());
            arrow.ProjectileMovement.enabled = true;

            arrow.ProjectileMovement.Fire();

            // The player's velocity is added to the impulse. For example, running at 4 in the aim
            // direction with _arrowSpeed 20 gives an impulse of 24 along the aim.
            arrow.rigidbody.AddForce(Singleton<PlayerMovement>.Instance.CharacterController.velocity + arrow.transform.forward * _arrowSpeed, ForceMode.Impulse);
            _arrowProxy.gameObject.SetActive(false);
            _reloaded = false;

            if (_bowString)
            {
                _bowString.Release();
            }
        }
    }

    public void PostSecondary()
    {
        if (_bowString)
        {
            _bowString.Pullback_Release();
        }
    }
}
