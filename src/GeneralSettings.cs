/*
 * Holds general gameplay and display preferences, with defaults set in the constructor, and writes
 * and reads them as one JObject through Save and Load. Load overwrites most fields without a
 * check, but GameMode and OceanRotationIntensity are read only when their keys yield a value. A
 * default instance that loads data lacking those two keys therefore keeps their constructor
 * values.
 */
using Prinelix.Serialization.Json;

public class GeneralSettings : ISaveable
{
    public Quality_HUDInformation HudInformation;
    public Quality_OFF_ON ShowCrosshair;
    public Quality_OFF_ON ShowHighlighting;
    public Temperature Temperature;
    public string Language;
	public GameMode GameMode;
	public float OceanRotationIntensity;
	
	#region Constructors & Destructors
	
	public GeneralSettings()
	{
        this.HudInformation = Quality_HUDInformation.ITEM_NAMES;
        this.ShowCrosshair = Quality_OFF_ON.ON;
        this.Language = "English";
        this.ShowHighlighting = Quality_OFF_ON.ON;
		this.Temperature = Temperature.FAHRENHEIT;
		this.GameMode = GameMode.NORMAL;
		this.OceanRotationIntensity = 0.25f;
	}
	
	#endregion
	
	#region ISaveable
	
	public JObject Save()
	{
		JObject data = new JObject();
		
        data.AddField("HudInformation", JSerializer.Serialize(this.HudInformation));
        data.AddField("ShowCrosshair", JSerializer.Serialize(this.ShowCrosshair));
        data.AddField("Language", JSerializer.Serialize(this.Language));
        data.AddField("ShowHighlighting", JSerializer.Serialize(this.ShowHighlighting));
		data.AddField("Temperature", JSerializer.Serialize(this.Temperature));
		data.AddField("GameMode", JSerializer.Serialize(this.GameMode));
		data.AddField("OceanRotationIntensity", JSerializer.Serialize(this.OceanRotationIntensity));
		
		return data;
	}
	
	public void Load(JObject data)
	{
        // These five keys are read with no presence check, unlike the two below, so the data must
        // contain them; Language is read as a raw string, while the enums go through
        // JSerializer.Deserialize.
        this.HudInformation = JSerializer.Deserialize<Quality_HUDInformation>(data.GetField("HudInformation"));
        this.ShowCrosshair = JSerializer.Deserialize<Quality_OFF_ON>(data.GetField("ShowCrosshair"));
        this.Temperature = JSerializer.Deserialize<Temperature>(data.GetField("Temperature"));
        this.ShowHighlighting = JSerializer.Deserialize<Quality_OFF_ON>(data.GetField("ShowHighlighting"));
        this.Language = data.GetField("Language").GetValue<string>();
		
		// A GameMode or OceanRotationIntensity value that tests false leaves the constructor
		// default (NORMAL, 0.25) or any earlier loaded value in place.
		var gameMode = data.GetField("GameMode");
		if (gameMode)
		{
			this.GameMode = JSerializer.Deserialize<GameMode>(gameMode);
		}
		
		var oceanRotationIntensity = data.GetField("OceanRotationIntensity");
		if (oceanRotationIntensity)
		{
			this.OceanRotationIntensity = oceanRotationIntensity.GetValue<float>();
		}
	}
	
	#endregion
}
