/*
 * Picks one footstep clip per call from surface-specific arrays and plays it. The choice depends
 * on the player's water, ladder and grounded flags and, on terrain-tagged ground, on the player's
 * height. The clip is stored on the attached AudioSource but played through
 * AudioSource.PlayClipAtPoint below the player at the given volume. A shared index cycles 0 to 4
 * across calls, so every array that can be picked needs at least five clips.
 */
using UnityEngine;

/// <summary>
/// Plays footstep sounds for different surfaces.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Footstep : Singleton<Footstep>
{
    [SerializeField]
    private PlayerMovement _playerMovement;
    [SerializeField]
    private LayerMask rayCastMasks;

    [SerializeField]
    private AudioClip[] soundDefault;
    [SerializeField]
    private AudioClip[] soundGrass;
    [SerializeField]
    private AudioClip[] soundDirt;
    [SerializeField]
    private AudioClip[] soundStone;
    [SerializeField]
    private AudioClip[] soundDrySand;
    [SerializeField]
    private AudioClip[] soundWetSand;
    [SerializeField]
    private AudioClip[] soundWater;
    [SerializeField]
    private AudioClip[] soundLadder;

    AudioSource _audio;
    int clipIndex = 0;

    // call on awake
    void Awake()
    {
        _audio = GetComponent<AudioSource>();
    }

    void Start()
    {
        // Replaces any serialized reference with the PlayerMovement singleton.
        _playerMovement = Singleton<PlayerMovement>.Instance;
    }

    // call this function to play footstep
    public void PlayFootstep(float intensity)
    {
        // When no branch below sets a clip (climbing a ladder, or airborne and not floating in
        // water), the clip from the previous call is played again.
        RaycastHit landedOn;
        float terrainHeight;

        // pick the footstep sound for the surface
        if (_playerMovement.isFloating && _playerMovement.inWater)           //are we in the water?
        {
            _audio.clip = soundWater[clipIndex];
        }
        else if (_playerMovement.isClimbingLadder && !_playerMovement.inWater)
        {
            // keep the current clip while climbing a ladder
        }
        else if (_playerMovement.grounded)
        {
            // Casts 10 units straight down from the player, ignoring triggers; a miss or a hit
            // that is not terrain uses the default clips.
            if (Physics.Raycast(_playerMovement.transform.position, -Vector3.up, out landedOn, 10f, rayCastMasks.value, QueryTriggerInteraction.Ignore))
            {
                if (landedOn.collider.gameObject.CompareTag("Terrain"))
                {
                    // Player y minus half the controller height selects the band, e.g. y 1.5 with
                    // height 2 gives 0.5, which is dry sand; below 0.05 is water and 2 or more is
                    // grass.
                    terrainHeight = _playerMovement.transform.position.y - _playerMovement.CharacterController.height / 2f;
                    if (terrainHeight < 0.05f)
                    {
                        _audio.clip = soundWater[clipIndex];
                    }
                    else if (terrainHeight < 0.35f)
                    {
                        _audio.clip = soundWetSand[clipIndex];
                    }
                    else if (terrainHeight < 1.2f)
                    {
                        _audio.clip = soundDrySand[clipIndex];
                    }
                    else if (terrainHeight < 2f)
                    {
                        _audio.clip = soundDirt[clipIndex];
                    }
                    else
                    {
                        _audio.clip = soundGrass[clipIndex];
                    }
                }
                else
                {
                    _audio.clip = soundDefault[clipIndex];
                }
            }
            else //default
            {
                _audio.clip = soundDefault[clipIndex];
            }
        }

        if (_audio.clip)
        {
            // Played 0.9 below the player's position, with intensity as the volume.
            AudioSource.PlayClipAtPoint(_audio.clip, _playerMovement.transform.position + (Vector3.up * -0.9f), intensity);
        }

        //increase the index, cycle through
        if (++clipIndex > 4) clipIndex = 0;
    }
}
