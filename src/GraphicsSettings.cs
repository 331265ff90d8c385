/*
 * Carries every graphics option and maps it to a JObject through Save and Load, mostly with
 * lower-camel keys; Grass, Clouds and CloudsOcclusion are capitalised, and Load must use the same
 * spelling. Load reads a first group of options unconditionally. It then reads each remaining
 * option only when its key yields a value that tests true, and otherwise leaves that field's prior
 * value. After reading, Load forces AmbientOcclusion to match the preset unless the preset is
 * CUSTOM, so the stored ambientOcclusion value survives only under CUSTOM.
 */
using Prinelix.Serialization.Json;

public class GraphicsSettings : ISaveable
{
    public Quality_Preset Preset;
    public string Resolution;
    public Quality_FixedFrameRate FixedFrameRate;
    public Quality_VerticalSync VerticalSync;
    public Quality_OFF_ON FullScreen;
    public float FieldOfView;
    public Quality_DrawDistance DrawDistance;
    public Quality_LOW_ULTRA TextureQuality;
    public Quality_OFF_ULTRA ShadowQuality;
	public Quality_LOW_ULTRA ShaderQuality;
	public Quality_OFF_ON Grass;
	public Quality_OFF_HIGH Clouds;
    /// <summary>
    /// These initialisers are what remains after Load when the CloudsOcclusion or waterQuality key
    /// is absent; the other fields start at their type's default: the zero-valued enum member, 0
    /// for FieldOfView and null for Resolution.
    /// </summary>
    public Quality_OFF_ON CloudsOcclusion = Quality_OFF_ON.OFF;
    public Quality_OFF_ULTRA ParallaxOcclusion;
    public Quality_Antialiasing Antialiasing;
    public Quality_OFF_HIGH AmbientOcclusion;
    public Quality_OFF_ON MotionBlur;
    public Quality_OFF_ON DepthOfField;
    public Quality_OFF_ON Bloom;
    public Quality_OFF_ON LensEffects;
    public Quality_LAPTOP_ULTRA WaterQuality = Quality_LAPTOP_ULTRA.MEDIUM;
    public Quality_OFF_HIGH WaterReflections;
    public Quality_OFF_ON Caustics;
	
	#region ISaveable
	
	public JObject Save()
	{
		JObject data = new JObject();
		
        data.AddField("preset", JSerializer.Serialize(this.Preset));
        // Trim is called on Resolution directly, so Resolution must be non-null before Save runs;
        // a fresh instance holds null until Load finds a resolution key or another caller sets it.
        data.AddField("resolution", JSerializer.Serialize(this.Resolution.Trim()));
        data.AddField("fixedFrameRate", JSerializer.Serialize(this.FixedFrameRate));
        data.AddField("verticalSync", JSerializer.Serialize(this.VerticalSync));
        data.AddField("fullScreen", JSerializer.Serialize(this.FullScreen));
        data.AddField("fieldOfView", JSerializer.Serialize(this.FieldOfView));
        data.AddField("drawDistance", JSerializer.Serialize(this.DrawDistance));
        data.AddField("textureQuality", JSerializer.Serialize(this.TextureQuality));
        data.AddField("shadowQuality", JSerializer.Serialize(this.ShadowQuality));
        data.AddField("shaderQuality", JSerializer.Serialize(this.ShaderQuality));
        data.AddField("parallaxOcclusion", JSerializer.Serialize(this.ParallaxOcclusion));
        data.AddField("Grass", JSerializer.Serialize(this.Grass));
        data.AddField("Clouds", JSerializer.Serialize(this.Clouds));
        data.AddField("CloudsOcclusion", JSerializer.Serialize(this.CloudsOcclusion));
        data.AddField("antialiasing", JSerializer.Serialize(this.Antialiasing));
        data.AddField("ambientOcclusion", JSerializer.Serialize(this.AmbientOcclusion));
        data.AddField("motionBlur", JSerializer.Serialize(this.MotionBlur));
        data.AddField("depthOfField", JSerializer.Serialize(this.DepthOfField));
        data.AddField("bloom", JSerializer.Serialize(this.Bloom));
        data.AddField("lensEffects", JSerializer.Serialize(this.LensEffects));
        data.AddField("waterQuality", JSerializer.Serialize(this.WaterQuality));
        data.AddField("waterReflections", JSerializer.Serialize(this.WaterReflections));
        data.AddField("caustics", JSerializer.Serialize(this.Caustics));
		
		return data;
	}
	
