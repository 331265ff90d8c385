/*
 * Declares global Sunshine option enums. SunshineRelativeResolutions sets Full to 0 explicitly, so
 * Half through Eighth follow as 1 to 7.
 */
using System;

public enum SunshineRelativeResolutions
{
    Full = 0,
    Half,
    Third,
    Quarter,
    Fifth,
    Sixth,
    Seventh,
    Eighth
}

public enum SunshineScatterSamplingQualities
{
    Low,
    Medium,
    High,
    VeryHigh
}

public enum SunshineShaderSets
{
    Auto,
    DesktopShaders,
    MobileShaders
}

public enum SunshineShadowFilters
{
    Hard,
    PCF2x2,
    PCF3x3,
    PCF4x4
}

public enum SunshineShadowFormats
{
    Linear
}

/// <summary>
/// EveryFrame is first, so it is the zero default update interval.
/// </summary>
public enum SunshineUpdateInterval
{
    EveryFrame,
    AfterXFrames,
    AfterXMovement,
    Manual
}
