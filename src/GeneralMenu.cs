/*
 * Shows the general settings panel and keeps its option buttons and slider in step with
 * Options.GeneralSettings. Each enum setting is offered as the description strings of its enum
 * type. When applied, the selected text is matched back to the enum value whose description it is.
 * The panel works through the shared OptionsMenu instance: ShowView hands it this panel's apply
 * and reset handlers, any control change marks the settings dirty, and applying writes the
 * controls into Options.GeneralSettings before asking that menu to save.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinelix.UI;
using Prinelix.Utilities.Reflection;

public class GeneralMenu : MonoBehaviour, IOptionPanel, IMenuPanel
{
    [SerializeField] private string _tooltip;
    [SerializeField] private GameObject _generalMenuGameObject;
    [SerializeField] private OptionButton _hudInformationOptionButton;
    [SerializeField] private OptionButton _crosshairOptionButton;
    [SerializeField] private OptionButton _highlightingOptionButton;
    [SerializeField] private OptionButton _temperatureOptionButton;
    [SerializeField] private OptionButton _gameModeOptionButton;
    [SerializeField] private Slider _rotationSlider;
    /// <summary>
    /// Taken from OptionsMenu.Instance in Awake and used by the apply, reset and change handlers
    /// for the dirty flag and saving.
    /// </summary>
    private OptionsMenu _optionsMenu;

    public string Tooltip { get { return _tooltip; } }

    private void Awake()
    {
        _optionsMenu = OptionsMenu.Instance;

        if (!_optionsMenu)
            Debug.LogError("GeneralMenu::Start:: Could not find an instance of OptionsMenu component.");

        // Items must be populated before SetOption can select among them, and listeners are
        // attached last so the first selections are made with no handlers attached.
        PopulateControls();
        SetControlsSelections();
        SetControlEvents();
    }

    /// <summary>
    /// Points the shared menu's apply and reset actions at this panel, then reloads Options so the
    /// controls show stored values rather than edits left from an earlier visit.
    /// </summary>
    public void ShowView()
    {
        _generalMenuGameObject.SetActive(true);
        _optionsMenu.SetApplyEvent(GeneralMenuApply_Click);
        _optionsMenu.SetResetEvent(GeneralMenuReset_Click);
        Options.Load();
        SetControlsSelections();
    }

    public void HideView()
    {
        _generalMenuGameObject.SetActive(false);
    }

    /// <summary>
    /// Takes the same path as the apply button: copy the controls into Options.GeneralSettings and
    /// save.
    /// </summary>
    public void Apply()
    {
        GeneralMenuApply_Click();
    }

    private void SetControlEvents()
    {
        _hudInformationOptionButton.OnChange.AddListener(SettingsChanged);
        _temperatureOptionButton.OnChange.AddListener(SettingsChanged);
        _crosshairOptionButton.OnChange.AddListener(SettingsChanged);
        _highlightingOptionButton.OnChange.AddListener(SettingsChanged);
        _gameModeOptionButton.OnChange.AddListener(SettingsChanged);
        // The slider's event passes a float, so it binds to the SettingsChanged overload that
        // ignores the value.
        _rotationSlider.onValueChanged.AddListener(SettingsChanged);
    }

    /// <summary>
    /// Fills each button with the description strings of its enum; these same strings are what
    /// SetControlsSelections selects and what the apply handler parses back.
    /// </summary>
    private void PopulateControls()
    {
        _hudInformationOptionButton.InitializeOptions(typeof(Quality_HUDInformation).GetDescriptionAttributes());
        _temperatureOptionButton.InitializeOptions(typeof(Temperature).GetDescriptionAttributes());
        _crosshairOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _highlightingOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _gameModeOptionButton.InitializeOptions(typeof(GameMode).GetDescriptionAttributes());
    }

    private void SetControlsSelections()
    {
        _hudInformationOptionButton.SetOption(Options.GeneralSettings.HudInformation.GetDescriptionAttribute());
        _temperatureOptionButton.SetOption(Options.GeneralSettings.Temperature.GetDescriptionAttribute());
        _crosshairOptionButton.SetOption(Options.GeneralSettings.ShowCrosshair.GetDescriptionAttribute());
        _highlightingOptionButton.SetOption(Options.GeneralSettings.ShowHighlighting.GetDescriptionAttribute());
        _gameModeOptionButton.SetOption(Options.GeneralSettings.GameMode.GetDescriptionAttribute());
        _rotationSlider.value = Options.GeneralSettings.OceanRotationIntensity;
    }

    /// <summary>
    /// Reads each button's displayed text and converts it to the enum value with that description,
    /// so the text must be one of the strings loaded by PopulateControls.
    /// </summary>
    private void GeneralMenuApply_Click()
    {
        Options.GeneralSettings.HudInformation = _hudInformationOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_HUDInformation>();
        Options.GeneralSettings.Temperature = _temperatureOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Temperature>();
        Options.GeneralSettings.ShowCrosshair = _crosshairOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GeneralSettings.ShowHighlighting = _highlightingOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GeneralSettings.GameMode = _gameModeOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<GameMode>();
        Options.GeneralSettings.OceanRotationIntensity = _rotationSlider.value;
        _optionsMenu.Save();
    }

    private void GeneralMenuReset_Click()
    {
        // Stored settings are reloaded only when the dialogue is accepted; declining leaves the
        // edited controls and the dirty state as they are.
        var dialogueBox = DialogueBox.Show("RESET", "Do you really want to revert back to previous general settings?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
        dialogueBox.Accept += () =>
        {
            Options.Load();
            SetControlsSelections();
            // The controls match the stored settings again, so the dirty mark is cleared.
            _optionsMenu.ResetDirtySettings();
        };
    }

    private void SettingsChanged()
    {
        _optionsMenu.SetDirtySettings();
    }

    private void SettingsChanged(float value)
    {
        _optionsMenu.SetDirtySettings();
    }
}
