/*
 * Runs the map editor's save panel. The view presenter toggles the panel and holds its inputs,
 * buttons and preview slot template. The controller fills the inputs from CurrentMap and lists
 * preview images. On save it checks the name and description, asks before overwriting a map with
 * the same id, then writes the heightmap, objects and metadata into the map and saves it. After
 * each save attempt it raises Save and hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Steamworks;
using Smooth.Slinq;
using Prinelix.Terrain;
using Prinelix.Utilities;
using System.Linq;
using LE_LevelEditor;
using Prinelix.Serialization.Json;
using System.Collections.Generic;
using LE_LevelEditor.Core;

namespace Prinelix.UI
{
    /// <summary>
    /// Unity adds a MapEditorSaveController alongside this presenter. Show and Hide act only when
    /// the panel's active state changes, so base is reached once per change.
    /// </summary>
    [RequireComponent(typeof(MapEditorSaveController))]
    public class MapEditorSaveViewPresenter : ViewPresenter
    {
        [SerializeField]
        private GameObject _savePanel;

        public Texture2D DefaultPreviewImage;
        public GameObject PreviewImageSlotPrefab;
        public GameObject PreviewImageSlotContainer;
        public InputFieldViewPresenter NameInputField;
        public InputFieldViewPresenter DescriptionInputField;
        public ButtonViewPresenter SaveButton;
        public ButtonViewPresenter BackButton;

        public override void Show()
        {
            if (!_savePanel.activeSelf)
            {
                _savePanel.SetActive(true);
                base.Show();
            }
        }

        public override void Hide()
        {
            if (_savePanel.activeSelf)
            {
                _savePanel.SetActive(false);
                base.Hide();
            }
        }
    }

    public class MapEditorSaveController : MonoBehaviour
    {
        private MapEditorSaveViewPresenter _viewPresenter;

        private Map _currentMap;
        private PreviewSlot _currentPreviewSlot;

        /// <summary>
        /// MapEditorController assigns its own map here, so SaveMap writes into that same object.
        /// </summary>
        public Map CurrentMap
        {
            get { return _currentMap; }
            set { _currentMap = value; }
        }

        public event EventHandler Save;

        protected virtual void OnSave()
        {
            // Copying the handler to a local before the null test keeps the call from using a
            // handler list emptied between the test and the call.
            var handler = Save;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void Awake()
        {
            _viewPresenter = GetComponent<MapEditorSaveViewPresenter>();
            _viewPresenter.SaveButton.Click += new System.Action(SaveButton_Clicked);
            _viewPresenter.BackButton.Click += new System.Action(BackButton_Clicked);
            _viewPresenter.NameInputField.ValueChanged += new System.Action<string>(NameInputField_Changed);

            // The panel starts hidden until ShowView is called.
            HideView();
        }

        public void ShowView()
        {
            // The fields are refilled from the map on every show, replacing any text left from an
            // earlier showing.
            _viewPresenter.NameInputField.Text = _currentMap.EditorData.Name;
            _viewPresenter.DescriptionInputField.Text = _currentMap.EditorData.Description;
            UpdatePreviewImages();

            _viewPresenter.Show();
        }

        public void HideView()
        {
            _viewPresenter.Hide();
        }

        private void UpdatePreviewImages()
        {
            // Clearing the selection means saving keeps the map's own preview, or the default
            // image if it has none, unless a slot is clicked again.
            _currentPreviewSlot = null;

            BravaNia.DestroyAllChildren(_viewPresenter.PreviewImageSlotContainer.transform);

            List<Texture2D> previewImages = new List<Texture2D>();

            // The first slot is the map's own preview, or the default image when it has none; the
            // editor screenshots follow.
            if (_currentMap.EditorData.LargePreviewImage)
            {
                previewImages.Add(_currentMap.EditorData.LargePreviewImage);
            }
            else
            {
                previewImages.Add(_viewPresenter.DefaultPreviewImage);
            }

            previewImages.AddRange(LE_LevelEditorMain.Instance.MapScreenshots);

            foreach (var tex in previewImages)
            {
                // Clamp keeps the image from repeating at its borders when drawn.
                tex.wrapMode = TextureWrapMode.Clamp;

                GameObject slot = Instantiate(_viewPresenter.PreviewImageSlotPrefab);
                slot.transform.SetParent(_viewPresenter.PreviewImageSlotContainer.transform, false);

                PreviewSlot previewSlot = slot.GetComponent<PreviewSlot>();

                // The sprite covers the whole texture, with its pivot at the centre.
                Sprite sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f));

                previewSlot.PreviewImage.Sprite = sprite;
                previewSlot.Click += PreviewImage_Clicked;
            }
        }

        private void SaveButton_Clicked()
        {
            // The name is checked before the description, so only one warning shows at a time.
            if (string.IsNullOrEmpty(_viewPresenter.NameInputField.Text))
            {
                DialogueBox.Show("SORRY", "Please enter a name for your map!", DialogueButton.Ok, DialogueIcon.Warning, DialogueType.Base);
            }
            else if (string.IsNullOrEmpty(_viewPresenter.DescriptionInputField.Text))
            {
                DialogueBox.Show("SORRY", "Please enter a short description of your map!", DialogueButton.Ok, DialogueIcon.Warning, DialogueType.Base);
            }
            else
            {
                // A map already in MapList with the same id needs a yes before SaveMap runs;
                // declining saves nothing.
                Map overwritable = Maps.MapList.FirstOrDefault(map => map.EditorData.Id == _currentMap.EditorData.Id);

                if (overwritable != null) //overwriting files
                {
                    DialogueBoxViewPresenter box = DialogueBox.Show("SAVE", "Do you want to save over the existing map?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
                    box.Accept += new DialogueBoxViewPresenter.DialogueButtonEvent(SaveMap);
                }
                else
                {
                    SaveMap();
                }
            }
        }

        private void BackButton_Clicked()
        {
            HideView();
        }

        private void PreviewImage_Clicked(object sender, PointerEventData pointerEventData)
        {
            PreviewSlot button = (PreviewSlot)sender;
            _currentPreviewSlot = button;
        }
        
        private void NameInputField_Changed(string value)
        {
            // Names are therefore stored in upper case.
            _viewPresenter.NameInputField.Text = value.ToUpper();
        }
        
        private void SaveMap()
        {
            // Takes a 513 by 513 block of normalized heights from the editor terrain, starting at
            // the corner.
            _currentMap.HeightmapData = LE_ZoneTileGenerator.Instance.terrain.terrainData.GetHeights(0, 0, 513, 513);
            JObject objects = new JObject();
            int index = 0;
            
            // Inactive objects are included. Each becomes a JSON object holding its prefab id and
            // its serialized transform, keyed by the transform's type name.
            LE_LevelEditorMain.Instance.ObjectDumpContainer.GetComponentsInChildren<LE_Object>(true).Slinq().ForEach(le =>
            {
                JObject jsonObject = new JObject();

                jsonObject.AddField("_E", "_");
                jsonObject.AddField("prefab", le.PrefabId);

                JObject serializedTransform = JSerializer.Serialize(le.transform);
                jsonObject.AddField(le.transform.GetType().Name, serializedTransform);

                // The running index prefix keeps keys unique when names repeat: two objects named
                // Rock become [0]Rock and [1]Rock.
                objects.AddField("[" + index++ + "]" + le.name, jsonObject);
            });

            _currentMap.ObjectData = objects;

            _currentMap.EditorData.Author = SteamFriends.GetPersonaName();
            _currentMap.EditorData.Name = _viewPresenter.NameInputField.Text.Trim();
            _currentMap.EditorData.Description = _viewPresenter.DescriptionInputField.Text.Trim();

            // Each save raises the version by one and stamps the local short date.
            _currentMap.EditorData.VersionNumber++;
            _currentMap.EditorData.DateEdited = DateTime.Now.ToShortDateString();

            // If no slot was clicked, the map's own preview is kept, or the default image is saved
            // if it has none.
            Texture2D texture = _currentPreviewSlot ? _currentPreviewSlot.PreviewImage.Sprite.texture : (_currentMap.EditorData.LargePreviewImage ? _currentMap.EditorData.LargePreviewImage : _viewPresenter.DefaultPreviewImage);
            // EncodeToPNG needs a readable texture.
            byte[] bytes = texture.EncodeToPNG();

            _currentMap.EditorData.LargePreviewImageBytes = bytes;

            // A failed save shows an error box but still falls through to OnSave and HideView, so
            // the title updates and the panel closes either way.
            try
            {
                Maps.SaveMap(_currentMap, Maps.MAPS_FOLDER_PATH);
            }
            catch (Exception e)
            {
                DialogueBox.Show("ERROR", "There was an error saving the map:\n" + e.Message, DialogueButton.Ok, DialogueIcon.None, DialogueType.Base);
                Debug.LogError("SaveMap:: Error saving map: " + e.Message);
            }

            OnSave();

            HideView();
        }
    }
}
