// Stand-in for LeanTween (absent): float value tweens with update/complete callbacks and easing, run each frame
// in scaled time by a self-made MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only four ease types exist in this stub; LeanTween's LeanTweenType has many more, such as
/// easeOutQuad and easeInOutSine.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInOutQuad,
    easeInOutCubic,
    easeOutBounce
}

/// <summary>
/// Only setEase and setOnComplete exist on this descriptor; LeanTween's LTDescr also has setters
/// such as setDelay and setLoopPingPong.
/// </summary>
public class LTDescr
{
    internal GameObject Owner;
    internal float From, To, Duration, Passed;
    internal LeanTweenType Ease = LeanTweenType.linear;
    internal Action<float> OnUpdate;
    internal Action OnComplete;
    internal bool Finished;

    public LTDescr setEase(LeanTweenType easeType)
    {
        Ease = easeType;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }
}

public class LeanTween : MonoBehaviour
{
    private static LeanTween _runner;
    private readonly List<LTDescr> _tweens = new List<LTDescr>();

    // Only float overloads: callers pass int literals and method groups.
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        var tween = new LTDescr { Owner = gameObject, From = from, To = to, Duration = time, OnUpdate = callOnUpdate };
        Runner._tweens.Add(tween);
        return tween;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return value(gameObject, null, from, to, time);
    }

    // Stops every tween of that object without calling its onComplete.
    public static void cancel(GameObject gameObject)
    {
        if (!_runner) return;
        foreach (LTDescr tween in _runner._tweens)
        {
            if (ReferenceEquals(tween.Owner, gameObject)) tween.Finished = true;
        }
    }

    private static LeanTween Runner
    {
        get
        {
            if (!_runner)
            {
                var go = new GameObject("~LeanTween");
                DontDestroyOnLoad(go);
                _runner = go.AddComponent<LeanTween>();
            }
            return _runner;
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        int count = _tweens.Count; // tweens started by callbacks begin next frame
        for (int i = 0; i < count; i++)
        {
            LTDescr tween = _tweens[i];
            if (tween.Finished) continue;
            if (!tween.Owner)
            {
                tween.Finished = true;
                continue;
            }
            tween.Passed += dt;
            float ratio = tween.Duration <= 0f ? 1f : Math.Min(1f, tween.Passed / tween.Duration);
            if (ratio >= 1f) tween.Finished = true;
            try
            {
                if (tween.OnUpdate != null) tween.OnUpdate(tween.From + (tween.To - tween.From) * Ease(tween.Ease, ratio));
                if (ratio >= 1f && tween.OnComplete != null) tween.OnComplete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        _tweens.RemoveAll(t => t.Finished);
    }

    private static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
            case LeanTweenType.easeOutBounce:
                const float n = 7.5625f, d = 2.75f;
                if (t < 1f / d) return n * t * t;
                if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                t -= 2.625f / d;
                return n * t * t + 0.984375f;
            default:
                return t;
        }
    }
}
