using UnityEngine;
using Prinelix.Events;

namespace Prinelix.UI
{
    /// <summary>
    /// The create tab of the map editor menu: its button opens the editor level with a new map.
    /// </summary>
    public class CreateMapController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _createMapPanel;
        [SerializeField]
        private ButtonViewPresenter _createButton;

        private void Awake()
        {
            _createButton.Click += CreateButton_Click;
        }

        public void ShowView()
        {
            _createMapPanel.SetActive(true);
        }

        public void HideView()
        {
            _createMapPanel.SetActive(false);
        }

        public void CreateButton_Click()
        {
            // An empty id makes the editor scene start a new map.
            MapEditorController.MAP_TO_EDIT_ID = string.Empty;

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
            Game.State = GameState.MapEditor;
            Singleton<MainMenuController>.Instance.FadeOut(() => Singleton<MainMenuController>.Instance.LoadLevel(3, ""));
        }
    }
}
