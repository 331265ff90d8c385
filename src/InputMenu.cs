/*
 * Runs the input section of the options screen. It loads Options.InputSettings into two
 * Quality_OFF_ON toggles, two mouse sliders and a set of rebind buttons, and writes them back when
 * the user applies. Awake fills the toggles, shows the current values and then wires the
 * listeners. ShowView hands the apply and reset handlers to OptionsMenu. Clicking a key button
 * starts a rebind: InvokeKeyChange shows "PRESS A KEY" and arms _listen at the end of that frame,
 * and PollInput, driven from OnGUI, catches the next input and writes its name to the button label
 * one frame later. Until Apply runs, the label texts are the only record of pending bindings.
 */
using System.Collections;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Prinelix.Utilities.Reflection;

public class InputMenu : MonoBehaviour, IOptionPanel, IMenuPanel
{
    /// <summary>
    /// Returned unchanged by the Tooltip property.
    /// </summary>
    [SerializeField] string _tooltip;

    /// <summary>
    /// Root object that ShowView activates and HideView deactivates.
    /// </summary>
    [SerializeField] GameObject _inputMenuGameObject;
    /// <summary>
    /// Shown and hidden together with the panel. After the user confirms, its click replaces the
    /// settings with a new InputSettings.
    /// </summary>
    [SerializeField] Button _defaultButton;
    /// <summary>
    /// Set to 1 on every ShowView, so the panel's scroll position is reset each time it opens.
    /// </summary>
    [SerializeField] Scrollbar _scrollBar;

    /// <summary>
    /// The displayed option text is turned back into a Quality_OFF_ON value on apply, so the
    /// options must be that enum's description strings.
    /// </summary>
    [SerializeField] OptionButton _crouchToggleButton;
    [SerializeField] Slider _mouseSmoothnessSlider;
    /// <summary>
    /// Refreshed by CheckMouseSmoothness whenever the smoothness value is shown or changed.
    /// </summary>
    [SerializeField] Text _mouseSmoothnessText;
    [SerializeField] Slider _mouseSensitivitySlider;
    /// <summary>
    /// Refreshed by CheckMouseSensitivity in the same way as the smoothness label.
    /// </summary>
    [SerializeField] Text _mouseSensitivityText;
    [SerializeField] OptionButton _mouseInvertYButton;

    //  Player Keys
    [SerializeField] Button _lookLeftButton;
    [SerializeField] Button _lookRightButton;
    [SerializeField] Button _lookUpButton;
    [SerializeField] Button _lookDownButton;
    [SerializeField] Button _moveForwardButton;
    [SerializeField] Button _moveBackwardButton;
    [SerializeField] Button _moveLeftButton;
    [SerializeField] Button _moveRightButton;
    [SerializeField] Button _jumpButton;
    [SerializeField] Button _crouchButton;
    [SerializeField] Button _sprintButton;
    [SerializeField] Button _pickupButton;
    [SerializeField] Button _dropButton;
    [SerializeField] Button _useButton;
    [SerializeField] Button _dragButton;
    [SerializeField] Button _pauseButton;
    [SerializeField] Button _inventoryButton;
    [SerializeField] Button _craftingButton;
    [SerializeField] Button _watchButton;
    [SerializeField] Button _torchButton;

    /// <summary>
    /// These labels hold the key names that InputMenuApply_Click copies into Options.InputSettings.
    /// A rebind writes to the button's child Text, so that child must be the same component as the
    /// matching field here, or the new key is shown but not saved.
    /// </summary>
    [SerializeField] Text _lookLeftButtonText;
    [SerializeField] Text _lookRightButtonText;
    [SerializeField] Text _lookUpButtonText;
    [SerializeField] Text _lookDownButtonText;
    [SerializeField] Text _moveForwardButtonText;
    [SerializeField] Text _moveBackwardButtonText;
    [SerializeField] Text _moveLeftButtonText;
    [SerializeField] Text _moveRightButtonText;
    [SerializeField] Text _jumpButtonText;
    [SerializeField] Text _crouchButtonText;
    [SerializeField] Text _sprintButtonText;
    [SerializeField] Text _pickupButtonText;
    [SerializeField] Text _dropButtonText;
    [SerializeField] Text _useButtonText;
    [SerializeField] Text _dragButtonText;
    [SerializeField] Text _pauseButtonText;
    [SerializeField] Text _inventoryButtonText;
    [SerializeField] Text _craftingButtonText;
    [SerializeField] Text _watchButtonText;
    [SerializeField] Text _torchButtonText;

