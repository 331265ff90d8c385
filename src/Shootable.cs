/*
 * Exposes an inspector-assignable event that a sticking projectile invokes with its damage value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Shootable : MonoBehaviour {
    [Serializable]
    public class FloatUnityEvent : UnityEvent<float> { }

    [SerializeField]
    FloatUnityEvent _onShot;
    public FloatUnityEvent OnShot {
        get { return _onShot; }
    }
}
