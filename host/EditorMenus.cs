// The map editor menu of the menu canvas: its Create tab (a new island) and its Edit tab (the saved maps, a preview, Edit and Delete).
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the map editor menu under the given canvas: a hidden outer panel holding a tab row
    /// and two hidden tab panels, one for creating a map and one for the saved maps. Build adds
    /// each view presenter with its widgets given as name/value pairs. It then reads the
    /// controllers back from those same objects and wires them into the top controller, which it
    /// returns. MapEntryPrefab makes the list row that both this menu and My Game copy.
    /// </summary>
    public static class EditorMenus
    {
        public static MapEditorMenuController Build(GameObject canvas)
        {
            GameObject go = Scene.Child(canvas, "MapEditorMenu");
            GameObject panel = Widgets.Panel(go, "MapEditorMenuPanel", active: false);
            GameObject tabs = Widgets.Panel(panel, "Tabs");

            GameObject createPanel = Widgets.Panel(panel, "CreateMapPanel", active: false);
            // CreateMapController sits on its own child of go but is handed createPanel, which
            // lives inside the menu panel, so the controller object and the panel it drives are
            // separate objects.
            CreateMapController create = Scene.Add<CreateMapController>(Scene.Child(go, "CreateMap"),
                "_createMapPanel", createPanel,
                "_createButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(createPanel, "CreateButton", "CREATE NEW MAP"));

            GameObject editPanel = Widgets.Panel(panel, "EditMapsPanel", active: false);
            GameObject edit = Scene.Child(go, "EditMaps");
            // Only the view presenter is added here; the EditMapsController wired at the end is
            // read back from this same object with GetComponent, so it has to be on edit once this
            // call returns, or GetComponent gives null.
            Scene.Add<EditMapsViewPresenter>(edit,
                "_mapEditorPanel", editPanel,
                "MapEntryContainerGameObject", Widgets.Panel(editPanel, "MapEntries"),
                "MapLargePreviewTexture", Scene.Child(editPanel, "MapLargePreview").AddComponent<TextureViewPresenter>(),
                "MapTitleText", Widgets.TextAdapter(editPanel, "MapTitleText"),
                "MapDescriptionText", Widgets.TextAdapter(editPanel, "MapDescriptionText"),
                "MapAuthorText", Widgets.TextAdapter(editPanel, "MapAuthorText"),
                "MapVersionText", Widgets.TextAdapter(editPanel, "MapVersionText"),
                "MapDateCreatedText", Widgets.TextAdapter(editPanel, "MapDateCreatedText"),
                "MapLastEditedText", Widgets.TextAdapter(editPanel, "MapLastEditedText"),
                "EditButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(editPanel, "EditButton", "EDIT"),
                "DeleteButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(editPanel, "DeleteButton", "DELETE"),
                "MapEntryPrefab", MapEntryPrefab());

            Scene.Add<MapEditorMenuViewPresenter>(go,
                "_mapEditorMenuPanel", panel,
                "CreateMapTabButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(tabs, "CreateMapTabButton", "CREATE"),
                "EditMapsTabButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(tabs, "EditMapsTabButton", "EDIT MAPS"),
                "BackTabButton", Widgets.ButtonPresenter<TextButtonViewPresenter>(tabs, "BackTabButton", "BACK"));
            // MapEditorMenuController is looked up on go, not added, after its view presenter; the
            // value Scene.Wire returns is the controller Build hands back to Menus.Canvas.
            return Scene.Wire(go.GetComponent<MapEditorMenuController>(),
                "_createMapController", create,
                "_editMapsController", edit.GetComponent<EditMapsController>());
        }

        // A row of a map list: the map's name, author, description and small preview; a click selects it.
        public static GameObject MapEntryPrefab()
        {
            // The Button added first is the row's click target, and every MapEntry field below
            // points at a child of this same root, so each copy carries its own texts and preview.
            GameObject go = Engine.CreatePrefab("MapEntry");
            go.AddComponent<Button>();
            Scene.Add<MapEntry>(go,
                "Name", Widgets.TextAdapter(go, "Name"),
                "Author", Widgets.TextAdapter(go, "Author"),
                "Description", Widgets.TextAdapter(go, "Description"),
                "SmallImagePreview", Scene.Child(go, "SmallImagePreview").AddComponent<TextureViewPresenter>());
            return go;
        }
    }
}
