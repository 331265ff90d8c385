/*
 * A throwable spear that can impale a killable object and carry it at its attaching anchor until
 * the player collects it. StabObject is the only place that attaches an object. DamageObject calls
 * it on a hit, and Load calls it to restore an attached object. CollectAttached is the only place
 * that detaches, and it is reached from Interact and Use, which hand the object to the holder. The
 * secondary action drops the spear from the holder and launches it toward the screen centre. Save
 * writes the impaled object either as full prefab data or as a reference id, and Load reads both
 * forms under either of two field names.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Player;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using FullInspector;
using System;
using UnityEngine;

public class ConstructionObject_SPEAR : ProjectileObject, IChargeable, IAnimatableSecondary
{
    [SerializeField]
    private bool _canUseSecondary;

    /// <summary>
    /// When false, StabObject refuses fish, so a fish hit goes to the base damage only if its type
    /// is the shark type.
    /// </summary>
    [SerializeField]
    private bool _canSpearFish;

    [SerializeField]
    [Header("Secondary Animations")]
    private AnimationType _secondaryIdle;

    [SerializeField]
    private AnimationType _secondary;

    [SerializeField]
    private AnimationType _reloadAnimation;

    [SerializeField]
    [Header("Secondary Audio")]
    private AudioClip _secondaryChargeClip;

    [SerializeField]
    private AudioClip _secondaryUseClip;

    /// <summary>
    /// Impulse magnitude applied along the spear's forward axis in UseSecondary.
    /// </summary>
    [SerializeField]
    private float _spearSpeed;

    public bool CanUseSecondary
    {
        get { return _canUseSecondary; }
        set { _canUseSecondary = value; }
    }

    /// <summary>
    /// Starts true and is never reassigned in this class, so the spear always reports itself as
    /// reloaded.
    /// </summary>
    private bool _reloaded = true;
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
    /// The killable object currently impaled on the spear; only StabObject sets it and only
    /// CollectAttached clears it.
    /// </summary>
    private IKillable _attachedChild;

    /// <summary>
    /// While something is impaled, a non-null target is refused. A null target is accepted if
    /// storage can take the impaled object or the holder has nothing current. In every other case,
    /// including when nothing is impaled, the base rule decides.
    /// </summary>
    public override bool ValidatePrimary(IBase obj)
    {
        if (!BravaNia.IsNullOrDestroyed(_attachedChild))
        {
            if (!BravaNia.IsNullOrDestroyed(obj))
            {
                return false;
            }

            if (Holder.Instance.Storage.CanPush(_attachedChild) || BravaNia.IsNullOrDestroyed(Holder.Instance.CurrentObject))
            {
                //Hold spear.
                return true;
            }
        }

        return base.ValidatePrimary(obj);
    }

    /// <summary>
    /// The throw is refused while an object is impaled, so the spear must be emptied before it can
    /// be thrown again.
    /// </summary>
    public bool ValidateSecondary(IBase obj)
    {
        if (!BravaNia.IsNullOrDestroyed(_attachedChild))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Acts only when something is impaled and it can be stored or the hands are empty. It then
    /// runs the base interaction, hands the object to the holder and makes the spear
    /// non-interactive. In every other case it returns false without calling the base.
    /// </summary>
    public override bool Interact()
    {
        if (!BravaNia.IsNullOrDestroyed(_attachedChild))
        {
            if (Holder.Instance.Storage.CanPush(_attachedChild) || BravaNia.IsNullOrDestroyed(Holder.Instance.CurrentObject))
            {
                //Hold spear.
                base.Interact();

                CollectAttached();
                IsInteractive = false;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any impaled object is collected before the base use runs.
    /// </summary>
    public override void Use()
    {
        CollectAttached();
        base.Use();
    }
    public void PreSecondary()
    {

    }

    /// <summary>
    /// The spear leaves the holder before projectile movement is enabled. It is then turned toward
    /// a point in front of the screen centre and pushed with an impulse of _spearSpeed along its
    /// forward axis.
    /// </summary>
    public void UseSecondary()
    {
        Holder.Instance.DropCurrent();

        ProjectileMovement.enabled = true;
        ProjectileMovement.Fire();

        // Integer division: on a 1921 by 1080 screen this gives (960, 540, 7), where the z is the
        // distance in front of the camera.
        var screenPos = new Vector3(Screen.width / 2, Screen.height / 2, 7);
        screenPos = Cameras.Main.ScreenToWorldPoint(screenPos);
        transform.LookAt(screenPos);

        rigidbody.AddForce(this.transform.forward * _spearSpeed, ForceMode.Impulse);
    }

    public void PostSecondary()
    {
    }

    public bool CanReloadWith(IPickupable pickupable)
    {
        return false;
    }

    public void Reload()
    {
    }

    /// <summary>
    /// A hit first tries to impale the object. Only when that fails and the object's type is the
    /// shark type does the base damage run.
    /// </summary>
    public override void DamageObject(IBase obj)
    {
        if (!StabObject(obj))
        {
            if (obj.CType.IType == InteractiveObjectType.ANIMALS_SHARK)
            {
                base.DamageObject(obj);
            }
        }
    }

    /// <summary>
    /// A living target is killed and its rigidbody destroyed, and dead ones skip that step. Then
    /// physics is disabled, projectiles in its children are checked, and it is placed at the anchor
    /// with zero local offset and rotation, with pickup and parenting locked. Returns false for
    /// non-killables, destroyed objects and, unless _canSpearFish is set, fish.
    /// </summary>
    private bool StabObject(IBase obj)
    {
        IKillable child = obj as IKillable;
        if (!BravaNia.IsNullOrDestroyed(child))
        {
            if (!_canSpearFish && child is InteractiveObject_FISH)
            {
                return false;
            }
            _attachedChild = child;

            if (child.IsAlive)
            {
                child.Kill();
                BravaNia.Destroy(child.rigidbody);
            }
            child.DisablePhysics();
            child.transform.CheckForProjectilesInChildren();

            // The object is detached from any current parent before the anchor is set as its new
            // TransformParent.
            child.transform.parent = null;
            child.TransformParent = AttachingAnchor;
            child.Parent();
            child.transform.localPosition = Vector3.zero;
            child.transform.localRotation = Quaternion.identity;
            child.CanPickUp = false;
            child.CanParent = false;

            // Makes the spear interactive so that interacting with it collects the impaled object.
            IsInteractive = true;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Undoes StabObject's locks, re-enables physics and passes the object to the holder's pickup,
    /// then forgets it. Does nothing when nothing is impaled.
    /// </summary>
    private void CollectAttached()
    {
        if (BravaNia.IsNullOrDestroyed(_attachedChild))
        {
            return;
        }

        _attachedChild.EnablePhysics();
        _attachedChild.CanPickUp = true;
        _attachedChild.CanParent = true;
        Holder.Instance.Pickup(_attachedChild, null);
        _attachedChild = null;

        IsInteractive = false;
    }

    /// <summary>
    /// If the spear is in the holder's storage, the impaled object is saved in full as prefab data.
    /// Otherwise only its reference id is written, and Load later looks it up among the loaded
    /// objects.
    /// </summary>
    public override JObject Save()
    {
        JObject jobject = base.Save();

        if (!BravaNia.IsNullOrDestroyed(_attachedChild))
        {
            if (Holder.Instance.Storage.Has(this))
            {
                var childData = SavingUtilities.SavePrefabToJObject(_attachedChild);
                jobject.AddField("AttachedChildData", childData);
            }
            else
            {
                jobject.AddField("AttachedChild", JSerializer.Serialize(_attachedChild.ReferenceId));
            }
        }

        return jobject;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        // Prefab data is read from AttachedChildData or, if that is absent, from childData.
        JObject childdata = data.GetField("AttachedChildData");
        if (!childdata)
        {
            childdata = data.GetField("childData");
        }
        if (childdata)
        {
            // The prefab id recreates the object, which is then loaded from the same data and
            // impaled. If loading fails, the new object is destroyed.
            string prefabID = childdata.GetField("prefab").GetValue<string>();
            GameObject child = Prefabs.CreatePrefabFromId(prefabID);
            if (child)
            {
                InteractiveObject childComp = child.GetComponent<InteractiveObject>();
                if (SavingUtilities.Load(childComp, childdata))
                {
                    StabObject(childComp);
                }
                else
                {
                    Debug.LogError("InteractiveObject_SPEAR::Load:: Error loading manually saved child. Object has now been destroyed.");
                    BravaNia.Destroy(childComp.gameObject);
                }
            }
            else
            {
                Debug.LogError("InteractiveObject_SPEAR::Load:: Error creating manually saved child.");
            }
        }
        else
        {
            // Reference form is read from AttachedChild or, if that is absent, from child.
            JObject childData = data.GetField("AttachedChild");
            if (!childData)
            {
                childData = data.GetField("child");
            }
            if (childData)
            {
                string childReferenceData = childData.GetValue<string>();
                // The lookup runs later through the loader's deferred list, because the referenced
                // object may not exist yet while this spear is loading.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    InteractiveObject child = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(childReferenceData);
                    if (child)
                    {
                        StabObject(child);
                    }
                    else
                    {
                        Debug.LogError("InteractiveObject_SPEAR::Load:: Error finding child.");
                    }
                });
            }
        }
    }
}
