/*
 * Binds six volume sliders to Options.AudioSettings through the shared OptionsMenu. ShowView
 * points the menu's apply and reset buttons at this panel and reloads the saved values into the
 * sliders. Any slider change only marks the menu dirty. Apply copies the slider values into the
 * settings and has the menu save them.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinelix.UI;

/// <summary>
/// Options panel for the six volumes (0 to 1). Edits stay on the sliders until Apply writes them
/// into Options.AudioSettings and saves.
/// </summary>
public class AudioMenu : MonoBehaviour, IOptionPanel, IMenuPanel
{
    [SerializeField] private GameObject _audioMenuGameObject;
    [SerializeField] private Slider _masterVolumeSlider;
    [SerializeField] private Slider _musicVolumeSlider;
    [SerializeField] private Slider _environmentVolumeSlider;
    [SerializeField] private Slider _effectsVolumeSlider;
    [SerializeField] private Slider _voiceVolumeSlider;
    [SerializeField] private Slider _uiVolumeSlider;
    private OptionsMenu _optionsMenu;

    private void Awake()
    {
        // A missing OptionsMenu is only logged; later calls that use _optionsMenu then throw.
        _optionsMenu = OptionsMenu.Instance;

        if (!_optionsMenu)
            Debug.LogError("AudioMenu::Awake:: Could not find an instance of OptionsMenu component.");

        // Listeners are added after the first selections, so those do not mark settings dirty.
        SetControlsSelections();
        SetControlEvents();
    }

    public void ShowView()
    {
        _audioMenuGameObject.SetActive(true);
        // The apply and reset buttons belong to the shared menu, so every visit re-points them at
        // this panel.
        _optionsMenu.SetApplyEvent(AudioMenuApply_Click);
        _optionsMenu.SetResetEvent(AudioMenuReset_Click);
        // Reloading discards edits left unapplied on an earlier visit.
        Options.Load();
        SetControlsSelections();
    }

    public void HideView()
    {
        _audioMenuGameObject.SetActive(false);
    }

    /// <summary>
    /// Entry point for IOptionPanel; it does the same as the apply button.
    /// </summary>
    public void Apply()
    {
        AudioMenuApply_Click();
    }

    private void SetControlEvents()
    {
        _masterVolumeSlider.onValueChanged.AddListener(SettingsChanged);
        _musicVolumeSlider.onValueChanged.AddListener(SettingsChanged);
        _environmentVolumeSlider.onValueChanged.AddListener(SettingsChanged);
        _effectsVolumeSlider.onValueChanged.AddListener(SettingsChanged);
        _voiceVolumeSlider.onValueChanged.AddListener(SettingsChanged);
        _uiVolumeSlider.onValueChanged.AddListener(SettingsChanged);
    }

    private void SetControlsSelections()
    {
        _masterVolumeSlider.value = Options.AudioSettings.MasterVolume;
        _musicVolumeSlider.value = Options.AudioSettings.MusicVolume;
        _environmentVolumeSlider.value = Options.AudioSettings.EnvironmentVolume;
        _effectsVolumeSlider.value = Options.AudioSettings.EffectsVolume;
        _voiceVolumeSlider.value = Options.AudioSettings.VoiceVolume;
        _uiVolumeSlider.value = Options.AudioSettings.UIVolume;
    }

    private void AudioMenuApply_Click()
    {
        Options.AudioSettings.MasterVolume = _masterVolumeSlider.value;
        Options.AudioSettings.MusicVolume = _musicVolumeSlider.value;
        Options.AudioSettings.EnvironmentVolume = _environmentVolumeSlider.value;
        Options.AudioSettings.EffectsVolume = _effectsVolumeSlider.value;
        Options.AudioSettings.VoiceVolume = _voiceVolumeSlider.value;
        Options.AudioSettings.UIVolume = _uiVolumeSlider.value;
        // Saving goes through OptionsMenu.
        _optionsMenu.Save();
    }

    private void AudioMenuReset_Click()
    {
        var dialogueBox = DialogueBox.Show("RESET", "Do you really want to revert back to previous audio settings?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
        // The revert runs only when the player confirms. It reloads the saved values and clears
        // the dirty flag.
        dialogueBox.Accept += () =>
        {
            Options.Load();
            SetControlsSelections();
            // This runs after SetControlsSelections, because setting slider values fires
            // SettingsChanged and marks the menu dirty again.
            _optionsMenu.ResetDirtySettings();
        };
    }

    private void SettingsChanged(float value)
    {
        // The new value is ignored; any change only flags the settings as dirty.
        _optionsMenu.SetDirtySettings();
    }
}
