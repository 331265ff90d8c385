// Level 3, the map editor.
using LE_LevelEditor;
using LE_LevelEditor.Core;
using Prinelix.Serialization;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class EditorLevel
    {
        /// <summary>
        /// Builds the camera, the event system, the systems, the console and the menu canvas first.
        /// The level editor and the save dialogue come before the map editor, whose controller
        /// receives the save controller.
        /// </summary>
        public static void Build()
        {
            Rigs.MainCamera();
            Widgets.EventSystem();
            Rigs.Systems();
            Rigs.Console();
            Menus.Canvas();
            LevelEditor();
            MapEditorSaveController save = SaveMenu();

            GameObject go = Scene.Create("MapEditor");
            // The editor canvas is created inactive.
            GameObject canvas = Widgets.Panel(go, "MapEditorCanvas", active: false);
            Scene.Add<MapEditorViewPresenter>(go, "_mapEditorCanvas", canvas, "MapTitleText", Widgets.TextAdapter(canvas, "MapTitleText"));
            // The controller is read from the same object after the presenter is added, and then
            // given the save dialogue's controller.
            Scene.Wire(go.GetComponent<MapEditorController>(), "_saveMenuController", save);
            // The object is activated only after all its fields are wired.
            go.SetActive(true);
        }

        // The level editor asset's stand-in: the container of placed objects, the object references (the world's prefabs
        // of Prefabs/Prefabs, which carry an LE_Object) and the one zone tile, a 513x513 terrain.
        static void LevelEditor()
        {
            GameObject go = Scene.Create("LevelEditor");
            LE_LevelEditorMain main = Scene.Add<LE_LevelEditorMain>(go, "_objectDumpContainer", Scene.Child(go, "ObjectDumpContainer").transform);
            // Only references whose GameObject carries an LE_Object are added; all others are
            // skipped.
            foreach (PrefabReference reference in Prefabs.PrefabReferences)
                if (reference.GameObject.GetComponent<LE_Object>()) main.MapObjectReferences.Add(reference.GameObject.GetComponent<LE_Object>());
            GameObject tile = Scene.Child(go, "ZoneTile");
            Terrain terrain = tile.AddComponent<Terrain>();
            // 513 is 512 + 1, since Unity terrain heightmap resolutions are a power of two plus
            // one.
            terrain.terrainData = new TerrainData { heightmapResolution = 513 };
            Scene.Add<LE_ZoneTileGenerator>(tile, "terrain", terrain);
            go.SetActive(true);
        }

        // The save dialogue: name and description fields, the preview pictures to choose from, Save and Back.
        static MapEditorSaveController SaveMenu()
        {
            // The slot is a separate prefab, a button with a preview image, passed as the template
            // for preview slots.
            GameObject slot = Engine.CreatePrefab("PreviewSlot");
            slot.AddComponent<Button>();
            Image image = Widgets.Image(slot, "PreviewImage");
            Scene.Add<PreviewSlot>(slot, "PreviewImage", image.gameObject.AddComponent<ImageViewAdapter>());

            GameObject go = Scene.Create("MapEditorSave");
            GameObject panel = Widgets.Panel(go, "SavePanel");
            Widgets.Text(panel, "SaveTitle", "SAVE MAP");
            // The name and description fields and both buttons are built as children of the save
            // panel. The default preview is a blank 1 x 1 texture.
            Scene.Add<MapEditorSaveViewPresenter>(go,
                "_savePanel", panel,
                "DefaultPreviewImage", new Texture2D(1, 1),
                "PreviewImageSlotPrefab", slot,
                "PreviewImageSlotContainer", Widgets.Panel(panel, "PreviewImages"),
                "NameInputField", Widgets.InputField(panel, "NameInputField").gameObject.AddComponent<InputFieldViewPresenter>(),
                "DescriptionInputField", Widgets.InputField(panel, "DescriptionInputField").gameObject.AddComponent<InputFieldViewPresenter>(),
                "SaveButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "SaveButton", "SAVE"),
                "BackButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(panel, "BackButton", "BACK"));
            go.SetActive(true);
            // The controller is read from the dialogue object only after it is activated, and
            // returned to Build.
            return go.GetComponent<MapEditorSaveController>();
        }
    }
}
