/*
 * Holds the scene references of the My Game panel and switches the panel's root object on and off.
 * Show and Hide check the root's activeSelf first, so the base ViewPresenter behaviour runs once
 * for each real change, and always after the root has been switched.
 */
using UnityEngine;

namespace Prinelix.UI
{
    /// <summary>
    /// The "My Game" panel: world grid, local map list, preview of the selected tile and the
    /// game and world buttons. Show and Hide act only on a state change.
    /// </summary>
    [RequireComponent(typeof(MyGameController))]
    public class MyGameViewPresenter : ViewPresenter
    {
        /// <summary>
        /// Root of the panel that Show and Hide toggle; if it is not assigned, both fail with an
        /// exception.
        /// </summary>
        [SerializeField]
        private GameObject _myGamePanel;

        public ButtonViewPresenter NewGameButton;
        public ButtonViewPresenter ContinueGameButton;
        public ButtonViewPresenter GenerateButton;
        public ButtonViewPresenter RemoveMapButton;
        public ButtonViewPresenter UpdateMapButton;
        public ButtonViewPresenter SaveButon;
        public ButtonViewPresenter LoadButton;
        public ButtonViewPresenter BackButton;

        public TextViewAdapter WorldSeedText;
        public TextViewAdapter MapTitleText;
        public TextViewAdapter MapAuthorText;
        public TextViewAdapter MapDescriptionText;
        public TextViewAdapter MapStatusText;
        public TextViewAdapter MapWorldVersionText;
        public TextViewAdapter MapEditorVersionText;
        public TextViewAdapter MapDateAddedText;

        public MapHandle MapHandle;
        public GameObject MapSlotContainerGameObject;
        public GameObject RegularMapEntryContainerGameObject;
        public GameObject MapSlotPrefab;
        public GameObject MapEntryPrefab;

        /// <summary>
        /// Show on a panel that is already active does nothing, so base.Show is not repeated. The
        /// check uses activeSelf, so a root set active under an inactive parent counts as shown.
        /// </summary>
        public override void Show()
        {
            if (!_myGamePanel.activeSelf)
            {
                _myGamePanel.SetActive(true);
                base.Show();
            }
        }

        /// <summary>
        /// Hide on an inactive panel likewise skips base.Hide.
        /// </summary>
        public override void Hide()
        {
            if (_myGamePanel.activeSelf)
            {
                _myGamePanel.SetActive(false);
                base.Hide();
            }
        }
    }
}
