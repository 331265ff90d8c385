/*
 * Holds six volume levels, each starting at 1, and converts them to and from a JObject keyed by
 * field name through the ISaveable Save and Load pair. Load overwrites a level only when its key
 * yields a value that tests true, so data lacking a key leaves that level at its current value.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

public class AudioSettings : ISaveable
{
    public float MasterVolume = 1f;
    public float MusicVolume = 1f;
    public float EnvironmentVolume = 1f;
    public float EffectsVolume = 1f;
    public float VoiceVolume = 1f;
    public float UIVolume = 1f;
	
	#region ISaveable
	
	public JObject Save()
	{
		JObject data = new JObject();
		
		// The key strings here must match the ones Load reads exactly; renaming one on either side
		// makes Load skip that level.
		data.AddField("MasterVolume", JSerializer.Serialize(this.MasterVolume));
		data.AddField("MusicVolume", JSerializer.Serialize(this.MusicVolume));
		data.AddField("EnvironmentVolume", JSerializer.Serialize(this.EnvironmentVolume));
		data.AddField("EffectsVolume", JSerializer.Serialize(this.EffectsVolume));
		data.AddField("VoiceVolume", JSerializer.Serialize(this.VoiceVolume));
		data.AddField("UIVolume", JSerializer.Serialize(this.UIVolume));
		
		return data;
	}
	
	public void Load(JObject data)
	{
		// GetField's result is tested as a bool before use; a failing test skips the GetValue call
		// and keeps the existing value.
		var masterVolume = data.GetField("MasterVolume");
		if (masterVolume)
		{
			this.MasterVolume = masterVolume.GetValue<float>();
		}
		
		var musicVolume = data.GetField("MusicVolume");
		if (musicVolume)
		{
			this.MusicVolume = musicVolume.GetValue<float>();
		}
		
		var environmentVolume = data.GetField("EnvironmentVolume");
		if (environmentVolume)
		{
			this.EnvironmentVolume = environmentVolume.GetValue<float>();
		}
		
		var effectsVolume = data.GetField("EffectsVolume");
		if (effectsVolume)
		{
			this.EffectsVolume = effectsVolume.GetValue<float>();
		}
		
		var voiceVolume = data.GetField("VoiceVolume");
		if (voiceVolume)
		{
			this.VoiceVolume = voiceVolume.GetValue<float>();
		}
		
		var uiVolume = data.GetField("UIVolume");
		if (uiVolume)
		{
			this.UIVolume = uiVolume.GetValue<float>();
		}
	}
	
	#endregion
}