	/// <summary>
	/// Load changes this instance in place and never resets fields whose keys it skips.
	/// </summary>
	public void Load(JObject data)
	{
        // These keys are read with no presence check, so the data must contain all of them.
        this.Preset = JSerializer.Deserialize<Quality_Preset>(data.GetField("preset"));
        this.FixedFrameRate = JSerializer.Deserialize<Quality_FixedFrameRate>(data.GetField("fixedFrameRate"));
        this.VerticalSync = JSerializer.Deserialize<Quality_VerticalSync>(data.GetField("verticalSync"));
        this.FullScreen = JSerializer.Deserialize<Quality_OFF_ON>(data.GetField("fullScreen"));
        this.FieldOfView = data.GetField("fieldOfView").GetValue<float>();
        this.DrawDistance = JSerializer.Deserialize<Quality_DrawDistance>(data.GetField("drawDistance"));
        this.TextureQuality = JSerializer.Deserialize<Quality_LOW_ULTRA>(data.GetField("textureQuality"));
        this.ShadowQuality = JSerializer.Deserialize<Quality_OFF_ULTRA>(data.GetField("shadowQuality"));
        this.ShaderQuality = JSerializer.Deserialize<Quality_LOW_ULTRA>(data.GetField("shaderQuality"));
        this.ParallaxOcclusion = JSerializer.Deserialize<Quality_OFF_ULTRA>(data.GetField("parallaxOcclusion"));
        this.Antialiasing = JSerializer.Deserialize<Quality_Antialiasing>(data.GetField("antialiasing"));
        this.AmbientOcclusion = JSerializer.Deserialize<Quality_OFF_HIGH>(data.GetField("ambientOcclusion"));
        this.Bloom = JSerializer.Deserialize<Quality_OFF_ON>(data.GetField("bloom"));
        this.LensEffects = JSerializer.Deserialize<Quality_OFF_ON>(data.GetField("lensEffects"));

        // The resolution string is taken as stored; trimming happens only on Save.
        var resolution = data.GetField("resolution");
        if (resolution)
        {
            this.Resolution = resolution.GetValue<string>();
        }
		
		var motionBlur = data.GetField("motionBlur");
		if (motionBlur)
		{
			// Any exception from deserializing motionBlur is caught and the option is set to OFF,
			// so an unreadable value here does not abort Load; a missing key skips this block and
			// keeps the prior value.
			try
			{
	        this.MotionBlur = JSerializer.Deserialize<Quality_OFF_ON>(data.GetField("motionBlur"));
			}
			catch
			{
				this.MotionBlur = Quality_OFF_ON.OFF;
			}
		}
		
        // Each guarded read below deserializes the value it already fetched, so an absent key
        // leaves the field at its previous or initialised value; for example, WaterQuality stays
        // MEDIUM.
        var grass = data.GetField("Grass");
        if (grass)
        {
            this.Grass = JSerializer.Deserialize<Quality_OFF_ON>(grass);
        }
		
        var clouds = data.GetField("Clouds");
        if (clouds)
        {
            this.Clouds = JSerializer.Deserialize<Quality_OFF_HIGH>(clouds);
        }
		
        var cloudsOcclusion = data.GetField("CloudsOcclusion");
        if (cloudsOcclusion)
        {
            this.CloudsOcclusion = JSerializer.Deserialize<Quality_OFF_ON>(cloudsOcclusion);
        }
		
        var depthOfField = data.GetField("depthOfField");
        if (depthOfField)
        {
            this.DepthOfField = JSerializer.Deserialize<Quality_OFF_ON>(depthOfField);
        }
		
        var waterQuality = data.GetField("waterQuality");
        if (waterQuality)
        {
            this.WaterQuality = JSerializer.Deserialize<Quality_LAPTOP_ULTRA>(waterQuality);
        }
		
        var waterReflections = data.GetField("waterReflections");
        if (waterReflections)
        {
	        this.WaterReflections = JSerializer.Deserialize<Quality_OFF_HIGH>(waterReflections);
        }
		
        var caustics = data.GetField("caustics");
        if (caustics)
        {
	        this.Caustics = JSerializer.Deserialize<Quality_OFF_ON>(caustics);
        }
		
        // This check runs after all reads, so it overrides the ambientOcclusion value read
        // earlier: ULTRA gives HIGH, CUSTOM keeps the loaded value, and any other preset gives
        // OFF.
        if (this.Preset == Quality_Preset.ULTRA)
        {
	        //Hotfix for bug where Ambient occlusion can be saved as OFF while in ULTRA
	        this.AmbientOcclusion = Quality_OFF_HIGH.HIGH;
        }
        else if (this.Preset != Quality_Preset.CUSTOM)
        {
	        //Enforce proper settings while not in ULTRA
	        this.AmbientOcclusion = Quality_OFF_HIGH.OFF;
        }
	}
	
	#endregion
}
