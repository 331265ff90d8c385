/*
 * Drives the first-person camera's Animation component from the player's movement state every
 * frame, and bobs the camera's local height with a sine wave while walking on ground. Awake reads
 * PlayerMovement and PlayerStatistics from the object of the assigned CharacterController. It also
 * records the starting local height as the bob midpoint, and it switches both features off if
 * either component is missing. Update fades toward a clip chosen from the water, floating,
 * drowning, grounded and falling state plus two input axes, then applies the bob.
 * PlayAnimationClip lets other code trigger a named clip, such as the one-shot layer-1 jump and
 * land clips.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class CameraAnimations : Singleton<CameraAnimations>
{
    /// <summary>
    /// Must be assigned before Awake: the player components are read from its object, and its
    /// velocity magnitude gates every moving clip and the head bob.
    /// </summary>
    public CharacterController _controller;
    public bool enableHeadBobbing = true;
    public bool enableCameraAnimations = true;

    private PlayerMovement _playerMovement;
    private PlayerStatistics _playerStats;
    /// <summary>
    /// Resting local height; Awake overwrites it with the starting local y, and the bob offsets
    /// around it.
    /// </summary>
    private float midpoint = 1.0f;
    /// <summary>
    /// Bob phase in radians, kept below 2π and reset to 0 whenever both input axes are near zero.
    /// </summary>
    private float timer = 0.0f;

    private float bobbingSpeed = 15;
    private float bobbingAmount = 0.05f;
    private float defualtSpeed = 15;
    private float defualtAmount = 0.05f;

    public MouseLook Mouselook;
    private Animation _animation;

    void Awake()
    {
        _playerMovement = _controller.GetComponent<PlayerMovement>();
        _playerStats = _controller.GetComponent<PlayerStatistics>();

        midpoint = transform.localPosition.y;

        if (!_playerStats || !_playerMovement)
        {
            Debug.LogError("CameraAnimations::Awake:: Missing components from player.");
            enableCameraAnimations = false;
            enableHeadBobbing = false;
        }

        _animation = GetComponent<Animation>();
        _animation.wrapMode = WrapMode.Loop;
        _animation["Jump"].wrapMode = WrapMode.Once;
        _animation["Land"].wrapMode = WrapMode.Once;
        _animation["Land_High"].wrapMode = WrapMode.Once;
        _animation["Drowning"].wrapMode = WrapMode.Once;
        // Jump and land run on layer 1, so the per-frame CrossFade calls on the base layer, which
        // stop only clips on their own layer, do not cut them off; their Once wrap mode lets them
        // end by themselves.
        _animation["Jump"].layer = 1;
        _animation["Land"].layer = 1;
        _animation["Land_High"].layer = 1;
    }

    public void PlayAnimationClip(string clipName, bool crossFade, float crossFadeTime)
    {
        if (!enableCameraAnimations)
            return;

        // The indexer yields no AnimationState for an unknown clip name, so unknown names are
        // ignored without error.
        if (!_animation[clipName])
        {
            return;
        }

        if (crossFade)
        {
            _animation.CrossFade(clipName, crossFadeTime);
        }
        else
        {
            _animation.Play(clipName);
        }
    }

    void Update()
    {
        float mouseFwd = Input.GetAxis("Mouse forward");
        float mouseSide = Input.GetAxis("Mouse Y");
        float velocity = _controller.velocity.magnitude;

        if (enableCameraAnimations)
        {
            if (_playerMovement.inWater)
            {
                if (_playerMovement.isFloating)
                {
                    // Moving clips need a velocity above 0.5; below that the player counts as
                    // still and falls through to Idle.
                    if (mouseFwd > 0 && velocity > 0.5f)
                    {
                        _animation.CrossFade("Strafe_Left");
                    }
                    else if (mouseFwd < 0 && velocity > 0.5f)
                    {
                        _animation.CrossFade("Strafe_Right");
                    }
                    else if (velocity > 0.5f && mouseSide != 0)
                    {
                        _animation.CrossFade("Underwater_Swim");
                    }
                    else
                    {
                        _animation.CrossFade("Idle");
                    }
                }
                else // we are sinking
                {
                    if (mouseFwd > 0 && velocity > 0.5f)
                    {
                        _animation.CrossFade("Strafe_Left");
                    }
                    else if (mouseFwd < 0 && velocity > 0.5f)
                    {
                        _animation.CrossFade("Strafe_Right");
                    }

                    // Checked from the highest threshold down, e.g. 90 picks Underwater_Drown and
                    // 120 picks Underwater_Drown2; at 80 or below the swim or idle choice applies.
                    if (_playerStats.drowningIntensity > 100)
                    {
                        _animation.CrossFade("Underwater_Drown2");
                    }
                    else if (_playerStats.drowningIntensity > 80)
                    {
                        _animation.CrossFade("Underwater_Drown");
                    }
                    else if (mouseSide != 0 && velocity > 0.5f)
                    {
                        _animation.CrossFade("Underwater_Swim");
                    }
                    else
                    {
                        _animation.CrossFade("Idle");
                    }
                }
            }
            else
            {
                if (_playerMovement.grounded)
                {
                    if (mouseFwd > 0 && velocity > 0.5f)
                    {
                        _animation.CrossFade("Strafe_Left");
                    }
                    else if (mouseFwd < 0 && velocity > 0.5f)
                    {
                        _animation.CrossFade("Strafe_Right");
                    }
                    else
                    {
                        _animation.CrossFade("Idle");
                    }
                }
                else
                {
                    if (_playerMovement.falling)
                    {
                        _animation.CrossFade("Underwater_Drown");
                    }
                    else
                    {
                        _animation.CrossFade("Idle");
                    }
                }
            }
        }
        else
        {
            _animation.CrossFade("Idle");
        }

        // Head Bobbing
        if (!_playerMovement.inWater && _playerMovement.grounded && enableHeadBobbing)
        {
            float waveslice = 0.0f;

            // Both expressions simplify: bobbingSpeed equals velocity × 2.5 and bobbingAmount
            // equals velocity / 125, so at velocity 5 the phase advances 12.5 rad/s and the peak
            // offset is 0.04.
            bobbingSpeed = defualtSpeed * (velocity / defualtSpeed * 2.5f);
            bobbingAmount = defualtAmount * (velocity / defualtAmount / 125);

            if (Mathf.Approximately(Mathf.Abs(mouseFwd), 0) && Mathf.Approximately(Mathf.Abs(mouseSide), 0))
            {
                timer = 0.0f;
            }
            else
            {
                // The sine is sampled before the timer advances, so on the first moving frame
                // after a reset waveslice is sin(0) = 0 and the camera stays at the midpoint.
                waveslice = Mathf.Sin(timer);
                timer += bobbingSpeed * Time.deltaTime;

                if (timer > Mathf.PI * 2)
                {
                    timer -= (Mathf.PI * 2);
                }
            }
            if (!Mathf.Approximately(waveslice, 0) && Time.timeScale > 0 && velocity > 1)
            {
                float translateChange = waveslice * bobbingAmount;
                // Combined input scales the offset and is capped at 1, e.g. axes 0.8 and 0.6 give
                // full amplitude while 0.3 alone gives 30%.
                float totalAxes = Mathf.Clamp01(Mathf.Abs(mouseFwd) + Mathf.Abs(mouseSide));
                translateChange = totalAxes * translateChange;
                // Local x and z are forced to 0 here, as they are in the resting branch below.
                transform.localPosition = new Vector3(0, midpoint + translateChange, 0);
            }
            else
            {
                transform.localPosition = new Vector3(0, midpoint, 0);
            }
        }
    }
}
