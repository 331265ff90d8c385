// Stand-in for the community "Easing" helper script (absent): ease-in/out curves; the input is not clamped.
using System;

public enum EasingType
{
    Cubic
}

public static class Easing
{
    // Cubic, the only curve the game uses: t^3.
    public static float EaseIn(double linearStep, EasingType type)
    {
        return (float)Math.Pow(linearStep, 3);
    }

    // The mirror of EaseIn: cubic gives (t - 1)^3 + 1.
    public static float EaseOut(double linearStep, EasingType type)
    {
        return 1f - EaseIn(1 - linearStep, type);
    }
}
