/*
 * Plays sound effects through two audio sources and sets mixer volumes from the saved options.
 * Start adds a disabled low-pass filter to the filtered source, subscribes to PlayAudioEvent and
 * applies the volumes. Update then switches that filter on while the player is in water and not
 * floating, which muffles sounds played as filtered. Combo lookups take a primary type to pick an
 * AudioCombo, whose inner list picks a clip by secondary type.
 */
using Prinelix.Crafting;
using Prinelix.Events;
using Smooth.Algebraic;
using Smooth.Slinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>
{
    [SerializeField]
    [HideInInspector]
    private List<AudioCombo> _combos = new List<AudioCombo>();
    public List<AudioCombo> Combos { get { return _combos; } }

    [SerializeField]
    private AudioMixer _audioMixer;

    [SerializeField]
    private AudioSource _filteredAudio;

    [SerializeField]
    private AudioSource _unfilteredAudio;

    public AudioSource AUDIOSOURCE_PLAYER;
    public AudioSource AUDIOSOURCE_PLAYER_FOOTSTEPS;
    public AudioSource AUDIOSOURCE_ENVIRONMENT;
    public AudioClip SOUNDEFFECT_COOKING_COMPLETED;
    public AudioClip SOUNDEFFECT_SMOKING_COMPLETED;
    private AudioLowPassFilter _lowPassFilter;
    private PlayerMovement _playerMovement;

    private void Start()
    {
        // Created at runtime so Update can toggle it; it starts disabled, so filtered sounds play
        // clear until the player goes underwater.
        _lowPassFilter = _filteredAudio.gameObject.AddComponent<AudioLowPassFilter>();
        _lowPassFilter.lowpassResonanceQ = 2.0f;
        _lowPassFilter.cutoffFrequency = 250;
        _lowPassFilter.enabled = false;

        // Cached once; Update reads inWater and isFloating through this reference every frame.
        _playerMovement = PlayerMovement.Instance;
        
        // Paired with the RemoveListener in OnDestroy, so no handler is left pointing at a
        // destroyed manager.
        EventManager.AddListener<PlayAudioEvent>(EventManager_PlayAudioEvent);
        
        LoadVolume();
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<PlayAudioEvent>(EventManager_PlayAudioEvent);
    }

    public void LoadVolume()
    {
        // Maps a 0-to-1 setting onto -80 to 0 on the mixer: 1 gives 0, 0.5 gives -40, 0 gives -80.
        // Each string must match a parameter exposed on the mixer.
        _audioMixer.SetFloat("MasterVolume", (1 - Options.AudioSettings.MasterVolume) * -80);
        _audioMixer.SetFloat("MusicVolume", (1 - Options.AudioSettings.MusicVolume) * -80);
        _audioMixer.SetFloat("EnvironmentVolume", (1 - Options.AudioSettings.EnvironmentVolume) * -80);
        _audioMixer.SetFloat("EffectsVolume", (1 - Options.AudioSettings.EffectsVolume) * -80);
        _audioMixer.SetFloat("VoiceVolume", (1 - Options.AudioSettings.VoiceVolume) * -80);
        _audioMixer.SetFloat("UIVolume", (1 - Options.AudioSettings.UIVolume) * -80);
    }

    private void EventManager_PlayAudioEvent(PlayAudioEvent e)
    {
        PlaySound(e.Clip);
    }

    void Update()
    {
        // On land, or while floating at the surface, the filter is off.
        _lowPassFilter.enabled = _playerMovement.inWater ? !_playerMovement.isFloating : false;
    }

    public void PlaySound(AudioClip clip, float volume = 1f, bool filtered = true)
    {
        // A null or destroyed clip is skipped without a message.
        if (clip)
        {
            if (filtered)
            {
                // PlayOneShot lets overlapping sounds layer on one source instead of cutting each
                // other off.
                _filteredAudio.PlayOneShot(clip, volume);
            }

            else
            {
                _unfilteredAudio.PlayOneShot(clip, volume);
            }
        }
    }

    public bool PlayComboAudio(InteractiveObjectType primary, bool filtered = true)
    {
        return PlayComboAudio(primary, InteractiveObjectType.NONE, filtered);
    }
    public bool PlayComboAudio(InteractiveObjectType primary, InteractiveObjectType secondary, bool filtered = true)
    {
        var combo = _combos.Slinq().FirstOrDefault(c => c.Type == primary);

        if (combo != null)
        {
            var typeCombo = combo.Combos.Slinq().FirstOrDefault(c => c.Type == secondary);

            // The NONE fallback is taken only when no secondary entry exists; an entry that exists
            // but has no clip returns false without trying NONE.
            if (typeCombo != null)
            {
                if (typeCombo.Value)
                {
                    PlaySound(typeCombo.Value, 1, filtered);
                    return true;
                }
            }

            else
            {
                typeCombo = combo.Combos.Slinq().FirstOrDefault(c => c.Type == InteractiveObjectType.NONE);

                if (typeCombo != null)
                {
                    if (typeCombo.Value)
                    {
                        PlaySound(typeCombo.Value, 1, filtered);
                        return true;
                    }
                }
            }
        }

        // False means nothing played: no primary combo, no matching entry, or an entry without a
        // clip.
        return false;
    }

    [Serializable]
    public class AudioCombo
    {
        [SerializeField]
        private InteractiveObjectType _type;

        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }

        [SerializeField]
        private string _typeId;

        public string TypeId { get { return _typeId; } set { _typeId = value; } }
        
        [SerializeField]
        private AudioClip _emptyClip;
        public AudioClip EmptyClip { get { return _emptyClip; } set { _emptyClip = value; } }

        [SerializeField]
        private AudioClip _splitClip;
        public AudioClip SplitClip { get { return _splitClip; } set { _splitClip = value; } }

        /// <summary>
        /// A newly created combo starts with one NONE entry, so the fallback path has a slot.
        /// </summary>
        [SerializeField]
        private List<AudioTypeCombo> _combos = new List<AudioTypeCombo>()
        {
            new AudioTypeCombo()
            {
                Type = InteractiveObjectType.NONE,
                TypeId = InteractiveObjectType.NONE.ToString()
            }
        };

        public List<AudioTypeCombo> Combos { get { return _combos; } set { _combos = value; } }
    }

    [Serializable]
    public class AudioTypeCombo
    {
        [SerializeField]
        private InteractiveObjectType _type;

        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }

        [SerializeField]
        private string _typeId;

        public string TypeId { get { return _typeId; } set { _typeId = value; } }

        [SerializeField]
        private AudioClip _value;

        public AudioClip Value { get { return _value; } set { _value = value; } }
    }
}
