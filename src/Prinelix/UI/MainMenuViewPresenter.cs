/*
 * Shows and hides the main menu canvas. It also holds inspector-set references to the menu's
 * control groups, buttons, texts and warning groups. MapEditorController, for one, hooks
 * SaveEditorButton and QuitEditorButton as well as this view's show and hide events. Unity adds a
 * MainMenuController alongside this component.
 */
using UnityEngine;

namespace Prinelix.UI
{
    [RequireComponent(typeof(MainMenuController))]
    public class MainMenuViewPresenter : ViewPresenter
    {
        [SerializeField]
        private CanvasGroup _mainMenuCanvas;

        public GameObject MainMenuControlGroup;
        public GameObject PauseMenuControlGroup;
        public GameObject MapEditorMenuControlGroup;

        public TextButtonViewPresenter MyGameButton;
        public TextButtonViewPresenter MapEditorButton;
        public TextButtonViewPresenter OptionsButton;
        public TextButtonViewPresenter QuitToDesktopButton;

        public ButtonViewPresenter ResumeGamePauseButton;
        public ButtonViewPresenter SaveGamePauseButton;
        public ButtonViewPresenter OptionsPauseButton;
        public ButtonViewPresenter QuitPauseButton;
        public ButtonViewPresenter QuitToDesktopPauseButton;

        public ButtonViewPresenter ResumeEditorButton;
        public ButtonViewPresenter SaveEditorButton;
        public ButtonViewPresenter OptionsEditorButton;
        public ButtonViewPresenter QuitEditorButton;

        public TextViewAdapter LoadingText;
        public TextViewAdapter LoadingDetailText;
        public TextViewAdapter LoadingHintText;
        public TextViewAdapter SteamUserText;
        public TextViewAdapter WorldSeedText;
        public TextViewAdapter VersionNumberText;
        public TextViewAdapter SkipIntroText;

        public GameObject GraphicsWarningGroup;
        public GameObject SystemWarningGroup;
        public GameObject DirectX11Reminder;

        /// <summary>
        /// Acts only when the canvas is inactive, so repeated Show calls reach base.Show once. The
        /// CanvasGroup is made interactable as the canvas appears.
        /// </summary>
        public override void Show()
        {
            if (!_mainMenuCanvas.gameObject.activeSelf)
            {
                _mainMenuCanvas.gameObject.SetActive(true);
                _mainMenuCanvas.interactable = true;

                base.Show();
            }
        }

        /// <summary>
        /// Mirrors Show: only an active canvas is turned off and made non-interactable before
        /// base.Hide runs.
        /// </summary>
        public override void Hide()
        {
            if (_mainMenuCanvas.gameObject.activeSelf)
            {
                _mainMenuCanvas.gameObject.SetActive(false);
                _mainMenuCanvas.interactable = false;

                base.Hide();
            }
        }
    }
}
