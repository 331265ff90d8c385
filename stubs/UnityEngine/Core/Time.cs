// Stand-in for UnityEngine's Time (engine is absent): a clock advanced by Engine.Step.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime, _time, _fixedTime, _timeScale = 1f, _fixedDeltaTime = 0.02f, _smoothDeltaTime;
        static bool _inFixedStep;

        // Inside FixedUpdate these give the fixed step and the fixed clock, as in Unity.
        public static float deltaTime { get { return _inFixedStep ? _fixedDeltaTime : _deltaTime; } }
        public static float time { get { return _inFixedStep ? _fixedTime : _time; } }
        public static float smoothDeltaTime { get { return _smoothDeltaTime; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Math.Clamp(value, 0f, 100f); }
        }

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = Math.Max(value, 0.0001f); }
        }

        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            // No upper limit applies here, unlike Unity, where Time.maximumDeltaTime caps the
            // frame step.
            _deltaTime = realDelta * _timeScale;
            _time += _deltaTime;
            _smoothDeltaTime = frameCount == 1 ? _deltaTime : _smoothDeltaTime + (_deltaTime - _smoothDeltaTime) * 0.2f;
        }

        internal static void BeginFixedStep()
        {
            _fixedTime += _fixedDeltaTime;
            _inFixedStep = true;
        }

        internal static void EndFixedStep() { _inFixedStep = false; }

        internal static void Reset()
        {
            _deltaTime = _time = _fixedTime = _smoothDeltaTime = 0f;
            _timeScale = 1f;
            _fixedDeltaTime = 0.02f;
            _inFixedStep = false;
            frameCount = 0;
        }
    }
}
