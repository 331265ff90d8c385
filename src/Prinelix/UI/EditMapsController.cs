/*
 * Drives a map-browsing panel: when shown it reloads the map list through Maps, builds one
 * MapEntry row per map under the presenter's container, and fills a detail preview with the first
 * map. Clicking a row looks its Map up in _mapEntries and makes it _currentMap, the shared state
 * that both the Edit and Delete buttons act on. Edit hands the map's Id to MapEditorController,
 * locks the cursor and fades the main menu out before a level load; Delete asks for confirmation,
 * removes the map and reloads the list. Awake must run before ShowView because it resolves the
 * presenter every other method uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Terrain;
using Prinelix.Utilities;

using Prinelix.Events;

namespace Prinelix.UI
{
    public class EditMapsController : MonoBehaviour
    {
        private EditMapsViewPresenter _viewPresenter;
        /// <summary>
        /// The map shown in the preview and targeted by Edit and Delete; null when the list is
        /// empty or a clicked row was not found in _mapEntries.
        /// </summary>
        private Map _currentMap;

        /// <summary>
        /// Maps each instantiated row component back to its Map, so MapEntry_Click can resolve the
        /// sender without the row holding the Map itself.
        /// </summary>
        private Dictionary<MapEntry, Map> _mapEntries = new Dictionary<MapEntry, Map>();
        
        /// <summary>
        /// Button handlers are wired here, once per component lifetime, so ShowView can run many
        /// times without adding duplicate subscriptions.
        /// </summary>
        private void Awake()
        {
            _viewPresenter = GetComponent<EditMapsViewPresenter>();

            _viewPresenter.EditButton.Click += EditButton_Click;
            _viewPresenter.DeleteButton.Click += DeleteButton_Click;
        }

        private void LoadMaps()
        {
            Maps.LoadLocalMaps();
            UpdateMapEntries(Maps.MapList);
            // FirstOrDefault yields null for an empty list, which UpdateMapPreview turns into the
            // placeholder text.
            UpdateMapPreview(Maps.MapList.FirstOrDefault());
        }

        public void ShowView()
        {
            LoadMaps();

            _viewPresenter.Show();
        }

        public void HideView()
        {
            _viewPresenter.Hide();
        }

        public void UpdateMapEntries(IEnumerable<Map> data)
        {
            // Old row objects are destroyed first so repeated ShowView calls don't stack duplicate
            // rows in the container.
            BravaNia.DestroyAllChildren(_viewPresenter.MapEntryContainerGameObject.transform);

            foreach (Map map in data)
            {
                GameObject go = Instantiate(_viewPresenter.MapEntryPrefab);
                MapEntry entry = go.GetComponent<MapEntry>();
                // With worldPositionStays false the prefab keeps its local layout values instead
                // of its world position, so the container decides where it sits.
                entry.transform.SetParent(_viewPresenter.MapEntryContainerGameObject.transform, false);

                entry.Click += MapEntry_Click;
                _mapEntries.Add(entry, map);

                UpdateMapEntry(entry, map);
            }
        }
        
        private void UpdateMapEntry(MapEntry entry, Map data)
        {
            entry.Name.Text = data.EditorData.Name;
            entry.Author.Text = "Author: " + data.EditorData.Author;
            entry.Description.Text = "Description: " + data.EditorData.Description;

            entry.SmallImagePreview.RawImage.texture = data.EditorData.SmallPreviewImage;
        }

        private void UpdateMapPreview(Map map)
        {
            _currentMap = map;

            if (_currentMap != null)
            {
                _viewPresenter.MapTitleText.Text = _currentMap.EditorData.Name;
                _viewPresenter.MapAuthorText.Text = _currentMap.EditorData.Author;
                _viewPresenter.MapDescriptionText.Text = _currentMap.EditorData.Description;
                // F1 formats with one decimal place, e.g. a version of 2 shows as "2.0".
                _viewPresenter.MapVersionText.Text = _currentMap.EditorData.VersionNumber.ToString("F1");
                _viewPresenter.MapDateCreatedText.Text = _currentMap.EditorData.DateCreated;
                _viewPresenter.MapLastEditedText.Text = _currentMap.EditorData.DateEdited;

                _viewPresenter.MapLargePreviewTexture.RawImage.texture = _currentMap.EditorData.LargePreviewImage;
            }
            else
            {
                _viewPresenter.MapTitleText.Text = "SELECT AN AVAILABLE MAP";
                _viewPresenter.MapAuthorText.Text = "--";
                _viewPresenter.MapDescriptionText.Text = "--";
                _viewPresenter.MapVersionText.Text = "--";
                _viewPresenter.MapDateCreatedText.Text = "--";
                _viewPresenter.MapLastEditedText.Text = "--";
            }
        }

        public void MapEntry_Click(object sender)
        {
            // The sender must be a MapEntry; any other type makes this cast throw.
            MapEntry entry = (MapEntry)sender;
            Map map;

            // If the sender is not a key, TryGetValue sets map to null and the preview falls back
            // to the placeholder.
            _mapEntries.TryGetValue(entry, out map);
            UpdateMapPreview(map);
        }

        /// <summary>
        /// Requires _currentMap to be set. With no maps it is null and the click is ignored.
        /// </summary>
        public void EditButton_Click()
        {
            if (_currentMap == null)
                return;
            // The selection is handed over through this static field, written before the fade and
            // level load begin.
            MapEditorController.MAP_TO_EDIT_ID = _currentMap.EditorData.Id;

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
            Game.State = GameState.MapEditor;
            // LoadLevel is handed to FadeOut as a callback instead of being called directly, so
            // the level switch waits on the fade.
            Singleton<MainMenuController>.Instance.FadeOut(() => Singleton<MainMenuController>.Instance.LoadLevel(3, ""));
        }

        public void DeleteButton_Click()
        {
            if (_currentMap == null)
                return;
            DialogueBoxViewPresenter db = DialogueBox.Show("DELETE MAP", "Are you sure you want to delete the map '" + _currentMap.EditorData.Name + "'?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
            // The handler reads _currentMap when Yes is accepted, not when the box opens, so it
            // deletes whichever map is current then; LoadMaps afterwards rebuilds the rows and
            // selects the first remaining map.
            db.Accept += () =>
            {
                Maps.DeleteMap(_currentMap);
                LoadMaps();
            };
        }
    }
}
