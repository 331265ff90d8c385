/*
 * Holds up to five servings of water that collects rain, fills with sea water and spills when
 * tipped. While a weather event with humidity 100 runs, CollectRain adds a serving every 29 game
 * minutes. Update resizes the water plane, makes the bucket full and salty when its fill point
 * goes below y 0, and drains a serving each frame while tipped and not held. Salty water cannot be
 * poured into bottles or coconuts, and drinking it gives a vomit chance of 100. Load adds servings
 * for rain recorded in the weather.
 */
using UnityEngine;
using UnityEngine.Events;
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using Prinelix;
using Prinelix.Utilities;
using MovementEffects;
using Prinelix.UI;
using Prinelix.Serialization;

public class InteractiveObject_BUCKET : InteractiveObject_FOOD
{
    private const int INCREMENT_INTERVAL_MINUTES = 29;
    private const int MAXIMUM_SERVINGS = 5;

    [SerializeField]
    private Transform _fillPoint;
    [SerializeField]
    private Transform _waterPlane;
    [SerializeField]
    private ParticleSystem _waterParticles;

    private bool _isSalty = false;

    public bool IsSalty
    {
        get { return _isSalty; }
    }

    protected override void Awake()
    {
        base.Awake();

        // The bucket starts empty. The base Awake has already copied the inspector count into
        // OriginalServings, which Load uses as its cap.
        Servings = 0;

        var selectEvent = new UnityEvent();
        selectEvent.AddListener(CheckWater);
        // CheckWater renames the bucket on selection only when it holds water.
        if (Selecting) Selecting.OnSelected.Add(selectEvent);
    }

    protected override void Start()
    {
        base.Start();
        Initialize();
    }

    void Initialize()
    {
        if (AtmosphereStorm.Instance)
        {
            AtmosphereStorm.Instance.WeatherStarted += Atmosphere_WeatherStarted;
            AtmosphereStorm.Instance.WeatherStopped += Atmosphere_WeatherStopped;

            // Joins weather that was already running before this bucket started.
            if (AtmosphereStorm.Instance.CurrentWeatherEvent)
            {
                Atmosphere_WeatherStarted(AtmosphereStorm.Instance.CurrentWeatherEvent);
            }
        }
    }

    void OnDestroy()
    {
        if (AtmosphereStorm.Instance)
        {
            AtmosphereStorm.Instance.WeatherStarted -= Atmosphere_WeatherStarted;
            AtmosphereStorm.Instance.WeatherStopped -= Atmosphere_WeatherStopped;
        }
    }

    void Atmosphere_WeatherStarted(WeatherEvent weather)
    {
        if (Mathf.Approximately(weather.Humidity, 100))
        {
            // InvokeRepeating takes seconds, so 29 game minutes are converted with OneGameMinute.
            // The first serving arrives after one full interval.
            InvokeRepeating("CollectRain", INCREMENT_INTERVAL_MINUTES * GameTime.OneGameMinute, INCREMENT_INTERVAL_MINUTES * GameTime.OneGameMinute);
        }
    }

    void Atmosphere_WeatherStopped()
    {
        CancelInvoke("CollectRain");
    }

    void CollectRain()
    {
        if (Servings < MAXIMUM_SERVINGS)
        {
            Servings++;
            Servings = Mathf.Min(Servings, MAXIMUM_SERVINGS);
        }
    }

    public void CheckWater()
    {
        if (Servings > 0)
        {
            Selecting.DisplayName = _isSalty ? "Bucket Sea Water" : "Bucket Fresh Water";
            DisplayName = _isSalty ? "Bucket Sea Water" : "Bucket Fresh Water";
        }
    }

    void Update()
    {
        if (LevelLoader.IsLoading)
        {
            return;
        }

        // amount runs from 0 to 1. With 3 servings it is 0.6, so the scale is 0.9 and the plane
        // sits at y -0.096. Empty gives a scale of 0.75 and y -0.24.
        float amount = (float)Servings / MAXIMUM_SERVINGS;

        float normalized = 1f - (0.25f - (0.25f * amount));
        _waterPlane.localPosition = new Vector3(0, -0.24f * (1f - amount), 0);
        _waterPlane.localScale = new Vector3(normalized, normalized, normalized);

        // Submerged: the bucket becomes full and salty and shows no spill. The early return skips
        // the empty check below.
        if (_fillPoint.position.y < 0)
        {
            Servings = MAXIMUM_SERVINGS;
            _isSalty = true;
            _waterParticles.enableEmission = false;
            return;
        }
        else if (!IsPickedUp)
        {
            // A dot product below 0.2 means the bucket is tilted more than about 78 degrees from
            // upright. One serving is lost per frame, so a full bucket empties within five frames.
            float dot = Vector3.Dot(transform.up, Vector3.up);

            if (dot < 0.2f && Servings > 0)
            {
                Servings--;
                _waterParticles.enableEmission = true;
            }
            else
            {
                _waterParticles.enableEmission = false;
            }
        }

        // Emptying clears saltiness, so rain collected later counts as fresh.
        if (Servings <= 0)
        {
            _isSalty = false;
        }
    }
    
	public override bool InteractWithObject(IBase obj)
	{
        if(_isSalty)
        {
            return false;
        }
		
		if (obj.CType.IType == InteractiveObjectType.FOOD_WATER_BOTTLE || obj.CType.IType == InteractiveObjectType.FOOD_COCONUT_DRINKABLE)
		{
            if (Servings > 0 && !_isSalty)
            {
                var food = obj as InteractiveObject_FOOD;
                // Tops the bottle or coconut up by one serving per interaction, never above its
                // own original count.
                if (food.Servings < food.OriginalServings)
                {
                    ++food.Servings;
                    --Servings;
                    return true;
                }
            }
		}
		return false;
	}

	public override void Use()
	{
		if(Servings > 0)
		{
            // Calories are always 0, and the vomit chance is either 100 or 0 with no cooking or
            // spoil checks.
            float vomitChance = IsSalty ? 100f : 0;
			PlayerStatistics.Instance.Eat(0, Mathf.Max(0, HydrationPerServe), vomitChance);
			--Servings;
		}
	}

    /// <summary>
    /// Left empty, so the base attach logic never changes the bucket's flags or its physics.
    /// </summary>
    public override void Attach(bool attached)
    {
    }

    public override JObject Save()
    {
        JObject jData = base.Save();
        jData.AddField("IsSalty", _isSalty);

        return jData;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        var saltyData = data.GetField("IsSalty");
        if (saltyData)
        {
            _isSalty = saltyData.GetValue<bool>();
        }

        // Uses rain above the zone's baseline. For example, 2 gives floor(60/29) = 2 servings,
        // clamped to OriginalServings.
        float weatherRain = AtmosphereStorm.Instance.Rain - StrandedWorld.Instance.CurrentZone.Rain;
        if (weatherRain > 0)
        {
            int rainMinutes = Mathf.FloorToInt(weatherRain * 30 / INCREMENT_INTERVAL_MINUTES);
            Servings += rainMinutes;
            Servings = Mathf.Clamp(Servings, 0, OriginalServings);
        }

    }
}
