/*
 * Drives the graphics settings panel: it fills option buttons from enum descriptions and the
 * display's supported resolutions, shows the values held in Options.GraphicsSettings, and on apply
 * writes them back and saves through the shared OptionsMenu. Choosing a preset replaces
 * Options.GraphicsSettings with that preset's values and redraws every control. Changing most
 * individual controls marks the preset CUSTOM instead. Fixed frame rate and vertical sync are kept
 * apart by forcing one to OFF and disabling it whenever the other is not OFF. Resolution and
 * vertical sync reach the engine only on apply, while a full screen change is applied at once
 * through a coroutine.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Prinelix.UI;
using Prinelix.Utilities.Reflection;

public class GraphicsMenu : MonoBehaviour, IOptionPanel, IMenuPanel
{
    [SerializeField] private string _tooltip;
    [SerializeField] private GameObject _graphicsMenuGameObject;
    [SerializeField] private Scrollbar _scrollBar;
    [SerializeField] private OptionButton _presetOptionButton;
    [SerializeField] private OptionButton _resolutionOptionButton;
    [SerializeField] private OptionButton _fullScreenOptionButton;
    [SerializeField] private OptionButton _fixedFrameRateOptionButton;
    [SerializeField] private OptionButton _verticalSyncOptionButton;
    [SerializeField] private OptionButton _drawDistanceOptionButton;
    [SerializeField] private OptionButton _textureQualityOptionButton;
    [SerializeField] private OptionButton _shadowQualityOptionButton;
    [SerializeField] private OptionButton _grassOptionButton;
    [SerializeField] private OptionButton _cloudOptionButton;
    [SerializeField] private OptionButton _cloudOcclusionOptionButton;
    [SerializeField] private OptionButton _waterQualityOptionButton;
    [SerializeField] private OptionButton _waterReflectionsOptionButton;
    [SerializeField] private OptionButton _causticsOptionButton;
    [SerializeField] private OptionButton _antialiasingOptionButton;
    [SerializeField] private OptionButton _ambientOcclusionOptionButton;
    [SerializeField] private OptionButton _bloomOptionButton;
    [SerializeField] private OptionButton _lensEffectsOptionButton;
    [SerializeField] private OptionButton _motionBlurOptionButton;
    [SerializeField] private OptionButton _depthOfFieldOptionButton;
    [SerializeField] private Slider _fieldOfViewSlider;
    [SerializeField] private Text _fieldOfViewOptionsText;
    /// <summary>
    /// Taken from OptionsMenu.Instance in Awake; supplies the apply and reset hooks, the dirty flag
    /// and Save used throughout this panel.
    /// </summary>
    private OptionsMenu _optionsMenu;

    public string Tooltip { get { return _tooltip; } }

    private void Awake()
    {
        _optionsMenu = OptionsMenu.Instance;

        if (!_optionsMenu)
            Debug.Log("GraphicsMenu::Start:: Could not find an instance of OptionsMenu component.");

        // Items must exist before SetControlsSelections can pick one, and listeners are attached
        // only afterwards so the first selections are made with no handlers attached.
        PopulateControls();
        SetControlsSelections();
        SetControlEvents();
    }

    //Invoked whenever this menu is visible
    public void ShowView()
    {
        _graphicsMenuGameObject.SetActive(true);
        // Resets the scroll position on every opening, then points the shared menu's apply and
        // reset actions at this panel and reloads saved options so the controls show stored values
        // rather than edits left from an earlier visit.
        _scrollBar.value = 1f;
        _optionsMenu.SetApplyEvent(GraphicsMenuApply_Click);
        _optionsMenu.SetResetEvent(GraphicsMenuReset_Click);
        Options.Load();
        SetControlsSelections();
    }

    //Invoked whenever this menu is hidden
    public void HideView()
    {
        _graphicsMenuGameObject.SetActive(false);
    }

    public void Apply()
    {
        GraphicsMenuApply_Click();
    }


    /// <summary>
    /// Controls with extra logic get their own handlers and the rest go straight to
    /// SetPresetToCustom. Resolution and field of view only mark the settings dirty and keep the
    /// preset. Full screen only starts the screen switch coroutine and marks nothing dirty.
    /// </summary>
    private void SetControlEvents()
    {
        _presetOptionButton.OnChange.AddListener(Preset_Changed);
        _resolutionOptionButton.OnChange.AddListener(Resolution_Changed);
        _fixedFrameRateOptionButton.OnChange.AddListener(FixedFrameRate_Changed);
        _verticalSyncOptionButton.OnChange.AddListener(VerticalSync_Changed);
        _fullScreenOptionButton.OnChange.AddListener(FullScreen_Changed);
        _fieldOfViewSlider.onValueChanged.AddListener(FieldOfView_Changed);
        _drawDistanceOptionButton.OnChange.AddListener(SetPresetToCustom);
        _textureQualityOptionButton.OnChange.AddListener(SetPresetToCustom);
        _shadowQualityOptionButton.OnChange.AddListener(ShadowQuality_Changed);
        _grassOptionButton.OnChange.AddListener(SetPresetToCustom);
        _cloudOptionButton.OnChange.AddListener(SetPresetToCustom);
        _cloudOcclusionOptionButton.OnChange.AddListener(SetPresetToCustom);
        _waterQualityOptionButton.OnChange.AddListener(SetPresetToCustom);
        _causticsOptionButton.OnChange.AddListener(SetPresetToCustom);
        _ambientOcclusionOptionButton.OnChange.AddListener(SetPresetToCustom);
        _antialiasingOptionButton.OnChange.AddListener(SetPresetToCustom);
        _bloomOptionButton.OnChange.AddListener(SetPresetToCustom);
        _lensEffectsOptionButton.OnChange.AddListener(SetPresetToCustom);
        _motionBlurOptionButton.OnChange.AddListener(SetPresetToCustom);
        _depthOfFieldOptionButton.OnChange.AddListener(SetPresetToCustom);
    }

    private void PopulateControls()
    {
        _presetOptionButton.InitializeOptions(typeof(Quality_Preset).GetDescriptionAttributes());
        // Drops the last description produced for Quality_Preset from the list; a CUSTOM preset is
        // shown through SetCustomOption instead of being picked as an item.
        _presetOptionButton.Items.RemoveAt(_presetOptionButton.Items.Count - 1);
        // Each supported display mode becomes a string such as "1920 x 1080", sorted by width then
        // height; TryParseResolution splits this same form on 'x' when applying.
        _resolutionOptionButton.InitializeOptions(Screen.resolutions.OrderBy(res => res.width).ThenBy(res => res.height).Select(res => string.Format("{0} x {1}", res.width, res.height)));
        _fixedFrameRateOptionButton.InitializeOptions(typeof(Quality_FixedFrameRate).GetDescriptionAttributes());
        _verticalSyncOptionButton.InitializeOptions(typeof(Quality_VerticalSync).GetDescriptionAttributes());
        _fullScreenOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _drawDistanceOptionButton.InitializeOptions(typeof(Quality_DrawDistance).GetDescriptionAttributes());
        _textureQualityOptionButton.InitializeOptions(typeof(Quality_LOW_ULTRA).GetDescriptionAttributes());
        _shadowQualityOptionButton.InitializeOptions(typeof(Quality_OFF_ULTRA).GetDescriptionAttributes());
        _grassOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _cloudOptionButton.InitializeOptions(typeof(Quality_OFF_HIGH).GetDescriptionAttributes());
        _cloudOcclusionOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _waterQualityOptionButton.InitializeOptions(typeof(Quality_LAPTOP_ULTRA).GetDescriptionAttributes());
        _waterReflectionsOptionButton.InitializeOptions(typeof(Quality_OFF_HIGH).GetDescriptionAttributes());
        _causticsOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _ambientOcclusionOptionButton.InitializeOptions(typeof(Quality_OFF_HIGH).GetDescriptionAttributes());
        _antialiasingOptionButton.InitializeOptions(typeof(Quality_Antialiasing).GetDescriptionAttributes());
        _bloomOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _lensEffectsOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _motionBlurOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
        _depthOfFieldOptionButton.InitializeOptions(typeof(Quality_OFF_ON).GetDescriptionAttributes());
    }

    private void SetControlsSelections()
    {
        // CUSTOM is shown with SetCustomOption rather than SetOption, in the same way
        // SetPresetToCustom shows it.
        if (Options.GraphicsSettings.Preset == Quality_Preset.CUSTOM)
            _presetOptionButton.SetCustomOption(Options.GraphicsSettings.Preset.GetDescriptionAttribute());
        else
            _presetOptionButton.SetOption(Options.GraphicsSettings.Preset.GetDescriptionAttribute());

        // With no stored resolution, the current screen size is formatted in the same "W x H" form
        // as the list items so it can be matched against them.
        var resolutionString = Options.GraphicsSettings.Resolution;

        //if an empty string is just passed
        if (string.IsNullOrEmpty(resolutionString))
            resolutionString = Screen.width + " x " + Screen.height;

        _resolutionOptionButton.SetOption(resolutionString);
        _fixedFrameRateOptionButton.SetOption(Options.GraphicsSettings.FixedFrameRate.GetDescriptionAttribute());
        _verticalSyncOptionButton.SetOption(Options.GraphicsSettings.VerticalSync.GetDescriptionAttribute());
        // Full screen is shown from the live Screen.fullScreen flag, not from the stored setting:
        // true is cast to enum value 0 and false to 1 before the description is looked up.
        _fullScreenOptionButton.SetOption(((Quality_OFF_ON)(Screen.fullScreen ? 0 : 1)).GetDescriptionAttribute());
        _drawDistanceOptionButton.SetOption(Options.GraphicsSettings.DrawDistance.GetDescriptionAttribute());
        _textureQualityOptionButton.SetOption(Options.GraphicsSettings.TextureQuality.GetDescriptionAttribute());
        _shadowQualityOptionButton.SetOption(Options.GraphicsSettings.ShadowQuality.GetDescriptionAttribute());
        _fieldOfViewSlider.value = Options.GraphicsSettings.FieldOfView;
        _grassOptionButton.SetOption(Options.GraphicsSettings.Grass.GetDescriptionAttribute());
        _cloudOptionButton.SetOption(Options.GraphicsSettings.Clouds.GetDescriptionAttribute());
        _cloudOcclusionOptionButton.SetOption(Options.GraphicsSettings.CloudsOcclusion.GetDescriptionAttribute());
        _waterQualityOptionButton.SetOption(Options.GraphicsSettings.WaterQuality.GetDescriptionAttribute());
        _waterReflectionsOptionButton.SetOption(Options.GraphicsSettings.WaterReflections.GetDescriptionAttribute());
        _causticsOptionButton.SetOption(Options.GraphicsSettings.Caustics.GetDescriptionAttribute());
        _antialiasingOptionButton.SetOption(Options.GraphicsSettings.Antialiasing.GetDescriptionAttribute());
        _ambientOcclusionOptionButton.SetOption(Options.GraphicsSettings.AmbientOcclusion.GetDescriptionAttribute());
        _bloomOptionButton.SetOption(Options.GraphicsSettings.Bloom.GetDescriptionAttribute());
        _lensEffectsOptionButton.SetOption(Options.GraphicsSettings.LensEffects.GetDescriptionAttribute());
        _motionBlurOptionButton.SetOption(Options.GraphicsSettings.MotionBlur.GetDescriptionAttribute());
        _depthOfFieldOptionButton.SetOption(Options.GraphicsSettings.DepthOfField.GetDescriptionAttribute());

        // These run after every selection is set so the frame rate and vertical sync rule holds
        // for loaded values. If both load as non-OFF, CheckFixedFrameRate forces vertical sync to
        // OFF and disables it, and CheckVerticalSync then sees OFF and leaves fixed frame rate
        // enabled. The last call refreshes the field of view label.
        CheckFixedFrameRate();
        CheckVerticalSync();
        CheckFieldOfView(_fieldOfViewSlider.value);
    }

    /// <summary>
    /// Copies every control into Options.GraphicsSettings by matching selected text to enum
    /// descriptions, then applies resolution and vertical sync to the engine before saving. Full
    /// screen is only stored here, because the display mode already switched when its button
    /// changed.
    /// </summary>
    private void GraphicsMenuApply_Click()
    {
        Options.GraphicsSettings.Preset = _presetOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_Preset>();
        Options.GraphicsSettings.FixedFrameRate = _fixedFrameRateOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_FixedFrameRate>();
        Options.GraphicsSettings.VerticalSync = _verticalSyncOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_VerticalSync>();
        Options.GraphicsSettings.FullScreen = _fullScreenOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GraphicsSettings.DrawDistance = _drawDistanceOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_DrawDistance>();
        Options.GraphicsSettings.TextureQuality = _textureQualityOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_LOW_ULTRA>();
        Options.GraphicsSettings.ShadowQuality = _shadowQualityOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ULTRA>();
        Options.GraphicsSettings.FieldOfView = _fieldOfViewSlider.value;

        Options.GraphicsSettings.Grass = _grassOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GraphicsSettings.Clouds = _cloudOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_HIGH>();
        Options.GraphicsSettings.CloudsOcclusion = _cloudOcclusionOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GraphicsSettings.WaterQuality = _waterQualityOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_LAPTOP_ULTRA>();
        Options.GraphicsSettings.WaterReflections = _waterReflectionsOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_HIGH>();
        Options.GraphicsSettings.Caustics = _causticsOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GraphicsSettings.AmbientOcclusion = _ambientOcclusionOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_HIGH>();
        Options.GraphicsSettings.Antialiasing = _antialiasingOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_Antialiasing>();
        Options.GraphicsSettings.Bloom = _bloomOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GraphicsSettings.LensEffects = _lensEffectsOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GraphicsSettings.MotionBlur = _motionBlurOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        Options.GraphicsSettings.DepthOfField = _depthOfFieldOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        // Resolution is stored as the displayed "W x H" text itself rather than as an enum value.
        Options.GraphicsSettings.Resolution = _resolutionOptionButton.Value.text;

        SetResolution();
        SetVSync();
        _optionsMenu.Save();
    }

    private void GraphicsMenuReset_Click()
    {
        // Stored settings are reloaded only if the dialogue is accepted; declining keeps the edits
        // and the dirty state.
        var dialogueBox = DialogueBox.Show("RESET", "Do you really want to revert back to previous graphics settings?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
        dialogueBox.Accept += () =>
        {
            Options.Load();
            SetControlsSelections();
            _optionsMenu.ResetDirtySettings();
        };
    }

    /// <summary>
    /// Replaces the whole Options.GraphicsSettings object with the chosen preset, so every field,
    /// Resolution and FieldOfView included, comes from that preset. SetControlsSelections then
    /// redraws all controls from it. Values not listed fall to MEDIUM, and CUSTOM leaves the
    /// current settings untouched.
    /// </summary>
    private void Preset_Changed()
    {
        var preset = _presetOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_Preset>();

        switch (preset)
        {
            case Quality_Preset.LAPTOP:
                Options.GraphicsSettings = GraphicsPreset.LAPTOP;
                break;
            case Quality_Preset.LOW:
                Options.GraphicsSettings = GraphicsPreset.LOW;
                break;
            case Quality_Preset.MEDIUM:
            default:
                Options.GraphicsSettings = GraphicsPreset.MEDIUM;
                break;
            case Quality_Preset.HIGH:
                Options.GraphicsSettings = GraphicsPreset.HIGH;
                break;
            case Quality_Preset.ULTRA:
                Options.GraphicsSettings = GraphicsPreset.ULTRA;
                break;
            case Quality_Preset.CUSTOM:
                break;
        }

        _optionsMenu.SetDirtySettings();
        SetControlsSelections();
    }

    /// <summary>
    /// Only marks the settings dirty; the new size reaches the screen through SetResolution on
    /// apply.
    /// </summary>
    private void Resolution_Changed()
    {
        _optionsMenu.SetDirtySettings();
    }

    /// <summary>
    /// Applies the rule between fixed frame rate and vertical sync before switching the preset to
    /// CUSTOM.
    /// </summary>
    private void FixedFrameRate_Changed()
    {
        CheckFixedFrameRate();
        SetPresetToCustom();
    }

    private void VerticalSync_Changed()
    {
        CheckVerticalSync();
        SetPresetToCustom();
    }

    private void CheckResolution()
    {
        _resolutionOptionButton.Enable();
        _fullScreenOptionButton.Enable();
        _verticalSyncOptionButton.Enable();
        _fixedFrameRateOptionButton.Enable();
    }

    /// <summary>
    /// Any fixed frame rate other than OFF forces vertical sync to OFF and locks its button, while
    /// OFF unlocks it; CheckVerticalSync applies the same rule in the other direction.
    /// </summary>
    private void CheckFixedFrameRate()
    {
        var value = _fixedFrameRateOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_FixedFrameRate>();

        if (value == Quality_FixedFrameRate.OFF)
        {
            _verticalSyncOptionButton.Enable();
        }
        else
        {
            _verticalSyncOptionButton.SetOption(Quality_VerticalSync.OFF.GetDescriptionAttribute());
            _verticalSyncOptionButton.Disable();
        }
    }

    private void CheckVerticalSync()
    {
        var value = _verticalSyncOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_VerticalSync>();

        if (value == Quality_VerticalSync.OFF)
        {
            _fixedFrameRateOptionButton.Enable();
        }
        else
        {
            _fixedFrameRateOptionButton.SetOption(Quality_FixedFrameRate.OFF.GetDescriptionAttribute());
            _fixedFrameRateOptionButton.Disable();
        }
    }

    /// <summary>
    /// Starts the screen switch coroutine at once, without waiting for apply.
    /// </summary>
    private void FullScreen_Changed()
    {
        var value = _fullScreenOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();
        StartCoroutine(WaitForScreenChange(value == Quality_OFF_ON.ON));
    }

    private void FieldOfView_Changed(float value)
    {
        CheckFieldOfView(value);
        _optionsMenu.SetDirtySettings();
    }

    /// <summary>
    /// Maps the slider value to a whole number for the label: 0.5 gives 60 + (int)15 = 75, and 0.33
    /// gives 60 + (int)9.9 = 69 because the cast truncates.
    /// </summary>
    private void CheckFieldOfView(float value)
    {
        var fieldOfView = 60 + (int)(value * 30);
        _fieldOfViewOptionsText.text = string.Format("Field of View ({0:f1})", fieldOfView);
    }

    private void ShadowQuality_Changed()
    {
        SetPresetToCustom();
    }

    /// <summary>
    /// Marks the settings dirty, records CUSTOM in the in-memory settings straight away, and shows
    /// it with SetCustomOption.
    /// </summary>
    private void SetPresetToCustom()
    {
        _optionsMenu.SetDirtySettings();
        Options.GraphicsSettings.Preset = Quality_Preset.CUSTOM;
        _presetOptionButton.SetCustomOption(Options.GraphicsSettings.Preset.GetDescriptionAttribute());
    }

    /// <summary>
    /// "1280 x 720" splits on 'x' into "1280 " and " 720", which trim and parse to 1280 and 720. If
    /// either part fails to parse, both outputs are set to zero and false is returned.
    /// </summary>
    private bool TryParseResolution(string resolution, out int width, out int height)
    {
        var split = resolution.Split('x');

        if (!int.TryParse(split[0].Trim(), out width))
        {
            width = 0;
            height = 0;
            return false;
        }

        if (!int.TryParse(split[1].Trim(), out height))
        {
            width = 0;
            height = 0;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Keeps the current full screen mode and changes only the size; text that does not parse
    /// leaves the resolution unchanged.
    /// </summary>
    private void SetResolution()
    {
        int width;
        int height;
        if (TryParseResolution(_resolutionOptionButton.Value.text, out width, out height))
        {
            Screen.SetResolution(width, height, Screen.fullScreen);
        }
    }

    /// <summary>
    /// Maps the vertical sync choice to QualitySettings.vSyncCount, the number of vertical blanks
    /// to wait between frames; any value not listed leaves the count as it was.
    /// </summary>
    private void SetVSync()
    {
        var value = _verticalSyncOptionButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_VerticalSync>();

        switch (value)
        {
            case Quality_VerticalSync.TWO_FRAMES:
                QualitySettings.vSyncCount = 2;
                break;
            case Quality_VerticalSync.ONE_FRAME:
                QualitySettings.vSyncCount = 1;
                break;
            case Quality_VerticalSync.OFF:
                QualitySettings.vSyncCount = 0;
                break;
        }
    }

    /// <summary>
    /// Remembers the window size before toggling full screen, waits for two frames to end, then
    /// reapplies that size with whatever full screen state the screen now reports.
    /// </summary>
    private IEnumerator WaitForScreenChange(bool fullscreen)
    {
        var width = Screen.width;
        var height = Screen.height;
        Screen.fullScreen = fullscreen;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Screen.SetResolution(width, height, Screen.fullScreen);
    }
}
