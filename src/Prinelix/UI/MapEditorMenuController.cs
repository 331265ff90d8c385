/*
 * Runs a menu with two tabs, create and edit, each backed by a serialized sub-controller. Hiding
 * the menu also hides both tabs through the presenter's ViewHide event, and each tab handler shows
 * one controller while hiding the other, so only one panel is open. Start hides the menu, and
 * ShowView reopens it on the create tab.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class MapEditorMenuController : MonoBehaviour
    {
        private MapEditorMenuViewPresenter _viewPresenter;

        [SerializeField]
        private CreateMapController _createMapController;
        [SerializeField]
        private EditMapsController _editMapsController;
        
        public MapEditorMenuViewPresenter ViewPresenter
        {
            get { return _viewPresenter; }
        }

        public CreateMapController CreateMapController
        {
            get { return _createMapController; }
        }

        public EditMapsController EditMapsController
        {
            get { return _editMapsController; }
        }
        
        private void Awake()
        {
            _viewPresenter = GetComponent<MapEditorMenuViewPresenter>();
            // Both sub-controllers must be assigned in the inspector before Awake, since their
            // methods are subscribed here.
            _viewPresenter.ViewHide += _createMapController.HideView;
            _viewPresenter.ViewHide += _editMapsController.HideView;

            _viewPresenter.CreateMapTabButton.Click += CreateMapTabButton_Click;
            _viewPresenter.EditMapsTabButton.Click += EditMapsTabButton_Click;
            _viewPresenter.BackTabButton.Click += BackTab_Click;
        }

        private void Start()
        {
            HideView();
        }

        public void ShowView()
        {
            _viewPresenter.Show();
            _viewPresenter.CreateMapTabButton.Select();
            CreateMapTabButton_Click();
        }

        public void HideView()
        {
            _viewPresenter.Hide();
        }

        public void CreateMapTabButton_Click()
        {
            _createMapController.ShowView();
            _editMapsController.HideView();
        }

        public void EditMapsTabButton_Click()
        {
            // Each switch to this tab reloads the map list, because EditMapsController.ShowView
            // calls its LoadMaps.
            _editMapsController.ShowView();
            _createMapController.HideView();
        }

        public void BackTab_Click()
        {
            HideView();
        }
    }
}
