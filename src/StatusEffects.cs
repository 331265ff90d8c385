/// <summary>
/// Holds the game's fixed set of status effects as static PlayerEffect instances, and the
/// PlayerEffect type that stores an effect's rates and duration and saves them to and restores them
/// from a JSON object. Each effect's health rate per hour comes from a day count through
/// GetHealthEffectRatePerHour. Regeneration gets a positive rate, and the harmful effects get a
/// negated one. In these definitions every water, calorie and temperature rate is zero. The
/// instances are static and shared, so any change to one's Duration or StartedTime is seen by every
/// user of that instance.
/// </summary>
public static class StatusEffect
{
	public const float HEALTH_DAYS_TO_REGENERATE = 1f;

	public const float STARVATION_DAYS_TO_KILL = 2f;

	public const float DEHYDRATION_DAYS_TO_KILL = 2f;

	public const float BLEEDING_DAYS_TO_KILL = 3f;

	public const float DROWNING_DAYS_TO_KILL = 0.0139f;

	public const float ILLNESS_DAYS_TO_KILL = 6f;

	public const float POISON_DAYS_TO_KILL = 3f;

	/// <summary>
	/// Spreads 700 units over the given days by dividing by days and then by 24 hours. For example,
	/// days = 2 gives 700 / 2 / 24 ≈ 14.58 per hour, and 48 hours at that rate add back up to 700.
	/// Smaller day counts give steeper rates.
	/// </summary>
	public static float GetHealthEffectRatePerHour(float days)
	{
		return 700f / days / 24f;
	}

	public static float GetHungerEffectRatePerHour(float days)
	{
		return 700f / days / 24f;
	}

	public static float GetThirstEffectRatePerHour(float days)
	{
		return 700f / days / 24f;
	}

	public static readonly PlayerEffect HEALTH_REGENERATION = new PlayerEffect("HEALTH_REGENERATION", 0f, 0f, 0f, GetHealthEffectRatePerHour(1f), -1f);

	public static readonly PlayerEffect TIRED = new PlayerEffect("TIRED", 0f, 0f, 0f, 0f, -1f);

	public static readonly PlayerEffect STARVATION = new PlayerEffect("STARVING", 0f, 0f, 0f, -GetHealthEffectRatePerHour(2f), -1f);

	public static readonly PlayerEffect DEHYDRATION = new PlayerEffect("DEHYDRATION", 0f, 0f, 0f, -GetHealthEffectRatePerHour(2f), -1f);

	public static readonly PlayerEffect BLEEDING = new PlayerEffect("BLEEDING", 0f, 0f, 0f, -GetHealthEffectRatePerHour(3f), -1f);

	/// <summary>
	/// A tiny day count gives a very steep rate: 700 / 0.0139 / 24 ≈ 2098 per hour, negated here.
	/// </summary>
	public static readonly PlayerEffect DROWNING = new PlayerEffect("DROWING", 0f, 0f, 0f, -GetHealthEffectRatePerHour(0.0139f), -1f);

	public static readonly PlayerEffect BROKEN_BONES = new PlayerEffect("BROKEN_BONES", 0f, 0f, 0f, 0f, -1f);

	/// <summary>
	/// ILLNESS and POISON are the only effects here given a Duration other than -1.
	/// </summary>
	public static readonly PlayerEffect ILLNESS = new PlayerEffect("ILLNESS", 0f, 0f, 0f, -GetHealthEffectRatePerHour(6f), 72f);

	public static readonly PlayerEffect POISON = new PlayerEffect("POISON", 0f, 0f, 0f, -GetHealthEffectRatePerHour(3f), 24f);
}

/// <summary>
/// Holds one effect's per-hour water, calorie, temperature and health rates, along with its
/// duration and start time, and implements ISaveable through Save and Load.
/// </summary>
public class PlayerEffect : ISaveable
{
	private string _name;

	private float _waterEffectRate;

	private float _calorieEffectRate;

	private float _temperatureEffectRate;

	private float _healthEffectRate;

	private float _duration;

