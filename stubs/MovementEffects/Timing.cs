// Stand-in for More Effective Coroutines v1 (MovementEffects.Timing, absent): IEnumerator<float> coroutines
// run each frame by a self-made MonoBehaviour; a yielded float is the Time.time to resume at.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        private sealed class Routine
        {
            public IEnumerator<float> Body;
            public float ResumeAt;
            public IEnumerator<float> WaitingOn;
            public bool Done;
        }

        private static Timing _instance;

        private readonly List<Routine> _routines = new List<Routine>();
        private readonly List<Routine> _startedInStep = new List<Routine>();
        private readonly Dictionary<IEnumerator<float>, Routine> _running =
            new Dictionary<IEnumerator<float>, Routine>(ReferenceEqualityComparer.Instance);
        private Routine _current;
        private Routine _waitOwner;
        private IEnumerator<float> _waitTarget;

        private static Timing Instance
        {
            get
            {
                if (!_instance)
                {
                    var go = new GameObject("Movement Effects");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Timing>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            if (!_instance) _instance = this;
        }

        // Returns the coroutine itself as its handle. Started from outside a coroutine, its first step
        // runs at once; started from inside one, it begins on the next frame.
        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null) return null;
            Timing timing = Instance;
            var routine = new Routine { Body = coroutine };
            timing._running[coroutine] = routine;
            if (timing._current != null)
            {
                timing._startedInStep.Add(routine);
            }
            else
            {
                timing._routines.Add(routine);
                timing.Step(routine);
            }
            return coroutine;
        }

        public static bool KillCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null || !_instance) return false;
            Routine routine;
            if (!_instance._running.TryGetValue(coroutine, out routine)) return false;
            _instance.Finish(routine);
            return true;
        }

        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return Time.time + waitTime;
        }

        // Yielded by a coroutine, parks it until the other one has finished. A finished (or null) target
        // gives 0, i.e. the next frame. The wait applies only to the coroutine that is stepping now and only
        // if its next yield is this NaN; otherwise the target simply runs on its own.
        public static float WaitUntilDone(IEnumerator<float> otherCoroutine)
        {
            if (otherCoroutine == null || !_instance || !_instance._running.ContainsKey(otherCoroutine)) return 0f;
            if (_instance._current != null)
            {
                _instance._waitOwner = _instance._current;
                _instance._waitTarget = otherCoroutine;
            }
            return float.NaN;
        }

        private void Update()
        {
            if (_startedInStep.Count > 0)
            {
                _routines.AddRange(_startedInStep);
                _startedInStep.Clear();
            }
            float now = Time.time;
            int count = _routines.Count;
            for (int i = 0; i < count; i++)
            {
                Routine routine = _routines[i];
                if (routine.Done) continue;
                if (routine.WaitingOn != null)
                {
                    if (_running.ContainsKey(routine.WaitingOn)) continue;
                    routine.WaitingOn = null;
                }
                else if (routine.ResumeAt > now)
                {
                    continue;
                }
                Step(routine);
            }
            _routines.RemoveAll(r => r.Done);
        }

        private void Step(Routine routine)
        {
            Routine outer = _current;
            _current = routine;
            _waitOwner = null;
            _waitTarget = null;
            bool alive;
            try
            {
                alive = routine.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                alive = false;
            }
            finally
            {
                _current = outer;
            }
            if (!alive || routine.Done)
            {
                Finish(routine);
                return;
            }
            float resumeAt = routine.Body.Current;
            if (float.IsNaN(resumeAt))
            {
                if (_waitOwner == routine && _running.ContainsKey(_waitTarget)) routine.WaitingOn = _waitTarget;
                resumeAt = 0f;
            }
            routine.ResumeAt = resumeAt;
            _waitOwner = null;
            _waitTarget = null;
        }

        private void Finish(Routine routine)
        {
            routine.Done = true;
            Routine registered;
            if (_running.TryGetValue(routine.Body, out registered) && registered == routine) _running.Remove(routine.Body);
        }
    }
}
