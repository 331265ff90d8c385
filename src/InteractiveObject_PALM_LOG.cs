/*
 * Represents one piece of a felled palm that stays welded to its neighbours until cut apart. Each
 * piece holds links to the piece above and below, and the lower piece of each pair owns the
 * FixedJoint to the upper one. Destroy cuts at most one link per call, and a piece left with no
 * links turns into a loose Log that can be picked up. Links are saved as neighbour reference ids
 * and rebuilt during deferred loading, where the above link also recreates the joint.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using Prinelix;


public class InteractiveObject_PALM_LOG : InteractiveObject
{
    private FixedJoint _fixedJoint;
    private InteractiveObject_PALM_LOG _connectedAboveLog;
    private InteractiveObject_PALM_LOG _connectedBelowLog;

    /// <summary>
    /// The getter falls back to GetComponent when the field is unset or the joint has been
    /// destroyed.
    /// </summary>
    public FixedJoint FixedJoint
    {
        protected get
        {
            if (!_fixedJoint)
            {
                _fixedJoint = GetComponent<FixedJoint>();
            }
            return _fixedJoint;
        }
        set
        {
            _fixedJoint = value;
        }
    }

    public InteractiveObject_PALM_LOG ConnectedAboveLog
    {
        set
        {
            _connectedAboveLog = value;
        }
    }
    public InteractiveObject_PALM_LOG ConnectedBelowLog
    {
        get
        {
            return _connectedBelowLog;
        }
        set
        {
            _connectedBelowLog = value;
        }
    }

    /// <summary>
    /// Direct neighbours' colliders are included so the given collider ignores the welded pieces
    /// around this one too; EnableCollisionsWithCollider undoes the same set.
    /// </summary>
    public override void DisableCollisionsWithCollider(Collider collider)
    {
        base.DisableCollisionsWithCollider(collider);
        if (_connectedAboveLog)
        {
            for (int i = 0; i < _connectedAboveLog.AllColliders.Length; i++)
            {
                Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider, true);
            }
        }

        if (_connectedBelowLog)
        {
            for (int i = 0; i < _connectedBelowLog.AllColliders.Length; i++)
            {
                Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], collider, true);
            }
        }
    }

    public override void EnableCollisionsWithCollider(Collider collider)
    {
        base.EnableCollisionsWithCollider(collider);

        if (_connectedAboveLog)
        {
            for (int i = 0; i < _connectedAboveLog.AllColliders.Length; i++)
            {
                Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider, false);
            }
        }

        if (_connectedBelowLog)
        {
            for (int i = 0; i < _connectedBelowLog.AllColliders.Length; i++)
            {
                Physics.IgnoreCollision(_connectedBelowLog.AllColliders[i], collider, false);
            }
        }
    }

    public override void Damage(float damage)
    {
        // While welded, the chips appear one unit up along the piece instead of at its pivot.
        Vector3 pos = _fixedJoint ? transform.position + transform.up * 1.0f : transform.position;
        ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.woodChips, pos, new Vector3());


        base.Damage(damage);
    }

    public override void Destroy()
    {
        if (SplitSound)
        {
            Singleton<AudioManager>.Instance.PlaySound(SplitSound, 1, true);
        }

        // A piece with links is not destroyed; its health is refilled and one link is cut below.
        if (!_connectedAboveLog && !_connectedBelowLog)
        {
            //single segment the normal delete the object
            base.Destroy();
        }

        else
        {
            //This will prevent double breaking from explosions and such
            HealthPoints = OriginalHealthPoints;
        }

        // The above link is cut first. In a chain A, B, C from bottom to top, destroying B removes
        // B's joint to C, C becomes a loose Log, and B stays linked to A until it is destroyed
        // again.
        if (_connectedAboveLog)
        {
            if (_connectedAboveLog.ConnectedBelowLog)
            {
                _connectedAboveLog.ConnectedBelowLog = null;
            }
            if (_fixedJoint)
            {
                _fixedJoint.Destroy();
            }
            _connectedAboveLog.CheckSeperated();
            _connectedAboveLog = null;
        }

        else if (_connectedBelowLog)
        {
            // With no above link, the joint to cut belongs to the piece below, since the lower
            // piece owns it.
            if (_connectedBelowLog._fixedJoint)
            {
                _connectedBelowLog._fixedJoint.Destroy();
            }
            _connectedBelowLog.ConnectedAboveLog = null;
            _connectedBelowLog.CheckSeperated();
            _connectedBelowLog = null;
        }

        // This piece becomes a Log only when neither link remains.
        CheckSeperated();
    }

    public void CheckSeperated()
    {
        if (!_connectedAboveLog && !_connectedBelowLog)
        {
            BecomeSeperatedLog();
        }
    }

    private void BecomeSeperatedLog()
    {
        // Renaming, allowing pick-up and refilling health turn the freed piece into an ordinary
        // log.
        Selecting.DisplayName = "Log";
        DisplayName = "Log";
        CanPickUp = true;
        HealthPoints = OriginalHealthPoints;

        if (_connectedBelowLog)
        {
            if (_connectedBelowLog._fixedJoint)
            {
                _connectedBelowLog.FixedJoint.Destroy();
            }
            _connectedBelowLog.ConnectedAboveLog = null;
        }
        _connectedAboveLog = null;
        _connectedBelowLog = null;
    }

    public override JObject Save()
    {
        var data = base.Save();
        if (_connectedAboveLog)
        {
            // Neighbours are stored by ReferenceId, and a missing link is simply left out.
            data.AddField("ConnectedAboveLog", JSerializer.Serialize(_connectedAboveLog.ReferenceId));
        }

        if (_connectedBelowLog)
        {
            data.AddField("ConnectedBelowLog", JSerializer.Serialize(_connectedBelowLog.ReferenceId));
        }
        return data;
    }

    public override void Load(JObject data)
    {
        base.Load(data);
        JObject connectedAboveLogJson = data.GetField("ConnectedAboveLog");
        if (connectedAboveLogJson)
        {
            var connectedAboveLogData = connectedAboveLogJson.GetValue<string>();
            // Deferred so the neighbour exists; only the above link rebuilds a joint, keeping the
            // rule that the lower piece owns it.
            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                var connectedAboveLog = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_PALM_LOG>(connectedAboveLogData);
                if (connectedAboveLog)
                {
                    _connectedAboveLog = connectedAboveLog;
                    _fixedJoint = this.gameObject.AddComponent<FixedJoint>();
                    _fixedJoint.connectedBody = _connectedAboveLog.rigidbody;
                }

                else
                {
                    Debug.LogError("InteractiveObject_PALM_LOG::LoadLevel:: Error finding above log.");
                }
            });

        }
        JObject connectedBelowLogJson = data.GetField("ConnectedBelowLog");
        if (connectedBelowLogJson)
        {
            var connectedBelowLogData = connectedBelowLogJson.GetValue<string>();
            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                var connectedBelowLog = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_PALM_LOG>(connectedBelowLogData);
                if (connectedBelowLog)
                {
                    _connectedBelowLog = connectedBelowLog;
                }
                else
                {
                    Debug.LogError("InteractiveObject_PALM_LOG::LoadLevel:: Error finding below log.");
                }
            });

        }
        // Copies DisplayName onto the selection label after the base load.
        Selecting.DisplayName = DisplayName;
    }
}
