using System;
using UnityEngine;

/// <summary>
/// The named graphics presets; each read gives a new GraphicsSettings. Resolution, full screen and
/// field of view sit outside the presets, so they are carried over from the current settings
/// (or taken from the screen when there are none yet).
/// </summary>
public static class GraphicsPreset
{
    public static GraphicsSettings LAPTOP { get { return Create(Quality_Preset.LAPTOP, 0); } }
    public static GraphicsSettings LOW { get { return Create(Quality_Preset.LOW, 1); } }
    public static GraphicsSettings MEDIUM { get { return Create(Quality_Preset.MEDIUM, 2); } }
    public static GraphicsSettings HIGH { get { return Create(Quality_Preset.HIGH, 3); } }
    public static GraphicsSettings ULTRA { get { return Create(Quality_Preset.ULTRA, 4); } }

    /// <summary>
    /// level runs from 0 (laptop) to 4 (ultra); the casts rely on the declared order of the
    /// Quality_* enums.
    /// </summary>
    private static GraphicsSettings Create(Quality_Preset preset, int level)
    {
        GraphicsSettings current = Options.GraphicsSettings;

        return new GraphicsSettings
        {
            Preset = preset,
            Resolution = current != null && !string.IsNullOrEmpty(current.Resolution) ? current.Resolution : Screen.width + " x " + Screen.height,
            FullScreen = current != null ? current.FullScreen : (Screen.fullScreen ? Quality_OFF_ON.ON : Quality_OFF_ON.OFF),
            FieldOfView = current != null ? current.FieldOfView : 0.5f,
            FixedFrameRate = Quality_FixedFrameRate.OFF,
            VerticalSync = Quality_VerticalSync.OFF,
            DrawDistance = level < 2 ? Quality_DrawDistance.Short : level == 2 ? Quality_DrawDistance.Medium : Quality_DrawDistance.Long,
            TextureQuality = (Quality_LOW_ULTRA)Math.Max(0, level - 1),
            ShadowQuality = (Quality_OFF_ULTRA)level,
            ShaderQuality = (Quality_LOW_ULTRA)Math.Max(0, level - 1),
            ParallaxOcclusion = level < 2 ? Quality_OFF_ULTRA.OFF : (Quality_OFF_ULTRA)level,
            Grass = OnFrom(level, 2),
            Clouds = (Quality_OFF_HIGH)Math.Min(level, 3),
            CloudsOcclusion = OnFrom(level, 3),
            Antialiasing = level < 2 ? Quality_Antialiasing.OFF : Quality_Antialiasing.FXAA,
            // Only ULTRA has ambient occlusion; GraphicsSettings.Load enforces the same.
            AmbientOcclusion = level == 4 ? Quality_OFF_HIGH.HIGH : Quality_OFF_HIGH.OFF,
            MotionBlur = OnFrom(level, 3),
            DepthOfField = OnFrom(level, 3),
            Bloom = OnFrom(level, 1),
            LensEffects = OnFrom(level, 2),
            WaterQuality = (Quality_LAPTOP_ULTRA)level,
            WaterReflections = (Quality_OFF_HIGH)Math.Max(0, level - 1),
            Caustics = OnFrom(level, 2)
        };
    }

    private static Quality_OFF_ON OnFrom(int level, int firstLevel)
    {
        return level >= firstLevel ? Quality_OFF_ON.ON : Quality_OFF_ON.OFF;
    }
}