    //  MapEditor Keys
    [SerializeField] Button _moveForwardMapEditorButton;
    /// <summary>
    /// Map editor bindings follow the same label-as-storage pattern as the player keys.
    /// </summary>
    [SerializeField] Button _moveBackwardMapEditorButton;
    [SerializeField] Button _moveLeftMapEditorButton;
    [SerializeField] Button _moveRightMapEditorButton;
    [SerializeField] Button _moveUpMapEditorButton;
    [SerializeField] Button _moveDownMapEditorButton;
    [SerializeField] Button _dashMapEditorButton;
    [SerializeField] Button _positionMapEditorButton;
    [SerializeField] Button _rotateMapEditorButton;
    [SerializeField] Button _focusMapEditorButton;
    [SerializeField] Button _cloneMapEditorButton;
    [SerializeField] Button _deleteMapEditorButton;
     
    [SerializeField] Text _moveForwardMapEditorButtonText;
    [SerializeField] Text _moveBackwardMapEditorButtonText;
    [SerializeField] Text _moveLeftMapEditorButtonText;
    [SerializeField] Text _moveRightMapEditorButtonText;
    [SerializeField] Text _moveUpMapEditorButtonText;
    [SerializeField] Text _moveDownMapEditorButtonText;
    [SerializeField] Text _dashMapEditorButtonText;
    [SerializeField] Text _positionMapEditorButtonText;
    [SerializeField] Text _rotateMapEditorButtonText;
    [SerializeField] Text _focusMapEditorButtonText;
    [SerializeField] Text _cloneMapEditorButtonText;
    [SerializeField] Text _deleteMapEditorButtonText;
    /// <summary>
    /// Wired, displayed and saved together with the player keys, even though it is declared here.
    /// </summary>
    [SerializeField] Button _freeHandsButton;
    [SerializeField] Text _freeHandsButtonText;
    
    /// <summary>
    /// Resolved in Awake. If no OptionsMenu instance is found, only an error is logged and setup
    /// continues.
    /// </summary>
    OptionsMenu _optionsMenu;
    /// <summary>
    /// Button being rebound. While it is non-interactable, a rebind is in progress, and apply uses
    /// that to cancel it.
    /// </summary>
    Button _currentButton;
    Text _currentButtonText;
    /// <summary>
    /// Label text from before "PRESS A KEY", restored when apply cancels an unfinished rebind.
    /// </summary>
    string _previousText;
    /// <summary>
    /// True only between the end of the frame in which a rebind started and the first input
    /// PollInput accepts.
    /// </summary>
    bool _listen;

    public string Tooltip
    {
        get { return _tooltip;} 
    }

    /// <summary>
    /// Selections are set before listeners are attached. Setting a slider's value fires
    /// onValueChanged, so wiring first would mark the settings dirty during start-up.
    /// </summary>
    void Awake()
    {
        _optionsMenu = Singleton<OptionsMenu>.Instance;
        if (!_optionsMenu)
            Debug.LogError("InputMenu::Start:: Could not find an instance of OptionsMenu component.");

        PopulateControls();
        SetControlsSelections();
        SetControlEvents();
    }

    /// <summary>
    /// Registers this panel's apply and reset handlers with OptionsMenu, then reloads the options
    /// and refreshes every control. Because the listeners exist by now, a slider whose value
    /// changes here fires its change handler and marks the settings dirty.
    /// </summary>
    public void ShowView()
    {
        _inputMenuGameObject.SetActive(true);
        _defaultButton.gameObject.SetActive(true);
        _scrollBar.value = 1f;
        _optionsMenu.SetApplyEvent(InputMenuApply_Click);
        _optionsMenu.SetResetEvent(InputMenuReset_Click);
        Options.Load();
        SetControlsSelections();
    }

