// Stand-in for UnityEngine's Animation, Animator and their clips and states (engine is absent): states and parameters kept, nothing is played.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        /// <summary>
        /// This stub has no setter and never assigns a length, so every clip reports 0 seconds,
        /// unlike Unity, which gives the clip's duration.
        /// </summary>
        public float length { get; }
    }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference exists) { return exists != null; }
    }

    public sealed class AnimationState : TrackedReference
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; private set; }
        public AnimationClip clip { get; private set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    // The legacy animation component: one state per clip name (a state is made on first use of a name).
    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] private List<string> m_ClipNames = new List<string>();
        [NonSerialized] private List<AnimationState> _states;

        private List<AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    for (int i = 0; i < m_Clips.Count; i++) _states.Add(new AnimationState(m_ClipNames[i], m_Clips[i]));
                    if (clip != null && _states.Find(s => s.name == clip.name) == null) _states.Add(new AnimationState(clip.name, clip));
                }
                return _states;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = States.Find(s => s.name == name);
                // An unknown name gets a new state with no clip here, unlike Unity, which returns
                // null for a name it has no state for.
                if (state == null) States.Add(state = new AnimationState(name, null));
                return state;
            }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // Starts the state from its beginning and stops the others of its layer.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            StopLayer(state);
            state.enabled = true;
            state.weight = 1f;
            state.time = 0f;
            // Every name counts as played here, including one with no clip, unlike Unity, which
            // returns false when the animation cannot be played.
            return true;
        }

        // As Play, but a state already playing keeps its time (the fade itself is not simulated).
        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            AnimationState state = this[animation];
            bool wasPlaying = state.enabled;
            StopLayer(state);
            state.enabled = true;
            state.weight = 1f;
            if (!wasPlaying) state.time = 0f;
        }

        public void Stop()
        {
            foreach (AnimationState state in States)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        private void StopLayer(AnimationState keep)
        {
            foreach (AnimationState state in States)
            {
                if (state != keep && state.layer == keep.layer) state.enabled = false;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return States.ToArray().GetEnumerator();
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public virtual AnimationClip[] animationClips { get; } = new AnimationClip[0];
    }

    // The clips of the base controller (no override is ever set here).
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // The base clip of that name; null when the base has no such clip.
        public AnimationClip this[string name]
        {
            get
            {
                if (runtimeAnimatorController == null) return null;
                return Array.Find(runtimeAnimatorController.animationClips, c => c != null && c.name == name);
            }
        }

        public override AnimationClip[] animationClips
        {
            get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; }
        }
    }

    // Parameters and the state last played or cross-faded on each layer are kept; time advances only in Update(dt).
    public class Animator : Behaviour
    {
        private class LayerState
        {
            public string name;
            public float time;
            public float weight;
        }

        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public float speed = 1f;
        [NonSerialized] private Dictionary<string, object> _parameters;
        [NonSerialized] private Dictionary<int, LayerState> _layers;

        private Dictionary<string, object> Parameters { get { return _parameters ?? (_parameters = new Dictionary<string, object>()); } }

        private LayerState Layer(int layer)
        {
            if (_layers == null) _layers = new Dictionary<int, LayerState>();
            // A negative layer, including the default -1, always means layer 0 here, unlike Unity,
            // where -1 plays the first state with that name on any layer.
            if (layer < 0) layer = 0;
            LayerState state;
            if (!_layers.TryGetValue(layer, out state)) _layers[layer] = state = new LayerState { weight = layer == 0 ? 1f : 0f };
            return state;
        }

        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public bool GetBool(string name) { object v; return Parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
        public float GetFloat(string name) { object v; return Parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

        public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }

        // normalizedTime -Infinity keeps the time of a state already playing, else starts it from 0.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            LayerState state = Layer(layer);
            float length = ClipLength(stateName);
            if (!float.IsNegativeInfinity(normalizedTime)) state.time = normalizedTime * length;
            else if (state.name != stateName) state.time = 0f;
            state.name = stateName;
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The transitionDuration argument is ignored, so the state switches at once, unlike
            // Unity, which blends over that duration.
            Play(stateName, layer, normalizedTime);
        }

        public void Update(float deltaTime)
        {
            if (_layers == null) return;
            foreach (LayerState state in _layers.Values) state.time += deltaTime * speed;
        }

        // The length of the controller's clip named like the state (0 when there is none).
        private float ClipLength(string stateName)
        {
            if (runtimeAnimatorController == null || stateName == null) return 0f;
            AnimationClip clip = Array.Find(runtimeAnimatorController.animationClips, c => c != null && c.name == stateName);
            return clip != null ? clip.length : 0f;
        }
    }
}
