using System;
using UnityEngine;

/// <summary>
/// A component other objects can refer to in save data by ReferenceId, a unique id made once per
/// instance (a clone gets its own) and restored by loading.
/// </summary>
public abstract class SaveableReference : MonoBehaviour
{
    [NonSerialized]
    private string _referenceId;

    public string ReferenceId
    {
        get
        {
            if (string.IsNullOrEmpty(_referenceId))
            {
                _referenceId = Guid.NewGuid().ToString();
            }
            return _referenceId;
        }
        protected set { _referenceId = value; }
    }

    protected virtual void Awake()
    {
        // Every instance starts with a new id, so a copy never shares the id of its original.
        _referenceId = Guid.NewGuid().ToString();
    }
}
