/*
 * Runs the map editor scene. On Awake it picks a map to edit and loads its terrain and objects: a
 * new map with a random island, or the stored map whose id matches MAP_TO_EDIT_ID. It ties the
 * editor view to the main menu, hiding the editor while the menu shows and showing it when the
 * menu hides. It also routes the menu's editor Save and Quit buttons to the save panel and to a
 * confirmed return to scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using Prinelix.Terrain;

namespace Prinelix.UI
{
    public class MapEditorController : MonoBehaviour
    {
        [SerializeField]
        private MapEditorSaveController _saveMenuController;
        /// <summary>
        /// Static, so a value set before this scene loads is still there when Awake reads it. A
        /// null or empty value starts a new map, and Quit resets it to empty.
        /// </summary>
        public static string MAP_TO_EDIT_ID;

        private MapEditorViewPresenter _viewPresenter;
        
        private MainMenuViewPresenter _mainMenuViewPresenter;
        
        private Map _currentMap;

        private void Awake()
        {
            _viewPresenter = GetComponent<MapEditorViewPresenter>();
            // Hiding the editor view also hides the save panel.
            _viewPresenter.ViewHide += new ViewPresenter.ViewEventHandler(_saveMenuController.HideView);
            // Reads _currentMap when the save event fires, so the title shows the name that was
            // just stored.
            _saveMenuController.Save += (s, e) => _viewPresenter.MapTitleText.Text = _currentMap.EditorData.Name;

            _mainMenuViewPresenter = FindObjectOfType<MainMenuViewPresenter>();

            // If no main menu is found, the editor view is not toggled by it and the two editor
            // buttons stay unwired.
            if (_mainMenuViewPresenter)
            {
                _mainMenuViewPresenter.ViewShow += new ViewPresenter.ViewEventHandler(HideView);
                _mainMenuViewPresenter.ViewHide += new ViewPresenter.ViewEventHandler(ShowView);
                _mainMenuViewPresenter.SaveEditorButton.Click += new System.Action(SaveButton_Click);
                _mainMenuViewPresenter.QuitEditorButton.Click += new System.Action(QuitButton_Click);
            }

            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = true;

            if (string.IsNullOrEmpty(MAP_TO_EDIT_ID)) //create a new map
            {
                _currentMap = new Map();

                _viewPresenter.MapTitleText.Text = _currentMap.EditorData.Name;

                LE_LevelEditor.LE_ZoneTileGenerator.Instance.GenerateRandomIsland();
            }
            else //edit an existing map
            {
                // Matches on EditorData.Id. With no match, _currentMap stays null and only an
                // error box appears, whose accept leaves the editor.
                _currentMap = Maps.MapList.FirstOrDefault(map => map.EditorData.Id == MAP_TO_EDIT_ID);

                if (_currentMap != null)
                {
                    _viewPresenter.MapTitleText.Text = _currentMap.EditorData.Name;

                    // The terrain is loaded first, then the objects stored in ObjectData.
                    LE_LevelEditor.LE_ZoneTileGenerator.Instance.LoadMap(_currentMap);
                    MapLoader.LoadMap(_currentMap.ObjectData);
                }
                else
                {
                    DialogueBoxViewPresenter box = DialogueBox.Show("SORRY", "There was an error loading the map.", DialogueButton.Ok, DialogueIcon.None, DialogueType.Base);
                    box.Accept += new DialogueBoxViewPresenter.DialogueButtonEvent(Quit);
                }
            }
        }

        private void OnDestroy()
        {
            // Each -= builds a delegate for the same method and instance, which equals the one
            // added in Awake and so removes it.
            _mainMenuViewPresenter.ViewShow -= new ViewPresenter.ViewEventHandler(HideView);
            _mainMenuViewPresenter.ViewHide -= new ViewPresenter.ViewEventHandler(ShowView);
            _mainMenuViewPresenter.SaveEditorButton.Click -= new System.Action(SaveButton_Click);
            _mainMenuViewPresenter.QuitEditorButton.Click -= new System.Action(QuitButton_Click);
        }

        public void ShowView()
        {
            _viewPresenter.Show();
        }

        public void HideView()
        {
            _viewPresenter.Hide();
        }

        public void SaveButton_Click()
        {
            // The save panel reads CurrentMap in ShowView, so it must be set first.
            _saveMenuController.CurrentMap = _currentMap;
            _saveMenuController.ShowView();
        }

        private void QuitButton_Click()
        {
            DialogueBoxViewPresenter box = DialogueBox.Show("QUIT", "Do you really want to quit?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
            box.Accept += new DialogueBoxViewPresenter.DialogueButtonEvent(Quit);
        }

        private void Quit()
        {
            // Clearing the id makes the next visit to the editor start a new map.
            MAP_TO_EDIT_ID = string.Empty;
            Time.timeScale = 1f;

            Prinelix.Events.EventManager.RaiseEvent(new Prinelix.Events.FreezeMainMenuEvent(true));
            
            Game.State = GameState.Quit;

            // The scene load waits until the fade has finished.
            Singleton<MainMenuController>.Instance.FadeOut(() =>
            {
                SceneManager.LoadScene(0); //quit to main menu
            });
        }
    }
}
