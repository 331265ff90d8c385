/*
 * Popup for renaming CurrentObject, which must be set before Show. Show freezes main menu, camera,
 * movement and game input and fills the field with the current name. Hide lifts the same four
 * freezes; Escape, the cancel button and a completed rename all lead to Hide.
 */
using Prinelix.Crafting;
using Prinelix.Events;
using UnityEngine;
using UnityEngine.UI;
using uTools;

public class Labelmaker : Singleton<Labelmaker> {

    [SerializeField]
    private GameObject _labelMakerGameObject;
    [SerializeField]
    private InputField _input;
    [SerializeField]
    private uTweenScale _tweenScale;
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Button _cancelButton;

    [SerializeField]
    private AudioClip _popupOpenSound;

    [SerializeField]
    private AudioClip _popupCloseSound;

    public BaseObject CurrentObject;

    private void Awake()
    {
        // New event objects drop any listeners wired in the inspector, so only the three handlers
        // added next remain.
        ClearControlEvents();
        SetControlEvents();

    }

    private void Update()
    {
        if (_labelMakerGameObject.activeSelf)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Hide();
            }
        }
    }

    public void Show()
    {
        if (!_labelMakerGameObject.activeSelf)
        {
            _labelMakerGameObject.SetActive(true);
            EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
            EventManager.RaiseEvent(new FreezeCameraEvent(true));
            EventManager.RaiseEvent(new FreezeMovementEvent(true));
            EventManager.RaiseEvent(new FreezeGameInputEvent(true));

            _input.text = CurrentObject.DisplayName;
            _input.Select();
            Reset();

            Singleton<AudioManager>.Instance.PlaySound(_popupOpenSound, 0.1f);
        }
    }

    public void Hide()
    {
        // The activeSelf check keeps freeze and unfreeze events paired when Hide is called twice.
        if (_labelMakerGameObject.activeSelf)
        {
            _labelMakerGameObject.SetActive(false);
            EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
            EventManager.RaiseEvent(new FreezeCameraEvent(false));
            EventManager.RaiseEvent(new FreezeMovementEvent(false));
            EventManager.RaiseEvent(new FreezeGameInputEvent(false));
            Singleton<AudioManager>.Instance.PlaySound(_popupCloseSound);
        }
    }

    public static void Close()
    {
        if (Singleton<Labelmaker>.Instance)
        {
            Singleton<Labelmaker>.Instance.Hide();
        }
    }

    private void Reset()
    {
    }

    private void ClearControlEvents()
    {
        _input.onEndEdit = new InputField.SubmitEvent();
        _okButton.onClick = new Button.ButtonClickedEvent();
        _cancelButton.onClick = new Button.ButtonClickedEvent();

    }

    private void SetControlEvents()
    {
        _input.onEndEdit.AddListener(Submit);
        _okButton.onClick.AddListener(Rename);
        _cancelButton.onClick.AddListener(Hide);
    }

    private void Submit(string arg)
    {
        // onEndEdit also fires when the field loses focus. Checking the Submit button in this
        // frame limits renaming to an actual submit.
        if (Input.GetButtonDown("Submit"))
        {
            Rename();
        }
    }

    private void Rename()
    {
        // Empty text is ignored and the popup stays open.
        if (string.IsNullOrEmpty(_input.text))
        {
            return;
        }

        CurrentObject.DisplayName = _input.text;
        // A selectable object with a current Selecting object passes the new name to that object
        // too.
        ISelectable selectable = CurrentObject as ISelectable;
        if (selectable != null)
        {
            if (selectable.Selecting)
            {
                selectable.Selecting.DisplayName = _input.text;
            }
        }
        Hide();
    }
}
