// Stand-in for the community "Easing" helper script (absent): ease-in/out curves; the input is not clamped.
using System;

public enum EasingType
{
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic
}

public static class Easing
{
    public static float EaseIn(double linearStep, EasingType type)
    {
        switch (type)
        {
            case EasingType.Step: return linearStep < 0.5 ? 0f : 1f;
            case EasingType.Linear: return (float)linearStep;
            case EasingType.Sine: return (float)(1 - Math.Cos(linearStep * Math.PI / 2));
            default: return (float)Math.Pow(linearStep, type - EasingType.Linear);
        }
    }

    // The mirror of EaseIn: cubic gives (t - 1)^3 + 1.
    public static float EaseOut(double linearStep, EasingType type)
    {
        return 1f - EaseIn(1 - linearStep, type);
    }
}
