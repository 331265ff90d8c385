using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the creature AI. A state is an enum value; the subclass declares, under the value's
/// name, <c>void X_Update()</c> (run every frame while in X) and optional
/// <c>IEnumerator X_EnterState()</c> / <c>X_ExitState()</c> (run as coroutines when the state changes).
/// </summary>
public abstract class StateMachine<T> : MonoBehaviour where T : StateMachine<T>
{
    class StateMethods
    {
        public MethodInfo Update;
        public MethodInfo Enter;
        public MethodInfo Exit;
    }

    // Handlers per concrete type and state name, found once by reflection.
    static readonly Dictionary<Type, Dictionary<string, StateMethods>> _lookup = new Dictionary<Type, Dictionary<string, StateMethods>>();

    private Enum _currentState;
    private StateMethods _state;

    /// <summary>
    /// Assigning another value runs the old state's _ExitState, then the new state's _EnterState;
    /// assigning the current value again does nothing.
    /// </summary>
    public Enum CurrentState
    {
        get { return _currentState; }
        set
        {
            if (Equals(_currentState, value)) return;

            var previous = _state;
            _currentState = value;
            _state = value == null ? null : GetStateMethods(value.ToString());

            if (previous != null) Run(previous.Exit);
            // An exit handler may already have moved on to another state.
            if (_state != null && Equals(_currentState, value)) Run(_state.Enter);
        }
    }

    protected void Update()
    {
        if (_state != null && _state.Update != null)
            _state.Update.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    void Run(MethodInfo routine)
    {
        // Unity starts no coroutine on an inactive object.
        if (routine == null || !gameObject.activeInHierarchy) return;
        StartCoroutine((IEnumerator)routine.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
    }

    StateMethods GetStateMethods(string state)
    {
        var type = GetType();
        Dictionary<string, StateMethods> states;
        if (!_lookup.TryGetValue(type, out states))
            _lookup[type] = states = new Dictionary<string, StateMethods>();

        StateMethods methods;
        if (!states.TryGetValue(state, out methods))
        {
            methods = new StateMethods
            {
                Update = FindMethod(type, state + "_Update", typeof(void)),
                Enter = FindMethod(type, state + "_EnterState", typeof(IEnumerator)),
                Exit = FindMethod(type, state + "_ExitState", typeof(IEnumerator))
            };
            states[state] = methods;
        }
        return methods;
    }

    static MethodInfo FindMethod(Type type, string name, Type returnType)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            var method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            if (method != null && method.ReturnType == returnType) return method;
        }
        return null;
    }
}
