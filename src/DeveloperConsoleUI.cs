/*
 * Shows the console on screen. The backslash key toggles the panel, submitted lines go to
 * DeveloperConsole.Execute, and every entry the console raises through its Log event is appended
 * to one output text. Showing raises freeze events for the main menu, camera, movement and game
 * input with true, and hiding raises them with false. A static instance field keeps one live copy
 * and lets static callbacks such as Clear and the ViewLog command reach it. Start requires
 * DeveloperConsole.Instance, and without it the component disables itself.
 */
using System;
using System.Linq;

using Prinelix.Developer;
using Prinelix.Events;
using Prinelix.Utilities;
using Prinelix.Utilities.UGUI;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Developer console user interface.
/// </summary>
public class DeveloperConsoleUI : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static DeveloperConsoleUI Instance
    {
        get { return _Instance; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is open.
    /// </summary>
    /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
    public bool IsOpen
    {
        get { return _isOpen; }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Unity's overloaded truth test treats a destroyed instance as false, so a later copy can take
    /// over once this one is destroyed.
    /// </summary>
    private static DeveloperConsoleUI _Instance;

    [SerializeField]
    private GameObject _consoleGameObject;

    [SerializeField]
    private GameObject _developerConsolePanel;

    [SerializeField]
    private Text _outputText;

    [SerializeField]
    private Scrollbar _scrollbar;

    [SerializeField]
    private InputField _input;
    
    private DeveloperConsole _console;
    private bool _isOpen;
    
    #endregion

    #region MonoBehaviour Methods

    private void Awake()
    {
        // A second copy destroys its whole GameObject, not just this component, and returns before
        // any setup.
        if (_Instance)
        {
            BravaNia.Destroy(gameObject);
            return;
        }
        else
        {
            _Instance = this;
        }
    }

    private void Start()
    {
        _console = DeveloperConsole.Instance;

        if (_console)
        {
            // This method group resolves to the static Clear(string) overload, because that is the
            // one matching Func<string, string>.
            _console.AddConsoleCommand("clear", "clears the console", Clear);
            _console.Log += LogOutput;
        }
        else
        {
            Debug.LogError("DeveloperConsoleUI::Start:: Error finding DeveloperConsole instance.");
            // Disabling stops Update, so the backslash toggle does nothing without a console.
            enabled = false;
            return;
        }

        // Replacing onEndEdit with a fresh event drops any listeners set in the editor, leaving
        // Input_Submit as the only one. The order of these two calls matters.
        ClearControlEvents();
        SetControlEvents();

        Hide();
    }

    private void OnDestroy()
    {
        if (_console)
        {
            // Without this, the console would keep invoking LogOutput on a destroyed component.
            _console.Log -= LogOutput;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Show this instance.
    /// </summary>
    public void Show()
    {
        _isOpen = true;
        _consoleGameObject.SetActive(true);
        _developerConsolePanel.SetActive(true);
        
        EventManager.RaiseEvent(new FreezeMainMenuEvent(true));      
        EventManager.RaiseEvent(new FreezeCameraEvent(true));
        EventManager.RaiseEvent(new FreezeMovementEvent(true));
        EventManager.RaiseEvent(new FreezeGameInputEvent(true));
        
        // The prompt is set as the field's actual text, not as a placeholder.
        _input.text = "Enter command...";
        _input.Select();
    }

    /// <summary>
    /// Hide this instance.
    /// </summary>
    public void Hide()
    {
        // Does nothing when already closed, so repeated calls raise no extra unfreeze events. Show
        // has no such guard.
        if (_isOpen)
        {
            _isOpen = false;
            _consoleGameObject.SetActive(false);
            _developerConsolePanel.SetActive(false);
            
            EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
            EventManager.RaiseEvent(new FreezeCameraEvent(false));
            EventManager.RaiseEvent(new FreezeMovementEvent(false));
            EventManager.RaiseEvent(new FreezeGameInputEvent(false));
        }
    }
    
    private void ClearControlEvents()
    {
        _input.onEndEdit = new InputField.SubmitEvent();
    }

    private void SetControlEvents()
    {
        _input.onEndEdit.AddListener(Input_Submit);
    }

    #endregion
    
    #region Update Methods

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Backslash))
        {
            if (_isOpen)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    }

    #endregion

    #region Developer Console Commands
    
    /// <summary>
    /// Clear the console.
    /// </summary>
    public void Clear()
    {
        // Leaves a single newline rather than an empty string.
        _outputText.text = "\n";
    }

    #endregion

    #region Methods

    private void LogOutput(DeveloperConsoleLog log)
    {
        // Command output carries no trace, so each such entry ends with an extra blank line.
        _outputText.text += string.Format("{0}\n{1}\n", log.Message, log.Trace);
    }

    /// <summary>
    /// Loads all logs from dev console.
    /// </summary>
    public void LoadLogs(bool stacktrace = true)
    {
        // Appends every cached entry after whatever is already shown, so calling it twice shows
        // the cache twice.
        for (int i = 0; i < DeveloperConsole.Instance.CachedLogs.Count; i++)
        {
            DeveloperConsoleLog log = DeveloperConsole.Instance.CachedLogs[i];

            if (stacktrace)
            {
                _outputText.text += string.Format("{0}\n{1}\n", log.Message, log.Trace);
            }
            else
            {
                _outputText.text += string.Format("{0}\n", log.Message);
            }
        }
    }
    
    /// <summary>
    /// Input_s the submit.
    /// </summary>
    /// <param name="arg">Argument.</param>
    public void Input_Submit(string arg)
    {
        // onEndEdit also fires when the field loses focus. Requiring the Submit button in this
        // frame runs the command only on an actual submit.
        if (Input.GetButtonDown("Submit"))
        {
            if (string.IsNullOrEmpty(_input.text))
            {
                return;
            }

            _console.Execute(_input.text);

            _input.text = "Enter command...";
            _input.Select();
        }
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Clear the console.
    /// </summary>
	public static string Clear(string param)
    {
        if (!DeveloperConsole.Instance)
        {
            return null;
        }

        if (!Instance)
        {
            return "Failed. No DeveloperConsoleUI component found.";
        }

        Instance.Clear();

        // Returning empty keeps Execute's output to the echoed line. The clear runs before Execute
        // prints, so the panel ends up showing just "> clear".
        return string.Empty;
    }

    #endregion
}
