/*
 * Runs the intro cutscene: the player wakes in a jet, the jet loses altitude, explodes and crashes
 * into water, and reaching the raft ends the scene and starts a new game. Start sets up the
 * player, camera, menus, time, quality and audio, then launches WakeUp. Each stage coroutine
 * starts the next one (WakeUp, LoosingAltitude, CrashImpactWater, LandedInWater), while
 * ToggleLighting and LandedCrashExplosions loop alongside them. Update runs per-frame effects that
 * depend on _crashed, and it watches for an Escape skip or for the player nearing the raft, which
 * starts EndScene. LoadNewGame kills the stored coroutine handles and restores the global gravity,
 * light-count and volume values that the sequence changed.
 */
using Prinelix;
using Prinelix.UI;
using Prinelix.Utilities;
using Prinelix.Events;
using MovementEffects;
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrivateJet : MonoBehaviour
{
    [SerializeField]
    private GameObject _sceneContainer;
    private PlayerMovement _playerMovement;
    private CameraMovement _cameraMovement;
    private MouseLook _mouseLook;
    private GameObject _camAnimation;
    private GameObject _player;
    /// <summary>
    /// Captured in Start so that LoadNewGame can restore the pixel light count and the listener
    /// volume after the intro. EndScene fades the volume all the way to zero.
    /// </summary>
    private int _originalPixelLights;
    private float _originalListenerVolume;
    private float _originalMotionScale;
    [SerializeField]
    private Transform _playerCharacter;
    [SerializeField]
    private GameObject _jetCrashed;
    [SerializeField]
    private GameObject _jetNonCrashed;
    [SerializeField]
    private Transform _sittingPos;
    [SerializeField]
    private Transform _playerControllerPos;
    [SerializeField]
    private GameObject _jetComplete;
    [SerializeField]
    private GameObject _jetDamaged;
    [SerializeField]
    private AudioClip _wakeAudio;
    [SerializeField]
    private AudioClip _crashAudio;
    [SerializeField]
    private AudioClip _beltWarning;
    [SerializeField]
    private AudioClip _underwaterScreamClip;
    [SerializeField]
    private GameObject _explosion;
    [SerializeField]
    private Transform _explosionPos;
    [SerializeField]
    private GameObject _monitor;
    [SerializeField]
    private GameObject _dimLight;
    [SerializeField]
    private GameObject _backLights;
    [SerializeField]
    private Light _backLight;
    [SerializeField]
    private Light _backSpotLight;
    [SerializeField]
    private Transform _playerCrashPosition;
    [SerializeField]
    private GameObject _waterImpact;
    [SerializeField]
    private AudioSource _randomTurbulence;
    [SerializeField]
    private GameObject _raft;
    [SerializeField]
    private GameObject _crashedMonitor;
    [SerializeField]
    private AudioSource _jetEngine;
    [SerializeField]
    private Transform _underwaterProps;
    [SerializeField]
    private GameObject explosion;
    [SerializeField]
    private GameObject[] explosionPositions;
    [SerializeField]
    private Light flameLight;
    [SerializeField]
    private Transform _finalExplosionPos;
    [SerializeField]
    private GameObject _turbine;
    [SerializeField]
    private GameObject _inventoryFlareGun;

    /// <summary>
    /// Set in LandedInWater. It switches Update from the in-flight branch (light ramp, seat drift)
    /// to the underwater branch (prop spin, raft check).
    /// </summary>
    private bool _crashed;
    private bool _backLightsOn;
    private bool _eventFlyPlayerForward;
    /// <summary>
    /// Starts true and is cleared the first time the player comes within 3 units of the raft, so
    /// EndScene is started only once.
    /// </summary>
    private bool _endSequence = true;

    /// <summary>
    /// Becomes true only at the end of WakeUp, about 4.25 seconds in, so Escape does nothing before
    /// then.
    /// </summary>
    private bool _canSkipIntro;

    /// <summary>
    /// Each running stage's handle is kept so that LoadNewGame can kill whichever ones are running
    /// when the intro is skipped or ends.
    /// </summary>
    private IEnumerator<float> _wakeUpSequence;
    private IEnumerator<float> _loosingAltitudeSequence;
    private IEnumerator<float> _toggleLightingSequence;
    private IEnumerator<float> _crashImpactWaterSequence;
    private IEnumerator<float> _landedInWaterSequence;
    private IEnumerator<float> _landingCrashExplosionsSequence;
    private IEnumerator<float> _endSceneSequence;

    private void Start()
    {
        // The visible character model stays hidden in the cabin and is enabled in LandedInWater.
        _playerCharacter.gameObject.SetActive(false);

        _camAnimation = Singleton<CameraMovement>.Instance.gameObject;
        _player = Singleton<PlayerMovement>.Instance.gameObject;
        _player.transform.position = _playerControllerPos.position;

        _playerMovement = _player.GetComponent<PlayerMovement>();
        _cameraMovement = _camAnimation.GetComponent<CameraMovement>();
        _mouseLook = Singleton<MouseLook>.Instance;

        _raft.SetActive(false);

        if (Singleton<MainMenuController>.Instance)
        {
            Singleton<MainMenuController>.Instance.ShowSkipIntroText(true);
        }

        _playerMovement.IntroSceneSetup();

        Singleton<PlayerStatistics>.Instance.Invincible = true;

        // The camera is pinned to the seat transform rather than following the player. Later
        // effects move that transform: the tilt tweens, the fixed pitch and roll, and the forward
        // drift.
        _cameraMovement.FollowPlayer = false;
        _cameraMovement.CurrentCameraPosition = _sittingPos;

        // The menus stay frozen for the whole intro; LoadNewGame raises the same events with false
        // to unfreeze them.
        EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
        EventManager.RaiseEvent(new FreezeWatchMenuEvent(true));
        EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));
        EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        Singleton<GameTime>.Instance.MilitaryTime = 23.0f;
        Singleton<GameTime>.Instance.Paused = false;

        _originalPixelLights = QualitySettings.pixelLightCount;
        QualitySettings.pixelLightCount = 10;
        _originalListenerVolume = AudioListener.volume;

        if (Sunshine.Instance)
        {
            Sunshine.Instance.OvercastTexture = null;
        }

        _jetEngine.pitch = 0.75f;

        // Starts the chain of stages: each stage coroutine launches the next one when it finishes.
        _wakeUpSequence = Timing.RunCoroutine(WakeUp());
    }

    private void Update()
    {
        // Skipping goes straight to LoadNewGame. That cleanup kills every stage and restores the
        // global settings, so the skip can happen at any stage.
        if (Input.GetKeyDown(KeyCode.Escape) && _canSkipIntro && !LevelLoader.IsLoading)
        {
            LoadNewGame();
        }
        else
        {
            if (!_crashed)
            {
                if (_backLightsOn)
                {
                    // Intensity climbs by 1 per second from the 0 set in WakeUp, so each light
                    // reaches full in about a second. The last frame can overshoot 1 slightly.
                    if (_backLight.intensity < 1)
                    {
                        _backLight.intensity += Time.deltaTime;
                    }

                    if (_backSpotLight.intensity < 1)
                    {
                        _backSpotLight.intensity += Time.deltaTime;
                    }
                }

                if (_eventFlyPlayerForward)
                {
                    // Lerping by deltaTime * 6 eases the seat point toward one unit in front of
                    // the controller. At 60 fps each frame covers about 10% of the remaining gap.
                    _sittingPos.position = Vector3.Lerp(_sittingPos.position, _playerControllerPos.position + _playerControllerPos.forward, Time.deltaTime * 6);
                }
            }
            else
            {
                // Enumerating a Transform yields its direct children. Each child spins 16 degrees
                // per second about its x axis and 8 about its y axis.
                foreach (Transform go in _underwaterProps)
                {
                    go.Rotate(new Vector3(16 * Time.deltaTime, 8 * Time.deltaTime, 0), Space.Self);
                }

                if (Vector3.Distance(_player.transform.position, _raft.transform.position) < 3)
                {
                    if (_endSequence)
                    {
                        _endSequence = false;

                        _endSceneSequence = Timing.RunCoroutine(EndScene());
                    }
                }
                else
                {
                    // This flag is set every frame while the player is away from the raft.
                    // PrivateJetTutorial polls it to show its raft notification.
                    Singleton<PrivateJetTutorial>.Instance.findLifeRaft = true;
                }
            }

            if (_playerMovement.inWater)
            {
                // The engine's low-pass filter is on while the player is in water but not
                // floating, and off at the surface.
                _jetEngine.GetComponent<AudioLowPassFilter>().enabled = !_playerMovement.isFloating;
            }
        }
    }

    private IEnumerator<float> WakeUp()
    {
        _cameraMovement.transform.forward = _sittingPos.forward;
        _mouseLook.transform.forward = _sittingPos.forward;

        var rotationAngle = _player.transform.forward;
        rotationAngle.Normalize();

        // Mouse look is clamped around the player's forward direction and then disabled, so the
        // opening shake plays with a fixed view.
        _mouseLook.Clamp_Intro = true;
        _mouseLook.ClampViewToPos(rotationAngle);
        _mouseLook.enabled = false;

        yield return Timing.WaitForSeconds(2f);

        _cameraMovement.ShakeCamera(0.5f, 0.05f);
        GetComponent<AudioSource>().PlayOneShot(_wakeAudio);

        yield return Timing.WaitForSeconds(1f);

        GetComponent<AudioSource>().PlayOneShot(_beltWarning);

        yield return Timing.WaitForSeconds(.5f);
        _mouseLook.enabled = true;

        _backLights.SetActive(true);
        // The back lights start at zero intensity; Update ramps them up while _backLightsOn is
        // true.
        _backLight.intensity = 0;
        _backSpotLight.intensity = 0;

        _backLightsOn = true;

        _dimLight.SetActive(false);

        yield return Timing.WaitForSeconds(.75f);

        _canSkipIntro = true;

        _loosingAltitudeSequence = Timing.RunCoroutine(LoosingAltitude());
    }

    private IEnumerator<float> LoosingAltitude()
    {
        // IsBusy is incremented here and in EndScene. LandedInWater resets it to its default value
        // rather than decrementing it.
        _playerMovement.IsBusy++;

        _cameraMovement.FollowPlayer = false;
        _cameraMovement.CurrentCameraPosition = _sittingPos;

        yield return Timing.WaitForSeconds(3f);

        _randomTurbulence.Play();

        yield return Timing.WaitForSeconds(1f);

        _cameraMovement.ShakeCamera(2.4f, 0.1f);

        yield return Timing.WaitForSeconds(2f);

        GetComponent<AudioSource>().PlayOneShot(_crashAudio);

        yield return Timing.WaitForSeconds(.5f);

        var explosion = (GameObject)Instantiate(_explosion, _explosionPos.position, Quaternion.identity);
        explosion.transform.parent = _sceneContainer.transform;

        // CameraSpeedEffect tweens from the current field of view. A drop of 25 over 0.2 s, then a
        // rise of 25 over 0.35 s, takes a 60-degree view to 35 and back to 60.
        CameraSpeedEffect(-25f, 0.2f);
        _cameraMovement.ShakeCamera(0.2f, 1f);

        yield return Timing.WaitForSeconds(0.2f);

        CameraSpeedEffect(25f, 0.35f);

        _jetDamaged.SetActive(true);
        _jetComplete.SetActive(false);

        // Gravity is set to a skewed vector so rigidbodies fall as if the cabin were tilted.
        // LandedInWater and LoadNewGame restore normal gravity.
        Physics.gravity = new Vector3(-3, 3, 10);

        // Pitch -12 and roll 5 set here are the values CameraTiltEffect starts from. Its updates
        // keep the -12 pitch and change only the roll.
        _sittingPos.localEulerAngles = new Vector3(-12, 0, 5);
        _cameraMovement.ShakeCamera(19, 0.07f);

        yield return Timing.WaitForSeconds(.7f);

        // The flicker loop never ends on its own; LandedInWater kills it through
        // _toggleLightingSequence.
        _toggleLightingSequence = Timing.RunCoroutine(ToggleLighting());

        yield return Timing.WaitForSeconds(9f);

        // The roll is tweened from the current 5 degrees to 45 over 9 seconds.
        CameraTiltEffect(45f, 9);
        Physics.gravity = new Vector3(-9, 9, 1);

        yield return Timing.WaitForSeconds(9.5f);

        _cameraMovement.ShakeCamera(1f, 0.2f);

        yield return Timing.WaitForSeconds(1f);

        _crashImpactWaterSequence = Timing.RunCoroutine(CrashImpactWater());

    }

    private void CameraSpeedEffect(float fov, float duration)
    {
        // The tween starts at the main camera's field of view, but every step is written to all
        // cameras.
        LeanTween.value(gameObject, UpdateCameraSpeedEffect, Cameras.Main.fieldOfView,
            Cameras.Main.fieldOfView + fov, duration);
    }

    private void UpdateCameraSpeedEffect(float fov)
    {
        foreach (var c in Cameras.AllCameras)
        {
            c.fieldOfView = fov;
        }
    }

    private void CameraTiltEffect(float maxTilt, float duration)
    {
        LeanTween.value(gameObject, UpdateCameraTiltEffect, _sittingPos.localEulerAngles.z, maxTilt, duration);
    }

    private void UpdateCameraTiltEffect(float maxTilt)
    {
        // Pitch and yaw are fixed, so only the roll follows the tween.
        _sittingPos.localEulerAngles = new Vector3(-12, 0, maxTilt);
    }

    private IEnumerator<float> ToggleLighting()
    {
        // A random x offset makes each run read a different row of Perlin noise.
        var random = UnityEngine.Random.Range(0f, int.MaxValue);

        while (true)
        {
            // PerlinNoise returns roughly 0–1, and Lerp clamps the result to that range. The
            // lights and monitor are on whenever the value is above 0.5, which gives an irregular
            // flicker that changes faster as the time factor of 3 grows.
            var noise = Mathf.PerlinNoise(random, Time.time * 3);
            var onoff = Mathf.Lerp(0f, 1f, noise);

            _backLights.SetActive(onoff > 0.5f);
            _monitor.SetActive(onoff > 0.5f);

            // Yielding 0 resumes this loop on the next frame.
            yield return 0f;
        }
    }

    private IEnumerator<float> CrashImpactWater()
    {
        Singleton<PlayerStatistics>.Instance.ApplyDamage(0f, "");

        _waterImpact.SetActive(true);
        // Starts Update's drift of the seat point toward the front of the cabin.
        _eventFlyPlayerForward = true;

        // The camera turns toward a point 5 units to the left of and 5 units ahead of the seat.
        _cameraMovement.LookAtPosition(_sittingPos.transform.position + -_sittingPos.transform.right * 5 + _sittingPos.transform.forward * 5, 2f, 6);
        Physics.gravity = new Vector3(3, 0, -12);

        _cameraMovement.ShakeCamera(1f, 0.15f);

        yield return Timing.WaitForSeconds(.5f);

        yield return Singleton<Fader>.Instance.FadeOut(0.3f, FadeType.Black);

        yield return Timing.WaitForSeconds(3f);

        _landedInWaterSequence = Timing.RunCoroutine(LandedInWater());
    }

    private IEnumerator<float> LandedInWater()
    {
        // From here Update runs the underwater branch: the props spin and the raft distance is
        // checked.
        _crashed = true;

        _playerCharacter.gameObject.SetActive(true);
        _mouseLook.enabled = false;

        _camAnimation.transform.eulerAngles = Vector3.zero;

        // The camera goes back to following the player, and the intro view clamp is removed before
        // mouse look is re-enabled.
        _cameraMovement.FollowPlayer = true;
        _cameraMovement.CurrentCameraPosition = _cameraMovement.PlayerCameraPosition;

        _mouseLook.Clamp_Intro = false;
        _mouseLook.enabled = true;

        _player.transform.position = _playerCrashPosition.position;

        Physics.gravity = new Vector3(0, -9.81f, 0);
        _jetNonCrashed.SetActive(false);
        _jetCrashed.SetActive(true);

        _raft.SetActive(true);

        // Once killed, the cabin flicker stops, and the back lights and monitor keep whatever
        // state the last frame set.
        Timing.KillCoroutine(_toggleLightingSequence);

        yield return Singleton<Fader>.Instance.FadeIn(2f, FadeType.Black);

        _playerMovement.GetComponent<AudioSource>().PlayOneShot(_underwaterScreamClip, 3);
        _playerMovement.IsBusy = default(Condition);

        _cameraMovement.ShakeCamera(1f, 0.05f);

        _landingCrashExplosionsSequence = Timing.RunCoroutine(LandedCrashExplosions());

        // This loop flickers the crashed monitor more slowly than the cabin flicker. It never
        // finishes by itself, so it runs until LoadNewGame kills _landedInWaterSequence.
        var random = UnityEngine.Random.Range(0f, int.MaxValue);
        while (true)
        {
            var noise = Mathf.PerlinNoise(random, Time.time * 2);
            var onoff = Mathf.Lerp(0f, 1f, noise);

            _crashedMonitor.SetActive(onoff > 0.5f);

            yield return 0f;
        }
    }

    private IEnumerator<float> LandedCrashExplosions()
    {
        while (true)
        {
            // The int overload of Random.Range excludes its maximum, so the waits are whole
            // numbers from 5 to 14 seconds.
            yield return Timing.WaitForSeconds(UnityEngine.Random.Range(5, 15));

            // Random.Range(0, Length) is exclusive of Length, so it can pick any index.
            // explosionPositions needs at least one entry.
            GameObject obj = (GameObject)Instantiate(explosion, explosionPositions[UnityEngine.Random.Range(0, explosionPositions.Length)].transform.position, Quaternion.identity);
            // The explosion is parented to the scene container, so it goes away when LoadNewGame
            // destroys the container.
            obj.transform.parent = _sceneContainer.transform;

            _cameraMovement.ShakeCamera(1.5f, 0.015f);
        }
    }

    private IEnumerator<float> EndScene()
    {
        _playerMovement.IsBusy++;

        _mouseLook.enabled = false;

        _cameraMovement.LookAtPosition(_finalExplosionPos.position, 10f, 0.5f);

        _cameraMovement.ShakeCamera(1, 0.5f);

        GameObject explosion;

        // The local variable shadows the field, so this.explosion refers to the prefab.
        explosion = (GameObject)Instantiate(this.explosion, _finalExplosionPos.position, Quaternion.identity);
        explosion.transform.parent = _sceneContainer.transform;

        // The field of view widens by 25 with no tween back; LoadNewGame does not reset it either.
        CameraSpeedEffect(25f, .2f);

        yield return Timing.WaitForSeconds(.3f);

        Singleton<PlayerStatistics>.Instance.ApplyDamage(0F, "");

        _cameraMovement.LookAtPosition(_finalExplosionPos.position + _finalExplosionPos.forward * 50f, 10f, 10);
        _playerMovement.GetComponent<AudioSource>().Stop();

        // The fade is not awaited; it runs alongside the volume fade below.
        Singleton<Fader>.Instance.FadeOut(1.5f, FadeType.Black);

        while (AudioListener.volume > 0)
        {
            // Volume falls by 0.25 per second, so from 1 it takes about 4 seconds to reach 0.
            AudioListener.volume -= 0.25f * Time.deltaTime;

            yield return 0f;
        }

        yield return Timing.WaitForSeconds(1);

        // Stores a completion flag under the key Completed_Tutorial before the new game loads.
        PlayerPrefs.SetInt("Completed_Tutorial", 1);
        LoadNewGame();
    }

    private void LoadNewGame()
    {
        Timing.KillCoroutine(_wakeUpSequence);
        Timing.KillCoroutine(_loosingAltitudeSequence);
        Timing.KillCoroutine(_toggleLightingSequence);
        Timing.KillCoroutine(_crashImpactWaterSequence);
        Timing.KillCoroutine(_landedInWaterSequence);
        Timing.KillCoroutine(_landingCrashExplosionsSequence);
        Timing.KillCoroutine(_endSceneSequence);

        // The fade is reset to the In direction, so a skip during a fade-out does not leave the
        // screen black.
        Singleton<Fader>.Instance.ResetFade(FadeDirection.In);

        Physics.gravity = new Vector3(0, -9.81f, 0);

        QualitySettings.pixelLightCount = _originalPixelLights;
        AudioListener.volume = _originalListenerVolume;

        // _sceneContainer is passed to BravaNia.Destroy. The spawned explosions were parented
        // under it.
        BravaNia.Destroy(_sceneContainer);

        Game.State = GameState.NewGame;

        EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
        EventManager.RaiseEvent(new FreezeWatchMenuEvent(false));
        EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
        EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));

        if (Singleton<MainMenuController>.Instance)
        {
            Singleton<MainMenuController>.Instance.ShowSkipIntroText(false);
            // The level load depends on MainMenuController existing; without it only the state
            // change and cleanup happen.
            Singleton<MainMenuController>.Instance.LoadLevel(2);
        }
    }
}