    public void HideView()
    {
        _inputMenuGameObject.SetActive(false);
        _defaultButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Public route into the same save path as the apply handler.
    /// </summary>
    public void Apply()
    {
        InputMenuApply_Click();
    }

    /// <summary>
    /// Each key lambda reads its button field when clicked and passes it to InvokeKeyChange, which
    /// finds the label to edit from that button.
    /// </summary>
    void SetControlEvents()
    {
        _defaultButton.onClick.AddListener(InputMenuDefault_Click);

        _crouchToggleButton.OnChange.AddListener(CrouchToggle_Change);

        _mouseInvertYButton.OnChange.AddListener(MouseInvertY_Change);
        _mouseSmoothnessSlider.onValueChanged.AddListener(MouseSmoothness_Change);
        _mouseSensitivitySlider.onValueChanged.AddListener(MouseSensitivity_Change);

        _lookLeftButton.onClick.AddListener(() => InvokeKeyChange(_lookLeftButton));
        _lookRightButton.onClick.AddListener(() => InvokeKeyChange(_lookRightButton));
        _lookDownButton.onClick.AddListener(() => InvokeKeyChange(_lookDownButton));
        _lookUpButton.onClick.AddListener(() => InvokeKeyChange(_lookUpButton));
        _moveForwardButton.onClick.AddListener(() => InvokeKeyChange(_moveForwardButton));
        _moveBackwardButton.onClick.AddListener(() => InvokeKeyChange(_moveBackwardButton));
        _moveLeftButton.onClick.AddListener(() => InvokeKeyChange(_moveLeftButton));
        _moveRightButton.onClick.AddListener(() => InvokeKeyChange(_moveRightButton));
        _jumpButton.onClick.AddListener(() => InvokeKeyChange(_jumpButton));
        _sprintButton.onClick.AddListener(() => InvokeKeyChange(_sprintButton));
        _crouchButton.onClick.AddListener(() => InvokeKeyChange(_crouchButton));
        _pickupButton.onClick.AddListener(() => InvokeKeyChange(_pickupButton));
        _dropButton.onClick.AddListener(() => InvokeKeyChange(_dropButton));
        _useButton.onClick.AddListener(() => InvokeKeyChange(_useButton));
        _dragButton.onClick.AddListener(() => InvokeKeyChange(_dragButton));
        _freeHandsButton.onClick.AddListener(() => InvokeKeyChange(_freeHandsButton));
        _pauseButton.onClick.AddListener(() => InvokeKeyChange(_pauseButton));
        _inventoryButton.onClick.AddListener(() => InvokeKeyChange(_inventoryButton));
        _craftingButton.onClick.AddListener(() => InvokeKeyChange(_craftingButton));
        _watchButton.onClick.AddListener(() => InvokeKeyChange(_watchButton));
        _torchButton.onClick.AddListener(() => InvokeKeyChange(_torchButton));

        _moveForwardMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_moveForwardMapEditorButton));
        _moveBackwardMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_moveBackwardMapEditorButton));
        _moveLeftMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_moveLeftMapEditorButton));
        _moveRightMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_moveRightMapEditorButton));
        _moveUpMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_moveUpMapEditorButton));
        _moveDownMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_moveDownMapEditorButton));
        _dashMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_dashMapEditorButton));
        _positionMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_positionMapEditorButton));
        _rotateMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_rotateMapEditorButton));
        _focusMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_focusMapEditorButton));
        _cloneMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_cloneMapEditorButton));
        _deleteMapEditorButton.onClick.AddListener(() => InvokeKeyChange(_deleteMapEditorButton));
    }

    /// <summary>
    /// Both toggles get the same Quality_OFF_ON description list. SetControlsSelections later picks
    /// one of these strings by description.
    /// </summary>
    void PopulateControls()
    {
        _crouchToggleButton.InitializeOptions(TypeUtilities.GetDescriptionAttributes(typeof(Quality_OFF_ON)));
        _mouseInvertYButton.InitializeOptions(TypeUtilities.GetDescriptionAttributes(typeof(Quality_OFF_ON)));
    }

    /// <summary>
    /// Copies the stored settings into the controls: enum values through their description strings,
    /// and key bindings as plain label text.
    /// </summary>
    void SetControlsSelections()
    {
        _crouchToggleButton.SetOption(Options.InputSettings.CrouchToggle.GetDescriptionAttribute());
        _mouseInvertYButton.SetOption(Options.InputSettings.InvertY.GetDescriptionAttribute());
        _mouseSmoothnessSlider.value = Options.InputSettings.MouseSmoothness;
        _mouseSensitivitySlider.value = Options.InputSettings.MouseSensitivity;

        _lookLeftButtonText.text = Options.InputSettings.KEYS_LOOK_LEFT;
        _lookRightButtonText.text = Options.InputSettings.KEYS_LOOK_RIGHT;
        _lookUpButtonText.text = Options.InputSettings.KEYS_LOOK_UP;
        _lookDownButtonText.text = Options.InputSettings.KEYS_LOOK_DOWN;
        _moveForwardButtonText.text = Options.InputSettings.KEYS_FORWARD;
        _moveBackwardButtonText.text = Options.InputSettings.KEYS_BACKWARD;
        _moveLeftButtonText.text = Options.InputSettings.KEYS_LEFT;
        _moveRightButtonText.text = Options.InputSettings.KEYS_RIGHT;
        _jumpButtonText.text = Options.InputSettings.KEYS_JUMP;
        _sprintButtonText.text = Options.InputSettings.KEYS_SPRINT;
        _crouchButtonText.text = Options.InputSettings.KEYS_CROUCH;
        _pickupButtonText.text = Options.InputSettings.KEYS_PICKUP;
        _dropButtonText.text = Options.InputSettings.KEYS_DROP;
        _useButtonText.text = Options.InputSettings.KEYS_USE;
        _dragButtonText.text = Options.InputSettings.KEYS_DRAG;
        _freeHandsButtonText.text = Options.InputSettings.KEYS_FREE_HANDS;
        _pauseButtonText.text = Options.InputSettings.KEYS_PAUSE_MENU;
        _inventoryButtonText.text = Options.InputSettings.KEYS_INVENTORY;
        _craftingButtonText.text = Options.InputSettings.KEYS_CRAFTING;
        _watchButtonText.text = Options.InputSettings.KEYS_WATCH;
        _torchButtonText.text = Options.InputSettings.KEYS_TORCH;

        _moveForwardMapEditorButtonText.text = Options.InputSettings.KEYS_FORWARD_MAP_EDITOR;
        _moveBackwardMapEditorButtonText.text = Options.InputSettings.KEYS_BACKWARD_MAP_EDITOR;
        _moveLeftMapEditorButtonText.text = Options.InputSettings.KEYS_LEFT_MAP_EDITOR;
        _moveRightMapEditorButtonText.text = Options.InputSettings.KEYS_RIGHT_MAP_EDITOR;
        _moveUpMapEditorButtonText.text = Options.InputSettings.KEYS_UP_MAP_EDITOR;
        _moveDownMapEditorButtonText.text = Options.InputSettings.KEYS_DOWN_MAP_EDITOR;
        _dashMapEditorButtonText.text = Options.InputSettings.KEYS_DASH_MAP_EDITOR;
        _positionMapEditorButtonText.text = Options.InputSettings.KEYS_POSITION_MAP_EDITOR;
        _rotateMapEditorButtonText.text = Options.InputSettings.KEYS_ROTATE_MAP_EDITOR;
        _focusMapEditorButtonText.text = Options.InputSettings.KEYS_FOCUS_MAP_EDITOR;
        _cloneMapEditorButtonText.text = Options.InputSettings.KEYS_CLONE_MAP_EDITOR;
        _deleteMapEditorButtonText.text = Options.InputSettings.KEYS_DELETE_MAP_EDITOR;

        // Called directly because a slider's onValueChanged does not run in Awake (no listener
        // yet) or when the value is unchanged, which would leave the labels stale.
        CheckMouseSensitivity(_mouseSensitivitySlider.value);
        CheckMouseSmoothness(_mouseSmoothnessSlider.value);
    }

    void InputMenuApply_Click()
    {
        // A rebind still waiting for input is cancelled and its previous label restored first.
        if (_currentButton != null && !_currentButton.interactable)
        {
            // Stops any pending Wait, either the one that would arm _listen or the one that would
            // write a captured key, before the label is restored.
            StopAllCoroutines();
            _listen = false;
            _currentButtonText.text = _previousText;
            _currentButton.interactable = true;
        }

        // Reverses PopulateControls: the shown description text is mapped back to its
        // Quality_OFF_ON value.
        Options.InputSettings.CrouchToggle = _crouchToggleButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();

        Options.InputSettings.MouseSmoothness = _mouseSmoothnessSlider.value;
        Options.InputSettings.MouseSensitivity = _mouseSensitivitySlider.value;
        Options.InputSettings.InvertY = _mouseInvertYButton.Value.text.GetEnumValueFromDescriptionAttribute<Quality_OFF_ON>();

        // Whatever each label shows is stored verbatim as the binding, for example "Space",
        // "Mouse0" or "Joy1 Axis 3+".
        Options.InputSettings.KEYS_LOOK_LEFT = _lookLeftButtonText.text;
        Options.InputSettings.KEYS_LOOK_RIGHT = _lookRightButtonText.text;
        Options.InputSettings.KEYS_LOOK_UP = _lookUpButtonText.text;
        Options.InputSettings.KEYS_LOOK_DOWN = _lookDownButtonText.text;
        Options.InputSettings.KEYS_FORWARD = _moveForwardButtonText.text;
        Options.InputSettings.KEYS_BACKWARD = _moveBackwardButtonText.text;
        Options.InputSettings.KEYS_LEFT = _moveLeftButtonText.text;
        Options.InputSettings.KEYS_RIGHT = _moveRightButtonText.text;
        Options.InputSettings.KEYS_JUMP = _jumpButtonText.text;
        Options.InputSettings.KEYS_SPRINT = _sprintButtonText.text;
        Options.InputSettings.KEYS_CROUCH = _crouchButtonText.text;
        Options.InputSettings.KEYS_PICKUP = _pickupButtonText.text;
        Options.InputSettings.KEYS_DROP = _dropButtonText.text;
        Options.InputSettings.KEYS_USE = _useButtonText.text;
        Options.InputSettings.KEYS_DRAG = _dragButtonText.text;
        Options.InputSettings.KEYS_FREE_HANDS = _freeHandsButtonText.text;
        Options.InputSettings.KEYS_PAUSE_MENU = _pauseButtonText.text;
        Options.InputSettings.KEYS_INVENTORY = _inventoryButtonText.text;
        Options.InputSettings.KEYS_CRAFTING = _craftingButtonText.text;
        Options.InputSettings.KEYS_WATCH = _watchButtonText.text;
        Options.InputSettings.KEYS_TORCH = _torchButtonText.text;

        Options.InputSettings.KEYS_FORWARD_MAP_EDITOR = _moveForwardMapEditorButtonText.text;
        Options.InputSettings.KEYS_BACKWARD_MAP_EDITOR = _moveBackwardMapEditorButtonText.text;
        Options.InputSettings.KEYS_LEFT_MAP_EDITOR = _moveLeftMapEditorButtonText.text;
        Options.InputSettings.KEYS_RIGHT_MAP_EDITOR = _moveRightMapEditorButtonText.text;
        Options.InputSettings.KEYS_UP_MAP_EDITOR = _moveUpMapEditorButtonText.text;
        Options.InputSettings.KEYS_DOWN_MAP_EDITOR = _moveDownMapEditorButtonText.text;
        Options.InputSettings.KEYS_DASH_MAP_EDITOR = _dashMapEditorButtonText.text;
        Options.InputSettings.KEYS_POSITION_MAP_EDITOR = _positionMapEditorButtonText.text;
        Options.InputSettings.KEYS_ROTATE_MAP_EDITOR = _rotateMapEditorButtonText.text;
        Options.InputSettings.KEYS_FOCUS_MAP_EDITOR = _focusMapEditorButtonText.text;
        Options.InputSettings.KEYS_CLONE_MAP_EDITOR = _cloneMapEditorButtonText.text;
        Options.InputSettings.KEYS_DELETE_MAP_EDITOR = _deleteMapEditorButtonText.text;

        // Persistence is left to OptionsMenu.Save after every field has been copied.
        _optionsMenu.Save();
    }

    /// <summary>
    /// Nothing happens unless the dialog is accepted. The options are then reloaded and the
    /// controls refreshed. ResetDirtySettings runs last because refreshing the sliders can mark the
    /// settings dirty again.
    /// </summary>
    void InputMenuReset_Click()
    {
        var dialogueBoxView = DialogueBox.Show("RESET", "Do you really want to revert back to previous input settings?",
        DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
        
        dialogueBoxView.Accept += () =>
        {     
            Options.Load();
            SetControlsSelections();
            _optionsMenu.ResetDirtySettings();
        };
    }

    /// <summary>
    /// On accept, a fresh InputSettings replaces the current one and is saved and reloaded at once,
    /// without needing Apply. The dirty flag is set and then cleared, so it ends up cleared.
    /// </summary>
    void InputMenuDefault_Click()
    {
        var dialogueBoxView = DialogueBox.Show("RESET", "Do you really want to revert to default input settings?",
            DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);

        dialogueBoxView.Accept += () =>
        {
            Options.InputSettings = new InputSettings();
            Options.Save();
            Options.Load();
            SetControlsSelections();
            _optionsMenu.SetDirtySettings();
            _optionsMenu.ResetDirtySettings();
        };
    }

    /// <summary>
    /// Any toggle change only marks the settings dirty. Values are read from the controls on apply.
    /// </summary>
    void CrouchToggle_Change()
    {
        _optionsMenu.SetDirtySettings();
    }

    /// <summary>
    /// Same behavior as the crouch toggle: marks the settings dirty.
    /// </summary>
    void MouseInvertY_Change()
    {
        _optionsMenu.SetDirtySettings();
    }

    /// <summary>
    /// Updates the label first, then marks the settings dirty.
    /// </summary>
    void MouseSensitivity_Change(float value)
    {
        CheckMouseSensitivity(value);
        _optionsMenu.SetDirtySettings();
    }

    /// <summary>
    /// Same order as the sensitivity handler.
    /// </summary>
    void MouseSmoothness_Change(float value)
    {
        CheckMouseSmoothness(value);
        _optionsMenu.SetDirtySettings();
    }

    /// <summary>
    /// {0:F} with no precision uses the current culture's default number of decimal digits. Where
    /// that is two, a value of 0.5 shows as "Smoothness (0.50)".
    /// </summary>
    void CheckMouseSmoothness(float value)
    {
        float fixValue = value;
        _mouseSmoothnessText.text = string.Format("Smoothness ({0:F})", fixValue);
    }

    /// <summary>
    /// Formatted the same way as smoothness; for example 1.5 shows as "Sensitivity (1.50)" where
    /// the culture uses two decimals.
    /// </summary>
    void CheckMouseSensitivity(float value)
    {
        float fixValue = value;
        _mouseSensitivityText.text = string.Format("Sensitivity ({0:F})", fixValue);
    }

    /// <summary>
    /// Clicks are ignored while a rebind is already listening. Otherwise the button is disabled,
    /// its label is saved and replaced, and _listen is armed only at the end of this frame. That
    /// way the mouse release that clicked the button, which GetMouseButtonUp(0) still reports this
    /// frame, is not taken as the new binding.
    /// </summary>
    void InvokeKeyChange(Button button)
    {
        if (_listen)
            return;

        _currentButton = button;
        _currentButton.interactable = false;
        _currentButtonText = button.GetComponentInChildren<Text>();
        _previousText = _currentButtonText.text;
        _currentButtonText.text = "PRESS A KEY";            
        StartCoroutine(Wait(() => { _listen = true; }));
    }

    /// <summary>
    /// Event.current is only populated during OnGUI. OnGUI can run several times per frame, so
    /// polling runs once per GUI event.
    /// </summary>
    void OnGUI()
    {
        PollInput();
    }

    /// <summary>
    /// Checks inputs in a fixed priority and keeps the first match. The order is a key-down event,
    /// mouse buttons 0 to 2, the "Shift" axis, mouse motion, joystick buttons and then joystick
    /// axes.
    /// </summary>
    void PollInput()
    {
        if (!_listen) return;

        var e = Event.current;
        var keyCodeSet = false;
        var keyPressedDisplayName = string.Empty;

        // Key Down
        if (e.type == EventType.KeyDown)
        {
            // The binding name is the KeyCode enum name of the pressed key.
            keyPressedDisplayName = e.keyCode.ToString();
            keyCodeSet = true;
        }
        // Mouse Button
        else if (Input.GetMouseButtonUp(0))
        {
            keyPressedDisplayName = "Mouse0";
            keyCodeSet = true;
        }
        else if (Input.GetMouseButtonUp(1))
        {
            keyPressedDisplayName = "Mouse1";
            keyCodeSet = true;
        }
        else if (Input.GetMouseButtonUp(2))
        {
            keyPressedDisplayName = "Mouse2";
            keyCodeSet = true;
        }
        // Shift
        else if (Input.GetAxisRaw("Shift") == -1)
        {
            keyPressedDisplayName = "LeftShift";
            keyCodeSet = true;
        }
        else if (Input.GetAxisRaw("Shift") == 1)
        {
            keyPressedDisplayName = "RightShift";
            keyCodeSet = true;
        }


        // Mouse Axis
        if (!keyCodeSet)
        {
            // Mouse movement counts only beyond 0.3 on an axis. The vertical check is a separate
            // if, so when both axes pass the threshold the vertical name replaces the horizontal
            // one.
            if (Input.GetAxis("Mouse Horizontal") < -0.3f && Event.current.keyCode != KeyCode.Escape)
            {
                keyPressedDisplayName = "Mouse Left";
                keyCodeSet = true;
            }
            else if (Input.GetAxis("Mouse Horizontal") > 0.3f && Event.current.keyCode != KeyCode.Escape)
            {
                keyPressedDisplayName = "Mouse Right";
                keyCodeSet = true;
            }
            if (Input.GetAxis("Mouse Vertical") > 0.3f && Event.current.keyCode != KeyCode.Escape)
            {
                keyPressedDisplayName = "Mouse Up";
                keyCodeSet = true;
            }
            else if (Input.GetAxis("Mouse Vertical") < -0.3f && Event.current.keyCode != KeyCode.Escape)
            {
                keyPressedDisplayName = "Mouse Down";
                keyCodeSet = true;
            }
        }

        // Joystick Buttons
        if (!keyCodeSet)
        {
            // Scans key codes from Joystick1Button0 up to, but not including, Joystick3Button19.
            // Because it uses GetKey (held, not released), the first held button in enum order
            // wins.
            for (var i = (int)KeyCode.Joystick1Button0; i < (int)KeyCode.Joystick3Button19; i++)
            {
                if (Input.GetKey((KeyCode)i) && Event.current.keyCode != KeyCode.Escape)
                {
                    keyPressedDisplayName = ((KeyCode)i).ToString();
                    keyCodeSet = true;
                    break;
                }
            }
        }

        // Joystick Axis
        if (!keyCodeSet)
        {
            // Reads the calibrated values of "Joy1 Axis 1" through "Joy1 Axis 10" and stops at the
            // first one beyond ±0.3. For example, a value of 0.8 on axis 3 gives "Joy1 Axis 3+",
            // and -0.5 gives "Joy1 Axis 3-".
            for (var i = 1; i < 11; i++)
            {
                var axis = "Joy1 Axis " + i;
                var value = CInput.GetCalibratedAxisInput(axis);

                if (Mathf.Abs(value) > 0.3f && Event.current.keyCode != KeyCode.Escape)
                {                    
                    if (value > 0.3f)
                    {
                        var n = axis + "+";
                        keyPressedDisplayName = n;
                        keyCodeSet = true;                        
                    }
                    else if (value < -0.3f)
                    {
                        var n = axis + "-";
                        keyPressedDisplayName = n;
                        keyCodeSet = true;
                    }
                    break;
                }
            }
        }

        // _listen is cleared at once so later GUI events in this frame cannot overwrite the
        // capture. The label, the re-enabled button and the dirty flag are applied one frame-end
        // later through Wait.
        if (keyCodeSet)
        {
            _listen = false;
            StartCoroutine(Wait(() =>
            {
                _currentButtonText.text = keyPressedDisplayName;
                _currentButton.interactable = true;
                _optionsMenu.SetDirtySettings();
            }));
        }
    }

    /// <summary>
    /// Waits until the end of the current frame, then runs the callback if there is one.
    /// StopAllCoroutines in the apply handler cancels any Wait still pending.
    /// </summary>
    IEnumerator Wait(System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        if (callback != null)
            callback();
    }
}