	/// <summary>
	/// Neither constructor sets this field, so it keeps its default until it is assigned or
	/// restored by Load.
	/// </summary>
	public System.DateTime StartedTime;

	public string Name
	{
		get
		{
			return _name;
		}
	}

	public float WaterEffectRate
	{
		get
		{
			return _waterEffectRate;
		}
	}

	public float CalorieEffectRate
	{
		get
		{
			return _calorieEffectRate;
		}
	}

	public float TemperatureEffectRate
	{
		get
		{
			return _temperatureEffectRate;
		}
	}

	public float HealthEffectRate
	{
		get
		{
			return _healthEffectRate;
		}
	}

	public float Duration
	{
		get
		{
			return _duration;
		}
		set
		{
			_duration = value;
		}
	}

	/// <summary>
	/// Leaves the name null and every rate zero. Duration is also zero here, not the -1 default of
	/// the other constructor, until Load fills the fields.
	/// </summary>
	public PlayerEffect()
	{
	}

	public PlayerEffect(string name, float waterEffectRate, float calorieEffectRate, float temperatureEffectRate, float healthEffectRate, float duration = -1f)
	{
		_name = name;
		_waterEffectRate = waterEffectRate;
		_calorieEffectRate = calorieEffectRate;
		_temperatureEffectRate = temperatureEffectRate;
		_healthEffectRate = healthEffectRate;
		_duration = duration;
	}

	/// <summary>
	/// Writes seven keys, storing Name under "EffectName". Load must read the same keys to restore
	/// the effect.
	/// </summary>
	public Prinelix.Serialization.Json.JObject Save()
	{
		Prinelix.Serialization.Json.JObject jObject = new Prinelix.Serialization.Json.JObject();
		jObject.AddField("EffectName", Prinelix.Serialization.Json.JSerializer.Serialize((object)Name));
		jObject.AddField("WaterEffectRate", Prinelix.Serialization.Json.JSerializer.Serialize((object)WaterEffectRate));
		jObject.AddField("CalorieEffectRate", Prinelix.Serialization.Json.JSerializer.Serialize((object)CalorieEffectRate));
		jObject.AddField("TemperatureEffectRate", Prinelix.Serialization.Json.JSerializer.Serialize((object)TemperatureEffectRate));
		jObject.AddField("HealthEffectRate", Prinelix.Serialization.Json.JSerializer.Serialize((object)HealthEffectRate));
		jObject.AddField("Duration", Prinelix.Serialization.Json.JSerializer.Serialize((object)Duration));
		jObject.AddField("StartedTime", Prinelix.Serialization.Json.JSerializer.Serialize((object)StartedTime));
		return jObject;
	}

	/// <summary>
	/// Reads back the keys that Save writes. StartedTime goes through JSerializer.Deserialize,
	/// matching the Serialize call used to save it.
	/// </summary>
	public void Load(Prinelix.Serialization.Json.JObject data)
	{
		string value = Prinelix.Serialization.Json.ExtensionMethods.GetValue<string>(data.GetField("EffectName"));
		_name = value;
		float value2 = Prinelix.Serialization.Json.ExtensionMethods.GetValue<float>(data.GetField("WaterEffectRate"));
		_waterEffectRate = value2;
		float value3 = Prinelix.Serialization.Json.ExtensionMethods.GetValue<float>(data.GetField("CalorieEffectRate"));
		_calorieEffectRate = value3;
		float value4 = Prinelix.Serialization.Json.ExtensionMethods.GetValue<float>(data.GetField("TemperatureEffectRate"));
		_temperatureEffectRate = value4;
		float value5 = Prinelix.Serialization.Json.ExtensionMethods.GetValue<float>(data.GetField("HealthEffectRate"));
		_healthEffectRate = value5;
		float value6 = Prinelix.Serialization.Json.ExtensionMethods.GetValue<float>(data.GetField("Duration"));
		_duration = value6;
		Prinelix.Serialization.Json.JObject jobject = data.GetField("StartedTime");
		StartedTime = Prinelix.Serialization.Json.JSerializer.Deserialize<System.DateTime>(jobject);
	}
}
