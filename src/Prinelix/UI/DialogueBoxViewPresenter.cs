/*
 * Presents a dialogue box. The caller fills in the title and message, picks a type and an icon,
 * and calls SetButtons, which instantiates button prefabs into the container. Each button is wired
 * to raise Accept, Decline or Cancel. Awake subscribes a gameObject.Destroy call to all three
 * events, and OnDestroy clears them. Because those handlers are added first, a button press runs
 * the Destroy call before any handler the caller adds.
 */
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class DialogueBoxViewPresenter : ViewPresenter
    {
        [SerializeField]
        private GameObject _dialogueButtonPrefab;
        [SerializeField]
        private GameObject _dialogueButtonContainer;
        [SerializeField]
        private Image _informationIconSprite;
        [SerializeField]
        private Image _warningIconSprite;

        public TextViewAdapter Title;
        public TextViewAdapter Message;
        public InputFieldViewPresenter InputField;

        /// <summary>
        /// Action1, Action2 and Action3 are read only by the Custom button set, where they label
        /// its accept, decline and cancel buttons in that order.
        /// </summary>
        public string Action1;
        public string Action2;
        public string Action3;

        public delegate void DialogueButtonEvent();
        public event DialogueButtonEvent Accept;
        public event DialogueButtonEvent Decline;
        public event DialogueButtonEvent Cancel;

        protected virtual void OnAccept()
        {
            DialogueButtonEvent handler = Accept;
            if (handler != null)
            {
                handler();
            }
        }

        protected virtual void OnDecline()
        {
            DialogueButtonEvent handler = Decline;
            if (handler != null)
            {
                handler();
            }
        }

        protected virtual void OnCancel()
        {
            DialogueButtonEvent handler = Cancel;
            if (handler != null)
            {
                handler();
            }
        }

        private void Awake()
        {
            // These handlers are attached in Awake, before any caller can subscribe, so they sit
            // first in each event's invocation list.
            Accept += () => gameObject.Destroy();
            Decline += () => gameObject.Destroy();
            Cancel += () => gameObject.Destroy();
        }

        private void OnDestroy()
        {
            // Clearing the events here releases every caller subscription along with the Awake
            // handlers.
            Accept = null;
            Decline = null;
            Cancel = null;
        }

        public void Destroy()
        {
            gameObject.Destroy();
        }

        public void SetType(DialogueType type)
        {
            // Only the Input type shows the input field. Every other type hides it.
            InputField.gameObject.SetActive(type == DialogueType.Input);
        }

        public void SetIcon(DialogueIcon icon)
        {
            // Information and Warning each tint the message and their own icon and show only that
            // icon. Any other value hides both icons and sets the message to white.
            if (icon == DialogueIcon.Information)
            {
                Message.Color = new Color32(135, 165, 190, 255);
                _informationIconSprite.color = new Color32(135, 165, 190, 255);
                _informationIconSprite.gameObject.SetActive(true);
                _warningIconSprite.gameObject.SetActive(false);
            }
            else if (icon == DialogueIcon.Warning)
            {
                Message.Color = new Color32(212, 0, 0, 255); // red
                _warningIconSprite.color = new Color32(212, 0, 0, 255);
                _informationIconSprite.gameObject.SetActive(false);
                _warningIconSprite.gameObject.SetActive(true);
            }
            else
            {
                Message.Color = Color.white;
                _informationIconSprite.gameObject.SetActive(false);
                _warningIconSprite.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Buttons are always appended and never cleared, so a second call adds a second set. For
        /// example, OkCancel creates OK, wired to Accept, and then CANCEL, wired to Decline.
        /// </summary>
        public void SetButtons(DialogueButton buttons)
        {
            switch (buttons)
            {
                case DialogueButton.Ok:
                    var button1 = CreateButton();
                    button1.Click += OnAccept;
                    button1.Text = "OK";
                    break;
                case DialogueButton.OkCancel:
                    var button2 = CreateButton();
                    button2.Click += OnAccept;
                    button2.Text = "OK";
                    var button3 = CreateButton();
                    button3.Click += OnDecline;
                    button3.Text = "CANCEL";
                    break;
                case DialogueButton.YesNo:
                    var button4 = CreateButton();
                    button4.Click += OnAccept;
                    button4.Text = "YES";
                    var button5 = CreateButton();
                    button5.Click += OnDecline;
                    button5.Text = "NO";
                    break;
                case DialogueButton.YesNoCancel:
					var button6 = CreateButton();
                    button6.Click += OnAccept;
                    button6.Text = "YES";
					var button7 = CreateButton();
                    button7.Click += OnDecline;
                    button7.Text = "NO";
					var button8 = CreateButton();
                    button8.Click += OnCancel;
                    button8.Text = "CANCEL";
                    break;
                // Custom creates three buttons whatever Action1 to Action3 hold.
                case DialogueButton.Custom:
					var button9 = CreateButton();
                    button9.Click += OnAccept;
                    button9.Text = Action1;
					var button10 = CreateButton();
                    button10.Click += OnDecline;
                    button10.Text = Action2;
					var button11 = CreateButton();
                    button11.Click += OnCancel;
                    button11.Text = Action3;
                    break;
                // No buttons are created here, so the box can be dismissed only by calling
                // Destroy.
                case DialogueButton.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// The prefab must carry a TextButtonViewPresenter, because every caller uses the returned
        /// component straight away.
        /// </summary>
        private TextButtonViewPresenter CreateButton()
        {
            var buttonGameObject = Instantiate(_dialogueButtonPrefab);
			// Passing false keeps the button's local transform, so it lays out inside the
			// container rather than keeping its world placement.
			buttonGameObject.transform.SetParent(_dialogueButtonContainer.transform, false);
			var button = buttonGameObject.GetComponent<TextButtonViewPresenter>();
			return button;
        }
    }
}
