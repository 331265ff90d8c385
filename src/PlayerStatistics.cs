/*
 * Tracks the player's health, calories, fluids, sleep and breath, along with a set of active
 * status effects, and updates them in LateUpdate. Each frame it first applies the per-hour rates
 * of every active effect. Then the temperature, hunger, thirst, breath, health and sleep steps
 * run; each adds or removes effects based on thresholds. The same effect set and the breath value
 * then drive the screen overlays, decals, particles and audio. Game-hour changes from GameTime
 * feed SleepForHours and clear illness. Damage, eating and death come in through public methods,
 * and Save/Load round-trip the stats and effects through JObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prinelix;
using Prinelix.IO;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using ch.sycoforge.Decal;
using Ceto;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton component holding every survival value. The private point fields share the 0..700
/// scale set by the *_POINTS_MAXIMUM constants, and the percent properties divide by those to give
/// 0..1.
/// </summary>
[RequireComponent(typeof(PlayerMovement))]
public class PlayerStatistics : Singleton<PlayerStatistics>, ISaveable
{
    public bool displayGUI = true;
    /// <summary>
    /// When true, LateUpdate skips effect rates and every stat update, and ApplyDamage returns at
    /// once; visuals and audio still run.
    /// </summary>
    public bool Invincible = false;

    [SerializeField]
    private ParticleSystem _bleedingParticles, _bleedingUnderWaterParticles, _vomitParticles, _breathParticles;
    [SerializeField]
    private Transform _brokenWristBone;

    private CharacterController _controller;
    private PlayerAudioManager _playerAudioManager;
    /// <summary>
    /// Per-day drain used by hunger and thirst; each of those steps overwrites it before use, so no
    /// value carries between frames.
    /// </summary>
    private float _calorieBurnFactor;
    private bool _extremeCalorieBurn;
    /// <summary>
    /// Seconds since the camera went below the wave surface; it picks the gasp sound on surfacing
    /// and is reset to 0 only after a dive longer than 10 s.
    /// </summary>
    private float _underWaterTime;
    private bool _inWater;
    private bool _floatingOnWater;
    /// <summary>
    /// Set by Die so the death sequence starts a single time even if several paths bring health to
    /// zero.
    /// </summary>
    private bool _dead;
    private float _velocity;

    // hit effect
    [SerializeField]
    private Image drowningTexture;
    [SerializeField]
    private Image damageTexture;
    [SerializeField]
    private Image poisonTexture;
    [SerializeField]
    private GameObject bleedingDecal;
    [SerializeField]
    private GameObject poisonDecal;

    public GameObject armBandage;

    #region Survival Stats Parameters

    /// <summary>
    /// Current point values, each starting full at the shared maximum of 700.
    /// </summary>
    private float _health = 100 * 7;
    private float _calories = 100 * 7;
    private float _fluids = 100 * 7;
    public float _sleep = 100 * 7;
    /// <summary>
    /// Days from full to empty. Hunger and thirst divide the maximum by these, so hunger drains
    /// 700/3 ≈ 233.3 points per game day and thirst drains 700.
    /// </summary>
    private const int DAYS_TO_DEPLETE_HUNGER = 3;
    private const int DAYS_TO_DEPLETE_THIRST = 1;
    private const int DAYS_TO_DEPLETE_SLEEP = 3;

    /// <summary>
    /// Breath runs 0..maxBreath; UpdatePlayerBreath clamps it each frame.
    /// </summary>
    public float breath = 100f;
    public float maxBreath = 100f;

    /// <summary>
    /// maxBreath minus breath, so 0 at full breath and 100 when empty with the defaults; it drives
    /// the drowning overlay alpha and the drowning sound volume.
    /// </summary>
    public float drowningIntensity;

    public float bodyTemperature = 98f;
    public float environmentTemperature = 75f;

    public const float HEALTH_POINTS_MAXIMUM = 100f * 7f;
    public const float HUNGER_POINTS_MAXIMUM = 100f * 7f;
    public const float THIRST_POINTS_MAXIMUM = 100f * 7f;
    private const float SLEEP_POINTS_MAXIMUM = 100f * 7f;

    /// <summary>
    /// Per-day costs used by SleepForHours; hunger and sleep are 700/3 ≈ 233.3, and thirst is a
    /// full 700.
    /// </summary>
    private const float HUNGER_POINTS_PER_DAY = 100f * 7f / 3f;
    private const float THIRST_POINTS_PER_DAY = 100f * 7f;
    private const float SLEEP_POINTS_PER_DAY = 100 * 7f / 3f;

    /// <summary>
    /// Units per second. Surfacing regains 40 breath per second, so empty breath refills in 2.5 s;
    /// drain is this 1.5 times a speed-dependent factor.
    /// </summary>
    private float _breathRegainSpeed = 40f;
    private float _breathDrainSpeed = 1.5f;

    /// <summary>
    /// _lastCough counts seconds since the last cough and _coughTimer is the wait before the next.
    /// Both start at 0, so the first cough can happen as soon as illness is present.
    /// </summary>
    private float _lastCough;
    private float _coughTimer;

    /// <summary>
    /// Active effects. HashSet.Add makes applying twice a no-op and returns the "newly added"
    /// result that ApplyStatusEffect relies on; Save/Load write and rebuild this set.
    /// </summary>
    private HashSet<PlayerEffect> _playerEffects = new HashSet<PlayerEffect>();

    #endregion

    #region Initialation And Uninitialization

    /// <summary>
    /// Caches the controller from the PlayerMovement singleton, so that singleton must be
    /// initialised first; the three overlay images start hidden until an effect turns them on.
    /// </summary>
    void Start()
    {
        _controller = PlayerMovement.Instance.CharacterController;
        _playerAudioManager = GetComponent<PlayerAudioManager>();

        damageTexture.enabled = false;
        drowningTexture.enabled = false;
        poisonTexture.enabled = false;

        // Every game-hour change runs SleepForHours and clears illness; OnDestroy undoes this
        // subscription.
        GameTime.Instance.HourChanged += GameTime_HourChanged;
    }

    void OnDestroy()
    {
        // Unity's bool conversion is false once the GameTime object is destroyed, so unsubscribing
        // is skipped during teardown.
        if (GameTime.Instance)
        {
            GameTime.Instance.HourChanged -= GameTime_HourChanged;
        }
    }

    #endregion

    #region Survival Stats Properties

    /// <summary>
    /// Fractions of the 700 maximum; for example, 350 calories gives CaloriesPercent 0.5.
    /// </summary>
    public float HealthPercent
    {
        get
        {
            return _health / HEALTH_POINTS_MAXIMUM;
        }
    }

    public float CaloriesPercent
    {
        get
        {
            return _calories / HUNGER_POINTS_MAXIMUM;
        }
    }

    public float FluidsPercent
    {
        get
        {
            return _fluids / THIRST_POINTS_MAXIMUM;
        }
    }

    public float SleepPercent
    {
        get
        {
            return _sleep / SLEEP_POINTS_MAXIMUM;
        }
    }

    #endregion

    void LateUpdate()
    {
        // A paused game (timeScale 0) or a level load freezes all stats, visuals and audio for the
        // frame.
        if (Time.timeScale == 0)
        {
            return;
        }

        if (LevelLoader.IsLoading)
        {
            return;
        }

        // Speed is clamped to 0..20 and only compared against the 0.2 and 5 thresholds in
        // UpdatePlayerBreath.
        _velocity = Mathf.Clamp(_controller.velocity.magnitude, 0, 20);

        // Sum of every effect's temperature contribution this frame, passed to
        // UpdatePlayerTemperature.
        float effectTemperature = 0f;

        _inWater = PlayerMovement.Instance.inWater;
        _floatingOnWater = PlayerMovement.Instance.isFloating;
        _extremeCalorieBurn = PlayerMovement.Instance.sprinting;

        if (!Invincible)
        {
            foreach (var effect in _playerEffects)
            {
                // A Duration of -1 marks an effect that does not expire. Otherwise the effect is
                // dropped once more game hours than Duration have passed since its StartedTime.
                if (effect.Duration != -1)
                {
                    if (GameTime.GetHoursSince(effect.StartedTime) > effect.Duration)
                    {
                        // Returning right after Remove stops enumerating the set that was just
                        // changed; the rest of this frame's stat updates, visuals and audio are
                        // skipped.
                        _playerEffects.Remove(effect);
                        return;
                    }
                }

                // Effect rates are per game hour, scaled by the game hours elapsed this frame. For
                // example, a HealthEffectRate of -10 over 0.05 game hours takes 0.5 health.
                _fluids += effect.WaterEffectRate * GameTime.DeltaTimeHour;
                _calories += effect.CalorieEffectRate * GameTime.DeltaTimeHour;
                _health += effect.HealthEffectRate * GameTime.DeltaTimeHour;
                effectTemperature += effect.TemperatureEffectRate * GameTime.DeltaTimeHour;

                // Dying here passes the effect's name, which Die_Sequence uses to choose the death
                // animation.
                if (_health <= 0f)
                {
                    Die(effect.Name);
                    return;
                }
            }

            // Order matters: temperature, hunger, thirst and breath add or remove effects before
            // UpdatePlayerHealth looks at the effect count to decide on regeneration.
            UpdatePlayerTemperature(effectTemperature);

            UpdatePlayerHunger();

            UpdatePlayerThirst();

            UpdatePlayerBreath();

            UpdatePlayerHealth();

            UpdatePlayerSleep();
        }

        VisualiseStatusEffects();

        UpdateAudio();
    }

    /// <summary>
    /// Health at 0 reached outside the effect loop, for example from ApplyDamage with no active
    /// effects, dies with an empty cause, so the bare "Death_" animation plays.
    /// </summary>
    void UpdatePlayerHealth()
    {
        if (_health <= 0f)
        {
            Die();
            return;
        }

        // Regeneration starts only when calories and fluids are both at least 490 (70% of 700) and
        // no other effect is active, and it stops as soon as either drops below 490. Once
        // regeneration is in the set, the count is 1, so the first branch is not re-entered.
        if (_calories >= 0.7f * HUNGER_POINTS_MAXIMUM &&
            _fluids >= 0.7f * THIRST_POINTS_MAXIMUM &&
            _playerEffects.Count == 0)
        {
            ApplyStatusEffect(StatusEffect.HEALTH_REGENERATION);
        }
        else if (_calories < 0.7f * HUNGER_POINTS_MAXIMUM ||
                 _fluids < 0.7f * THIRST_POINTS_MAXIMUM)
        {
            RemoveStatusEffect(StatusEffect.HEALTH_REGENERATION);
        }

        // The clamp keeps effect rates and regeneration from pushing health past 700; the death
        // check above has already handled 0 and below.
        _health = Mathf.Clamp(_health, 0f, HEALTH_POINTS_MAXIMUM);
    }

    void UpdatePlayerHunger()
    {
        // Sprinting burns 20% faster: 700/3 × 1.2 = 280 points per game day instead of about
        // 233.3.
        float multiplier = (_extremeCalorieBurn ? 1.2f : 1f);
        _calorieBurnFactor = (HUNGER_POINTS_MAXIMUM / DAYS_TO_DEPLETE_HUNGER) * multiplier;
        _calories -= GameTime.DeltaTimeDay * _calorieBurnFactor;
        _calories = Mathf.Clamp(_calories, 0f, HUNGER_POINTS_MAXIMUM);

        // The clamp leaves exactly 0 when depleted. Starvation stays on while empty and is removed
        // as soon as food lifts the value above 0.
        if (Mathf.Approximately(_calories, 0f))
        {
            ApplyStatusEffect(StatusEffect.STARVATION);
        }
        else
        {
            RemoveStatusEffect(StatusEffect.STARVATION);
        }
    }

    void UpdatePlayerThirst()
    {
        // Thirst reuses the sprint multiplier: 700 × 1.2 = 840 points per day while sprinting, so
        // full fluids last about 20 game hours instead of 24.
        float multiplier = (_extremeCalorieBurn ? 1.2f : 1f);
        _calorieBurnFactor = (THIRST_POINTS_MAXIMUM / DAYS_TO_DEPLETE_THIRST) * multiplier;
        _fluids -= GameTime.DeltaTimeDay * _calorieBurnFactor;
        _fluids = Mathf.Clamp(_fluids, 0f, THIRST_POINTS_MAXIMUM);

        if (Mathf.Approximately(_fluids, 0f))
        {
            ApplyStatusEffect(StatusEffect.DEHYDRATION);
        }
        else
        {
            RemoveStatusEffect(StatusEffect.DEHYDRATION);
        }
    }

    void UpdatePlayerSleep()
    {
        // Sleep drains 700/3 per game day, so a full bar empties in three game days. At 0,
        // sprinting is disabled and TIRED applied; any value above 0 re-enables sprinting each
        // frame.
        _sleep -= GameTime.DeltaTimeDay * SLEEP_POINTS_PER_DAY;
        _sleep = Mathf.Clamp(_sleep, 0f, SLEEP_POINTS_MAXIMUM);

        if (Mathf.Approximately(_sleep, 0f))
        {
            PlayerMovement.Instance.CanSprint = false;
            ApplyStatusEffect(StatusEffect.TIRED);
        }
        else
        {
            RemoveStatusEffect(StatusEffect.TIRED);
            PlayerMovement.Instance.CanSprint = true;
        }
    }

    /// <summary>
    /// Above water means the camera is higher than the wave height sampled at the player's x and z,
    /// so head position decides, not body position.
    /// </summary>
    void UpdatePlayerBreath()
    {
        // if above water
        if (Cameras.Main.transform.position.y > Ocean.Instance.QueryWaves(transform.position.x, transform.position.z))
        {
            // Regain uses real seconds (Time.deltaTime), while hunger, thirst and sleep drain by
            // game time.
            if (breath < maxBreath)
                breath += 1f * (Time.deltaTime * _breathRegainSpeed);
            // Surfacing after more than 10 s plays a gasp scaled by dive length: under 12 s light,
            // under 20 s medium, 20 s or more heavy.
            if (_underWaterTime > 10f)
            {
                if (_underWaterTime < 12f)
                    _playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Light);
                else if (_underWaterTime < 20f)
                    _playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Med);
                else
                    _playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Heavy);
                _underWaterTime = 0f;
            }
        }

        // if underwater
        else
        {
            // On the first underwater frame the timer is still 0, so the player audio is stopped
            // once as the head goes under.
            if (Mathf.Approximately(_underWaterTime, 0f))
                _playerAudioManager.StopAudio();
            _underWaterTime += Time.deltaTime;
            if (breath > 0)
            {
                // Drain per second is the factor times 1.5: 7.5 above speed 5, 5.25 above 0.2,
                // otherwise 3. Full breath of 100 lasts about 13 s swimming fast and about 33 s
                // keeping still.
                if (_velocity > 5f)
                    breath -= 5f * (Time.deltaTime * _breathDrainSpeed);
                else if (_velocity > 0.2f)
                    breath -= 3.5f * (Time.deltaTime * _breathDrainSpeed);
                else
                    breath -= 2f * (Time.deltaTime * _breathDrainSpeed);
            }
        }

        // DROWNING is added while breath is at or below 0 and removed the moment any breath is
        // regained.
        if (breath <= 0)
        {
            ApplyStatusEffect(StatusEffect.DROWNING);
        }
        else
        {
            RemoveStatusEffect(StatusEffect.DROWNING);
        }
        // Breath can dip below 0 for the effect check; drowningIntensity is derived from the
        // clamped value, so it stays within 0..maxBreath.
        breath = Mathf.Clamp(breath, 0f, maxBreath);
        drowningIntensity = maxBreath - breath;
    }

    private void UpdatePlayerTemperature(float effectTemperature)
    {
        // In water the reading is the ocean's temperature at the player's depth; on land it is the
        // apparent air temperature. This local hides the public field of the same name, which is
        // not updated here.
        float environmentTemperature = _inWater ?
            AtmosphereTemperature.Instance.GetOceanTemperatureForDepth(transform.position.y)
            : AtmosphereTemperature.Instance.ApparentTemperature;

        // Only a reading above 32 and up to 45 applies ILLNESS; 40 does, while 30 and 50 do not.
        // Illness is cleared on each game-hour change and reapplied here while the reading stays
        // in range.
        if (environmentTemperature > 32f)
        {
            if (environmentTemperature <= 45f)
            {
                ApplyStatusEffect(StatusEffect.ILLNESS);
            }
        }
    }

    /// <summary>
    /// The running and drowning loops exclude each other: on land the drowning source is stopped,
    /// and in water the running source is stopped.
    /// </summary>
    void UpdateAudio()
    {
        //running
        if (!_inWater)
        {
            if (_playerAudioManager.sourceDrowning.isPlaying)
            {
                _playerAudioManager.sourceDrowning.Stop();
            }

            if (!_playerAudioManager.sourceRunning.isPlaying)
            {
                // The running loop starts silent and fades in at 0.1 per second while sprinting,
                // reaching full volume after 10 s; otherwise it fades out at the same rate.
                _playerAudioManager.sourceRunning.volume = 0f;
                _playerAudioManager.sourceRunning.Play();
            }

            if (_extremeCalorieBurn)
            {
                _playerAudioManager.sourceRunning.volume += 0.1f * Time.deltaTime;
            }
            else if (_playerAudioManager.sourceRunning.volume > 0f)
            {
                _playerAudioManager.sourceRunning.volume -= 0.1f * Time.deltaTime;
            }
        }
        // drowning
        else
        {
            if (_playerAudioManager.sourceRunning.isPlaying)
            {
                _playerAudioManager.sourceRunning.Stop();
            }

            // Floating at the surface silences the drowning loop; when submerged, its volume
            // follows drowningIntensity.
            if (_floatingOnWater)
            {
                if (_playerAudioManager.sourceDrowning.isPlaying)
                    _playerAudioManager.sourceDrowning.Stop();
            }
            else
            {
                if (!_playerAudioManager.sourceDrowning.isPlaying)
                {
                    _playerAudioManager.sourceDrowning.volume = 0f;
                    _playerAudioManager.sourceDrowning.Play();
                }

                // Volume is (intensity - 80) / 100 × 5: 0 at 80, 0.5 at 90 and 1 at 100, so the
                // sound only rises once breath falls below 20.
                _playerAudioManager.sourceDrowning.volume = (drowningIntensity - 80f) / 100f * 5f;
            }
        }
    }

    void VisualiseStatusEffects()
    {
        #region Drowning visulization

        if (drowningIntensity <= 0f)
        {
            drowningTexture.enabled = false;
        }
        else
        {
            drowningTexture.enabled = true;

            // Overlay alpha is intensity / 100, so half breath (intensity 50) gives alpha 0.5.
            Color overdoseColor = Color.white;
            overdoseColor.a = drowningIntensity / 100f;
            drowningTexture.color = overdoseColor;
        }
        #endregion

        #region Cough effect
        // _lastCough stops counting one second past the current wait, so it stays bounded while
        // the player is well.
        if (_lastCough < _coughTimer + 1f)
        {
            _lastCough += Time.deltaTime;
        }
        // Coughing needs ILLNESS and dry land. Each cough picks the next wait with the integer
        // Random.Range, 60 to 299 seconds.
        if (_playerEffects.Contains(StatusEffect.ILLNESS))
        {
            if (_lastCough >= _coughTimer)
            {
                if (!_inWater)
                {
                    _playerAudioManager.PlaySoundRange(_playerAudioManager.coughingClip);
                    _lastCough = 0f;
                    _coughTimer = UnityEngine.Random.Range(60, 300);
                }
            }
        }
        #endregion

        #region Poison Effect
        // The poison decal fades in or out by 0.01 alpha per frame, about 100 frames from
        // invisible to full; the step is per frame, not per second.
        var poisonRenderer = poisonDecal.GetComponent<Renderer>();

        // The colour is read from and written to sharedMaterial, so the change reaches every
        // renderer using that material; the write is skipped once alpha reaches 1.
        Color colorPoison = poisonRenderer.sharedMaterial.color;
        if (_playerEffects.Contains(StatusEffect.POISON))
        {
            if (colorPoison.a < 1f)
                colorPoison.a += 0.01f;
        }
        else
        {
            if (colorPoison.a > 0f)
                colorPoison.a -= 0.01f;
        }
        // At alpha 0 or below, the renderer is switched off instead of drawing an invisible decal.
        if (colorPoison.a <= 0f)
        {
            poisonRenderer.enabled = false;
        }
        else
        {
            if (!poisonRenderer.enabled)
                poisonRenderer.enabled = true;

            if (colorPoison.a < 1f)
            {
                poisonRenderer.sharedMaterial.color = colorPoison;
            }
        }
        #endregion

        #region Bleeding effect
        // The bleeding decal uses the same 0.01-per-frame fade as poison. While bleeding, the arm
        // bandage renderer is hidden; this method only ever hides it.
        var bleedingRenderer = bleedingDecal.GetComponent<Renderer>();
        Color colorBlood = bleedingRenderer.sharedMaterial.color;
        
        if (_playerEffects.Contains(StatusEffect.BLEEDING))
        {
            var r = armBandage.GetComponent<Renderer>();

            if (r.enabled)
                r.enabled = false;

            if (colorBlood.a < 1f)
                colorBlood.a += 0.01f;
        }
        else
        {
            if (colorBlood.a > 0f)
                colorBlood.a -= 0.01f;
        }

        //if we are in water play bleedingUnderWaterParticles otherwise play bleedingParticles
        if (_playerEffects.Contains(StatusEffect.BLEEDING))
        {
            // Submerged means in water and not floating; then the underwater blood particles play,
            // otherwise the normal ones. Play is only called on a stopped system, so it is not
            // restarted every frame.
            if (PlayerMovement.Instance.inWater && !PlayerMovement.Instance.isFloating)
            {
                if (_bleedingParticles != null)
                    if (_bleedingParticles.isPlaying)
                        _bleedingParticles.Stop();

                if (_bleedingUnderWaterParticles != null)
                    if (_bleedingUnderWaterParticles.isStopped)
                        _bleedingUnderWaterParticles.Play();
            }
            else
            {
                if (_bleedingUnderWaterParticles != null)
                    if (_bleedingUnderWaterParticles.isPlaying)
                        _bleedingUnderWaterParticles.Stop();

                if (_bleedingParticles != null)
                    if (_bleedingParticles.isStopped)
                        _bleedingParticles.Play();
            }

        }
        else
        {
            if (_bleedingParticles != null)
                if (_bleedingParticles.isPlaying)
                    _bleedingParticles.Stop();

            if (_bleedingUnderWaterParticles != null)
                if (_bleedingUnderWaterParticles.isPlaying)
                    _bleedingUnderWaterParticles.Stop();
        }

        if (colorBlood.a <= 0f)
        {
            bleedingRenderer.enabled = false;
        }
        else
        {
            if (!bleedingRenderer.enabled)
                bleedingRenderer.enabled = true;

            if (colorBlood.a < 1f)
            {
                bleedingRenderer.sharedMaterial.color = colorBlood;


            }
        }
        #endregion

        #region BROKEN_BONES effect
        // While BROKEN_BONES is active, the wrist bone is posed every frame to the fixed local
        // angles below.
        if (_brokenWristBone != null)
        {
            if (_playerEffects.Contains(StatusEffect.BROKEN_BONES))
            {
                _brokenWristBone.localEulerAngles = new Vector3(13f, 1.6f, -33f);
            }
        }
        #endregion
    }

    /// <summary>
    /// Called with the hours from each HourChanged event. Sleep gains a fixed 700/3; calories and
    /// fluids lose a per-hour share, for example 8 hours costs 233.3/24 × 8 ≈ 77.8 calories and
    /// 700/24 × 8 ≈ 233.3 fluids.
    /// </summary>
    void SleepForHours(float sleptTime)
    {
        // Expend the player's survival points costs while sleeping
        _sleep += SLEEP_POINTS_PER_DAY;
        _sleep = Mathf.Clamp(_sleep, 0f, SLEEP_POINTS_MAXIMUM);

        _calories -= HUNGER_POINTS_PER_DAY / 24f * sleptTime;
        _calories = Mathf.Clamp(_calories, 0f, HUNGER_POINTS_MAXIMUM);

        _fluids -= THIRST_POINTS_PER_DAY / 24f * sleptTime;
        _fluids = Mathf.Clamp(_fluids, 0f, THIRST_POINTS_MAXIMUM);
    }

    /// <summary>
    /// HourChanged drives both the sleep accounting and the hourly clearing of illness.
    /// </summary>
    private void GameTime_HourChanged(float hours)
    {
        SleepForHours(hours);
        RemoveStatusEffect(StatusEffect.ILLNESS);
    }

    #region Effect Coroutines

    /// <summary>
    /// Fades the full-screen poison overlay from alpha 1 at 0.06 per second, about 17 s, and hides
    /// it once alpha drops below 0. A new POISON effect and Vomit both start it, so two runs can
    /// overlap on the same image.
    /// </summary>
    private IEnumerator PoisonUI()
    {
        poisonTexture.enabled = true;
        poisonTexture.color = Color.white;

        while (poisonTexture.color.a >= 0f)
        {
            var col = poisonTexture.color;
            col.a -= 0.06f * Time.deltaTime;
            poisonTexture.color = col;
            yield return null;
        }

        poisonTexture.enabled = false;
    }

    /// <summary>
    /// Same 17-second fade as PoisonUI on the damage overlay; it also starts the heartbeat.
    /// </summary>
    private IEnumerator DamageUI()
    {
        damageTexture.enabled = true;
        damageTexture.color = Color.white;
        HeartBeatPanic();

        while (damageTexture.color.a >= 0f)
        {
            var col = damageTexture.color;
            col.a -= 0.06f * Time.deltaTime;
            damageTexture.color = col;
            yield return null;
        }

        damageTexture.enabled = false;
    }

    private bool _heartBeatActive;

    /// <summary>
    /// The _heartBeatActive flag lets only one HeartBeat coroutine run; calls made while one is
    /// running are ignored rather than extending it.
    /// </summary>
    public void HeartBeatPanic()
    {
        if (!_heartBeatActive)
        {
            _heartBeatActive = true;
            StartCoroutine(HeartBeat());
        }
    }

    /// <summary>
    /// Plays the heartbeat for 20 s. The first beat lands on the first frame because currentRate
    /// starts equal to the 0.3 s interval. Each beat then lengthens the interval by 0.007 s up to
    /// 0.8 s (about 72 beats), while volume falls 0.05 per second from 1 to about 0.
    /// </summary>
    private IEnumerator HeartBeat()
    {
        float heartBeatTime = 0f;
        float heartBeatRate = .3f;
        float currentRate = .3f;

        _playerAudioManager.sourceHeartBeat.volume = 1f;

        while (heartBeatTime < 20f)
        {
            heartBeatTime += 1f * Time.deltaTime;
            currentRate += 1f * Time.deltaTime;
            if (currentRate >= heartBeatRate)
            {
                currentRate = 0f;

                if (heartBeatRate < 0.8f)
                    heartBeatRate += 0.007f;

                _playerAudioManager.sourceHeartBeat.Play();
            }

            _playerAudioManager.sourceHeartBeat.volume -= 0.05f * Time.deltaTime;
            yield return null;
        }

        _heartBeatActive = false;

        _playerAudioManager.sourceHeartBeat.Stop();
    }

    #endregion

    #region Status Effect Methods

    public void ApplyFire(float fireDensity)
    {
        float safeDencity = 5f;

        if (fireDensity > safeDencity)
        {

        }
    }
    /// <summary>
    /// At 10 health or less, any hit kills outright without subtracting. Above that, damage is
    /// subtracted unclamped, so 150 health taking 200 leaves -50. The next frame's effect loop then
    /// dies with the first active effect's name, or UpdatePlayerHealth dies with an empty cause.
    /// </summary>
    public void ApplyDamage(float damage, string attackCause = "")
    {
        if (Invincible) {
            return;
        }

        if (_health <= 10f)
        {
            Die(attackCause);
            return;
        }

        _health -= damage;
        StartCoroutine("DamageUI");
        CameraMovement.Instance.PlayAnimationClip("TakeDamage", true);
        // When submerged (in water and not floating), the underwater hurt sound plays.
        if (_inWater && !_floatingOnWater)
        {
            _playerAudioManager.PlaySoundRange(_playerAudioManager.takeDamageUnderwater);
        }
        else
        {
            _playerAudioManager.PlaySoundRange(_playerAudioManager.takeDamage);
        }
    }

    /// <summary>
    /// Falls over 5 units deal 200 and add BROKEN_BONES before the damage, so the effect lands even
    /// when invincible; shorter falls deal 100. The cause matches the "Fall_damage" case in
    /// Die_Sequence.
    /// </summary>
    public void ApplyFallDamage(float fallDistance)
    {
        //For the sake of not breaking the prototype system, here's the duct tape version.
        float fallDamage = 100f;
        if (fallDistance > 5f)
        {
            fallDamage = 200f;
            ApplyStatusEffect(StatusEffect.BROKEN_BONES);
        }
        ApplyDamage(fallDamage, "Fall_damage");
    }

    private void Die(string deathCause = "")
    {
        if (_dead)
        {
            return;
        }

        _dead = true;
        StartCoroutine(Die_Sequence(deathCause));
    }

    /// <summary>
    /// Locks movement and camera by raising their busy counters and disabling mouse look. It then
    /// plays the animation chosen by the cause, waits for it to finish and quits the game. The
    /// counters are not lowered here.
    /// </summary>
    IEnumerator Die_Sequence(string deathCause)
    {
        float waitTime = 4f;
        PlayerMovement.Instance.IsBusy++;
        CameraMovement.Instance.IsBusy++;
        CameraMovement.Instance.MouseLook.enabled = false;

        const string INITIAL_DEATH_STATE = "Death_";

        // Causes are matched against StatusEffect names and the literal strings "Shark",
        // "Shark_nip" and "Fall_damage"; an empty or unmatched cause keeps the bare "Death_"
        // state. Collapse deaths from effects also clear crouching.
        string deathAnimation = INITIAL_DEATH_STATE;
        if (deathCause == StatusEffect.BLEEDING.Name)
        {
            deathAnimation = "Death_Collapse";
            PlayerMovement.Instance.crouched = false;
            waitTime = 4f;
        }
        else if (deathCause == StatusEffect.BROKEN_BONES.Name)
        {
            deathAnimation = "Death_Collapse";
            PlayerMovement.Instance.crouched = false;
            waitTime = 4f;
        }
        else if (deathCause == StatusEffect.DEHYDRATION.Name)
        {
            deathAnimation = "Death_Collapse";
            PlayerMovement.Instance.crouched = false;
            waitTime = 4f;
        }
        else if (deathCause == StatusEffect.DROWNING.Name)
        {
            deathAnimation = "Death_Drown";
            waitTime = 4f;
        }
        else if (deathCause == StatusEffect.ILLNESS.Name)
        {
            deathAnimation = "Death_Collapse";
            PlayerMovement.Instance.crouched = false;
            waitTime = 4f;
        }
        else if (deathCause == StatusEffect.POISON.Name)
        {
            deathAnimation = "Death_Collapse";
            PlayerMovement.Instance.crouched = false;
            waitTime = 4f;
        }
        else if (deathCause == StatusEffect.STARVATION.Name)
        {
            deathAnimation = "Death_Collapse";
            PlayerMovement.Instance.crouched = false;
            waitTime = 4f;
        }
        else if (deathCause == "Shark")
        {
            deathAnimation = "Death_Collapse";
            waitTime = 4f;
        }
        else if (deathCause == "Shark_nip")
        {
            deathAnimation = "Death_Shark_Nip";
            waitTime = 4f;
        }
        else if (deathCause == "Fall_damage")
        {
            deathAnimation = "Death_Collapse";
            waitTime = 4f;
        }
        yield return StartCoroutine(Player_Character.Instance.PlayEventAnimation(deathAnimation, 10f, 1f));

        MainMenuController.Instance.QuitDeadGame();
    }
    
    /// <summary>
    /// vomitChance is a percentage compared with an integer roll of 0..99, so 0 never vomits and
    /// 100 always does; illness multiplies it by 1.5, turning 40 into 60. Gains are added
    /// unclamped; the hunger and thirst steps clamp them on the next frame that is not invincible.
    /// </summary>
    public void Eat(int calorieGain, float fluidGain = 0f, float vomitChance = 0f)
    {
        //play eat sound
        _playerAudioManager.PlaySound(_playerAudioManager.Eat);

        if (_playerEffects.Contains(StatusEffect.ILLNESS))
        {
            vomitChance *= 1.5f;
        }

        // StatsManager totals count what was eaten even if it is later vomited.
        StatsManager.Instance.statCalories += calorieGain;
        StatsManager.Instance.statHydration += fluidGain;

        _calories += calorieGain;
        _fluids += fluidGain;

        float vomitRandom = UnityEngine.Random.Range(0, 100);
        if (vomitRandom < vomitChance)
        {
            // The same random 1.5..5 s delay is used before the vomit and for its duration.
            StartCoroutine(Vomit(calorieGain, fluidGain, UnityEngine.Random.Range(1.5f, 5f)));
        }
    }

    /// <summary>
    /// After the delay, this takes back exactly what the meal gave, then plays the vomit animation,
    /// sound, poison overlay and particles. The player is held busy for a second delay and released
    /// by the matching decrement.
    /// </summary>
    IEnumerator Vomit(int calorieLoss, float fluidLoss, float vomitWaitTime)
    {
        StatsManager.Instance.statVomit++;
        yield return new WaitForSeconds(vomitWaitTime);

        PlayerMovement.Instance.IsBusy++;

        _calories -= calorieLoss;
        _fluids -= fluidLoss;

        CameraMovement.Instance.PlayAnimationClip("Vomit", true);

        _playerAudioManager.PlaySoundRange(_playerAudioManager.vomit);

        StartCoroutine("PoisonUI");

        // Resetting time restarts the particle system from its beginning.
        _vomitParticles.time = 0f;
        _vomitParticles.Play();

        yield return new WaitForSeconds(vomitWaitTime);

        _vomitParticles.Stop();

        PlayerMovement.Instance.IsBusy--;
    }

    /// <summary>
    /// Only a newly added effect gets a StartedTime, voice line and side effects; applying an
    /// effect already present changes nothing, so its duration is not extended. Any effect other
    /// than regeneration removes regeneration, which stops healing while an effect is active.
    /// </summary>
    public void ApplyStatusEffect(PlayerEffect effect)
    {
        var hasStatus = _playerEffects.Add(effect);
        if (hasStatus)
        {
            effect.StartedTime = GameTime.Now;

            if (effect != StatusEffect.HEALTH_REGENERATION)
            {
                RemoveStatusEffect(StatusEffect.HEALTH_REGENERATION);
            }

            // Names without a case here are added with no voice line or extra effect.
            switch (effect.Name)
            {
                case "BROKEN_BONES":
                    PlayerSpeech.Play("STATUS_BROKEN_BONES");
                    _playerAudioManager.PlaySound(_playerAudioManager.brokenWrist);
                    break;

                case "POISON":
                    PlayerSpeech.Play("STATUS_POISON");
                    StartCoroutine(PoisonUI());
                    break;

                case "ILLNESS":
                    PlayerSpeech.Play("STATUS_ILLNESS");
                    break;

                case "HYPOTHERMIA":
                    PlayerSpeech.Play("STATUS_HYPOTHERMIA");
                    break;

                case "DEHYDRATION":
                    PlayerSpeech.Play("STATUS_DEHYDRATION");
                    break;

                case "STARVING":
                    PlayerSpeech.Play("STATUS_STARVING");
                    break;

                case "BLEEDING":
                    PlayerSpeech.Play("STATUS_BLEEDING");
                    break;

                case "HEALTH_REGENERATION":
                    break;

                case "TIRED":
                    PlayerSpeech.Play("STATUS_TIRED");
                    break;
            }
        }
    }

    /// <summary>
    /// Returns whether the effect was present; the calls in this class ignore the result.
    /// </summary>
    public bool RemoveStatusEffect(PlayerEffect effect)
    {
        if (_playerEffects.Remove(effect))
        {
            return true;
        }
        return false;
    }

    #endregion

    #region Saving And Loading

    public JObject Save()
    {
        JObject data = new JObject();

        data.AddField("player_health", JSerializer.Serialize(_health));
        data.AddField("playerCalorie", JSerializer.Serialize(_calories));
        data.AddField("playerBodyfluid", JSerializer.Serialize(_fluids));
        data.AddField("playerBreath", JSerializer.Serialize(breath));
        data.AddField("playerBodytemp", JSerializer.Serialize(bodyTemperature));
        data.AddField("Sleep", JSerializer.Serialize(_sleep));

        // Effects are stored under keys numbered in the set's enumeration order, each holding the
        // effect's own saved data.
        JObject effects = new JObject();
        int index = 0;
        foreach (var effect in _playerEffects)
        {
            JObject effectData = effect.Save();
            effects.AddField("[" + index + "]PlayerEffect", effectData);
            index++;
        }

        data.AddField("PlayerEffects", effects);

        return data;
    }

    /// <summary>
    /// Restores the stats by key, then rebuilds effects by reading each child's saved name and
    /// applying the matching shared StatusEffect. ApplyStatusEffect stamps StartedTime with the
    /// current time, so durations restart on load. Names outside the switch, such as TIRED, are not
    /// restored but are recomputed by the next frame's updates, and effects already in the set are
    /// kept.
    /// </summary>
    public void Load(JObject data)
    {
        if (data != null && data.Type != JType.NULL)
        {
            _health = data.GetField("player_health").GetValue<float>();
            _calories = data.GetField("playerCalorie").GetValue<float>();
            _fluids = data.GetField("playerBodyfluid").GetValue<float>();
            breath = data.GetField("playerBreath").GetValue<float>();
            bodyTemperature = data.GetField("playerBodytemp").GetValue<float>();
            _sleep = data.GetField("Sleep").GetValue<float>();

            JObject effects = data.GetField("PlayerEffects");
            if (effects != null && !effects.IsNull())
            {
                if (effects.Children.Count > 0)
                {
                    // Children are read by position, so the numbered keys written by Save only
                    // keep entries distinct.
                    for (int i = 0; i < effects.Children.Count; i++)
                    {
                        var effect = new PlayerEffect();
                        var effectData = effects.Children[i];
                        effect.Load(effectData);
                        if (effect.Name != null)
                        {
                            switch (effect.Name)
                            {
                                case "BLEEDING":
                                    ApplyStatusEffect(StatusEffect.BLEEDING);
                                    break;
                                case "STARVING":
                                    ApplyStatusEffect(StatusEffect.STARVATION);
                                    break;
                                case "DEHYDRATION":
                                    ApplyStatusEffect(StatusEffect.DEHYDRATION);
                                    break;
                                case "BROKEN_BONES":
                                    ApplyStatusEffect(StatusEffect.BROKEN_BONES);
                                    break;
                                case "ILLNESS":
                                    ApplyStatusEffect(StatusEffect.ILLNESS);
                                    break;
                                case "POISON":
                                    ApplyStatusEffect(StatusEffect.POISON);
                                    break;
                                case "DROWING":
                                    ApplyStatusEffect(StatusEffect.DROWNING);
                                    break;
                            }
                        }
                        else { Debug.LogError("PlayerStatistics::Load:: Error loading effect.", this); }
                    }
                }
            }
            Debug.Log("PlayerStatistics::Load:: Loaded.", this);
        }
        else
        {
            Debug.LogError("PlayerStatistics::Load:: Save data was null or empty.", this);
        }
    }

    #endregion
}
