using UnityEngine;

namespace Prinelix.UI
{
    /// <summary>
    /// The map editor menu with its create, edit and back tabs. Show and Hide act only on a state
    /// change, so ViewHide fires once per real hide.
    /// </summary>
    [RequireComponent(typeof(MapEditorMenuController))]
    public class MapEditorMenuViewPresenter : ViewPresenter
    {
        [SerializeField]
        private GameObject _mapEditorMenuPanel;

        public ButtonViewPresenter CreateMapTabButton;
        public ButtonViewPresenter EditMapsTabButton;
        public ButtonViewPresenter BackTabButton;

        public override void Show()
        {
            if (!_mapEditorMenuPanel.activeSelf)
            {
                _mapEditorMenuPanel.SetActive(true);
                base.Show();
            }
        }

        public override void Hide()
        {
            if (_mapEditorMenuPanel.activeSelf)
            {
                _mapEditorMenuPanel.SetActive(false);
                base.Hide();
            }
        }
    }
}
