/*
 * Runs an in-game wrist watch that shows the player's state. Show sets the visible flag and
 * freezes game, crafting and inventory input. It refreshes the status bars, temperature, clock,
 * date, day count and weather icon, reads the mode key and turns on the camera that Start routed
 * onto the watch screen. Every frame, Update runs the health-warning beeps and, while visible,
 * aims the view at the watch once per showing. Hide undoes the freeze, the backlight follows day
 * and night on sunset events and after loading, and only the tutorial flag is saved.
 */
using Prinelix;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.Utilities.UGUI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class PlayerWatch : Singleton<PlayerWatch>, ISaveable
{
    public const string RAIN_ICON = "RAIN_ICON";
    public const string SUN_ICON = "SUN_ICON";
    public const string MOON_ICON = "MOON_ICON";

	#region Properties
	public bool Visible
	{
		get { return _visible; }
	}
	#endregion

    #region Fields
    private bool _visible;

	[SerializeField]
	private Camera _watchCamera;

	[SerializeField]
	private GameObject _watchMode1;

	[SerializeField]
	private GameObject _watchMode2;

	[SerializeField]
	private Renderer _watchScreenRenderer;

	[SerializeField]
	private Renderer _watchRenderer;

	[SerializeField]
	private Light _light;

	[SerializeField]
	private AudioClip _beep;

	[SerializeField]
	private AudioClip _beeping;

    [Range(0f, 2f)]
	[SerializeField]
	private float _glow = 1f;

    [Range(0f, 1f)]
	[SerializeField]
	private float _volume = 0.3f;

	[SerializeField]
	private Slider _healthBar;

	[SerializeField]
	private Slider _hungerBar;

	[SerializeField]
	private Slider _waterBar;

	[SerializeField]
	private Slider _sleepBar;

	[SerializeField]
	private Image _weatherIndicatorImage;

	[SerializeField]
	private Sprite _daySprite;

	[SerializeField]
	private Sprite _nightSprite;

	[SerializeField]
	private Sprite _weatherSprite;

	[SerializeField]
	private Text _clockText;

	[SerializeField]
	private Text _dateText;

	[SerializeField]
	private Text _temperatureText;

	[SerializeField]
	private Text _daysText;

    private AudioSource _audioSource;
	/// <summary>
	/// 0 shows _watchMode1 and 1 shows _watchMode2.
	/// </summary>
	private int _currentMode;
    private float _emission;
	private bool _backlit;
	/// <summary>
	/// Set by Show; the next CheckWarning then stops audio and restarts the warning wait at 90
	/// seconds.
	/// </summary>
	private bool _delayed;
    private bool _celsius;
    /// <summary>
    /// Seconds counted since the last warning check.
    /// </summary>
    private float _timer;
    /// <summary>
    /// Seconds to wait before the next check; CheckWarning sets it to 90, 30, 10 or 1.
    /// </summary>
    private float _time;
    private float _healthNotifyResetValue;
    private float _hungerNotifyResetValue;
    private float _waterNotifyResetValue;
    private bool _canNotifyHealth = true;
    private bool _canNotifyHunger = true;
    private bool _canNotifyWater = true;
    /// <summary>
    /// Cleared after the first Show posts the mode tip, and kept across saves by Save and Load.
    /// </summary>
    private bool _showTutorial = true;

    private Transform _player;
    private Transform _cameraMovement;
    private MouseLook _mouseLook;
    #endregion

    private void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        // The watch camera renders into a texture placed on the shared screen material, so the
        // screen only changes while that camera is enabled.
        _watchScreenRenderer.sharedMaterial.mainTexture = _watchCamera.targetTexture;

        _watchMode1.SetActive(true);
        _watchMode2.SetActive(false);

        LoadOptions();

        // OnDestroy removes this handler, but only if the Atmosphere instance still exists.
        Singleton<Atmosphere>.Instance.SunsetEvent += ToggleBacklight;

        _player = Singleton<PlayerMovement>.Instance.GetComponent<Transform>();
        _cameraMovement = Singleton<CameraMovement>.Instance.GetComponent<Transform>();
        _mouseLook = Singleton<MouseLook>.Instance;
    }

    public void LoadOptions()
    {
        // Only the Celsius setting turns conversion on; any other value shows Fahrenheit.
        _celsius = Options.GeneralSettings.Temperature == Temperature.CELSIUS;

		Debug.Log("PlayerWatch:: Loaded temperature unit settings");
    }

    private void OnDestroy()
    {
        if (Singleton<Atmosphere>.Instance)
        {
            Singleton<Atmosphere>.Instance.SunsetEvent -= ToggleBacklight;
        }
    }

    private void Update()
    {
        CheckWarning();

        if (Visible)
        {
            // The aim point is 0.766 units ahead of the player and 0.163 below, made relative to
            // the camera-movement transform and normalized to a direction.
            Vector3 watchLocation = _player.position + _player.forward * 0.766f + new Vector3(0f, -0.163f, 0f) - _cameraMovement.position;
            watchLocation.Normalize();

            // Clamp_Watch acts as a latch, so ClampViewToPos runs once per showing rather than
            // every frame; the else branch releases it once hidden.
            if (!_mouseLook.Clamp_Watch)
            {
                _mouseLook.Clamp_Watch = true;
                _mouseLook.ClampViewToPos(watchLocation);
            }
        }
    else
            if (_mouseLook.Clamp_Watch)
                _mouseLook.Clamp_Watch = false;
    }

	public void Show()
	{
        _visible = true;

		// freeze the game
		EventManager.RaiseEvent(new FreezeGameInputEvent(true));
		EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));
		EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));

		// The next CheckWarning call stops any beeping and waits 90 seconds before judging health
		// again.
		_delayed = true;

        // Update status bars
        _healthBar.value = Mathf.Ceil(Singleton<PlayerStatistics>.Instance.HealthPercent * 7f) / 7f;
        // Like health, each bar is rounded up to sevenths: 0.5 becomes ceil(3.5)/7 = 4/7, about
        // 0.571, and any value above 0 shows at least 1/7.
        _hungerBar.value = Mathf.Ceil(Singleton<PlayerStatistics>.Instance.CaloriesPercent * 7f) / 7f;
        _waterBar.value = Mathf.Ceil(Singleton<PlayerStatistics>.Instance.FluidsPercent * 7f) / 7f;
        _sleepBar.value = Mathf.Ceil(Singleton<PlayerStatistics>.Instance.SleepPercent * 7f) / 7f;

		// Update temperature
		float temperature = Singleton<PlayerMovement>.Instance.inWater ? Singleton<AtmosphereTemperature>.Instance.GetOceanTemperatureForDepth(Singleton<PlayerMovement>.Instance.transform.position.y) : Singleton<AtmosphereTemperature>.Instance.Temperature;
        // Fahrenheit to Celsius with 5/9 written as 0.555555, so 50 F becomes 9.99999 and displays
        // as 10.0.
        temperature = _celsius ? (temperature - 32f) * 0.555555f : temperature;
        // One decimal, right-aligned to five characters: 9.5 becomes " 9.5" before the unit
        // letter.
        _temperatureText.text = temperature.ToString("F1").PadLeft(5, ' ') + (_celsius ? "C" : "F");

        // Update time, date
        _clockText.text = GameTime.GetFormattedTime();
        _dateText.text = Singleton<GameCalendar>.Instance.GetDate();

        // Update days
        _daysText.text = Singleton<GameCalendar>.Instance.DaysElapsed + " DAYS SURVIVED";

		// Update weather
		_weatherIndicatorImage.sprite = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent != null ? _weatherSprite : Singleton<Atmosphere>.Instance.DayTime ? _daySprite : _nightSprite;

        // The key is only seen on a frame in which Show is called.
        if (CInput.GetKeyDown("UseItem"))
        {
            SwitchWatchMode();
        }

        // Hide turns this camera off again, stopping updates to the watch texture.
        if (!_watchCamera.enabled)
        {
            _watchCamera.enabled = true;
        }

        if (_showTutorial)
        {
            // Clears any showing notification before posting the 5-second tip that names the use
            // key.
            Singleton<NotificationSystem>.Instance.KillCurrentNotification();
            Singleton<NotificationSystem>.Instance.NewNotification("Press " + UGUITools.FormatColor(Options.InputSettings.KEYS_USE, "FFE400") + " to cycle through the different watch modes.", 5f);
            _showTutorial = false;
        }
    }

	public void Hide()
	{
        // The guard makes repeated Hide calls raise the unfreeze events only once per showing.
        if (Visible)
        {
            _watchCamera.enabled = false;
            EventManager.RaiseEvent(new FreezeGameInputEvent(false));
            EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
            EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));

            _visible = false;
        }
    }

    private void ToggleBacklight()
	{
        // The light is on only at night, judged from the time of day at the moment of the call.
        _light.enabled = !Singleton<Atmosphere>.Instance.DayTime;

        // Update self-illumination of backlight
		for (int i = 0; i < _watchRenderer.sharedMaterials.Length; i++)
		{
			// These are shared materials, so other renderers using them change too; a _glow of 0.5
			// gives mid grey at night, and anything above 1 gives white because Color.Lerp clamps.
			_watchRenderer.sharedMaterials[i].EnableKeyword("_EMISSION");
			_watchRenderer.sharedMaterials[i].SetColor("_EmissionColor", Singleton<Atmosphere>.Instance.DayTime ? Color.black : Color.Lerp(Color.black, Color.white, _glow));
		}
    }

    /// <summary>
    /// Called every frame. After a Show reset it waits _time seconds, then picks the next step from
    /// health. Below 4% it loops the beeping clip and checks again after 1 second. Below 10% it
    /// beeps once and waits 10 seconds, below 25% it beeps once and waits 30, and otherwise it
    /// stays silent and waits 30.
    /// </summary>
    private void CheckWarning()
	{
		// prevent immediate beep
		if (_delayed)
		{
			_delayed = false;

			// Silences a looping critical beep before the 90-second wait.
			_audioSource.Stop();

			_timer = 0f;
            _time = 90f;
        }
        else
        {
            // Increment timer
            _timer += Time.deltaTime;
            
            // Beep if the interval has been met.
            if (_timer < _time)
            {
                return;
            }

            // Beep at critical health interval
            if (Singleton<PlayerStatistics>.Instance.HealthPercent < 0.04f)
            {
                _audioSource.clip = _beeping;
                _audioSource.loop = true;
                _audioSource.volume = _volume;
                // Play restarts the looping clip at each 1-second check while health stays
                // critical.
                _audioSource.Play();

                _timer = 0f;
                _time = 1f;
            }
            // Beep at low health interval
            else if (Singleton<PlayerStatistics>.Instance.HealthPercent < 0.1f)
            {
                // Ends the looping critical clip if health has just risen out of that range.
                _audioSource.Stop();
                _audioSource.PlayOneShot(_beep, _volume);

                _timer = 0f;
                _time = 10f;
            }
            // Beep at urgent health interval
            else if (Singleton<PlayerStatistics>.Instance.HealthPercent < 0.25f)
            {
                _audioSource.Stop();
                _audioSource.PlayOneShot(_beep, _volume);

                _timer = 0f;
                _time = 30f;
            }
            // Don’t beep
            else
            {
                _timer = 0f;
                _time = 30f;
            }
        }
    }

    /// <summary>
    /// Beeps, steps the mode 0 to 1 to 0, and shows only the matching face.
    /// </summary>
    private void SwitchWatchMode()
    {
        _audioSource.PlayOneShot(_beep, _volume);

        _currentMode++;

        // "loop back"
        if (_currentMode > 1)
        {
            _currentMode = 0;
        }

        // Switch between watch faces
        switch (_currentMode)
        {
            case 0:
                _watchMode2.SetActive(false);
                _watchMode1.SetActive(true);
                break;

            case 1:
                _watchMode1.SetActive(false);
                _watchMode2.SetActive(true);
                break;
        }
    }

    public JObject Save()
    {
        JObject data = new JObject();
        // Mode, timers and visibility are not saved and start fresh.
        data.AddField("ShowTutorial", _showTutorial);
        return data;
    }

    public void Load(JObject data)
    {
        _showTutorial = data.GetField("ShowTutorial").GetValue<bool>();

        // Brings the backlight in line with the current time of day without waiting for a sunset
        // event.
        ToggleBacklight();
    }
}
