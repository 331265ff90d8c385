/*
 * Exercises saving, listing, editing and deleting maps, both through the menus with scripted
 * clicks and typing and through the save and load calls on Maps. NewMap builds an in-memory map
 * with one raised height cell, a 1 by 1 preview and object data, and Folder gives the folder a
 * saved map lands in under MAPS_FOLDER_PATH. Start empties that folder so each test sees only the
 * maps it saves itself, and FindObjectText reads a UI label by object name to check what the menus
 * show.
 */
using System.IO;
using System.Linq;
using LE_LevelEditor;
using LE_LevelEditor.Core;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Prinelix.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EditorTests
    {
        // Maps' folder is fixed at its first use, so each test empties it.
        static void Start()
        {
            Play.Start();
            if (Directory.Exists(Maps.MAPS_FOLDER_PATH)) Directory.Delete(Maps.MAPS_FOLDER_PATH, true);
        }

        static Map NewMap(string name, float height)
        {
            // 513 by 513 heights, all zero except the cell at [10, 20] set below.
            var map = new Map { HeightmapData = new float[513, 513], ObjectData = new JObject() };
            map.EditorData.Name = name;
            map.EditorData.LargePreviewImageBytes = new Texture2D(1, 1).EncodeToPNG();
            map.HeightmapData[10, 20] = height;
            return map;
        }

        static string Folder(Map map)
        {
            // The map's Id prefixed with MAP_, under the maps folder, with a trailing slash so
            // file names can be appended.
            return Maps.MAPS_FOLDER_PATH + "MAP_" + map.EditorData.Id + "/";
        }

        [Fact]
        public void A_new_map_is_saved_in_the_editor_and_listed_after_quitting()
        {
            Start();
            Play.Do("click MapEditorButton", "click CreateButton", "wait 3");
            Assert.Equal(GameState.MapEditor, Game.State);
            Assert.NotNull(Object.FindObjectOfType<MapEditorController>());

            // Saves the new map as my island with description Palms, then quits to the main menu
            // and confirms.
            Play.Do("press PauseMenu", "click SaveEditorButton", "click NameInputField", "type my island",
                "click DescriptionInputField", "type Palms", "click SaveButton", "click QuitEditorButton", "click YES", "wait 3");
            Assert.Equal(GameState.MAIN_MENU, Game.State);
            Assert.Null(Object.FindObjectOfType<MapEditorController>());

            Play.Do("click MapEditorButton", "click EditMapsTabButton");
            Assert.Equal("Description: Palms", FindObjectText("Description"));
            // The single listed map's folder holds exactly three files matching MAP_*.map.
            Assert.Equal(3, Directory.GetFiles(Folder(Maps.MapList.Single()), "MAP_*.map").Length);
        }

        [Fact]
        public void A_saved_map_dropped_onto_a_world_slot_is_saved_with_the_world_once()
        {
            // Starts with the world as well; Start is not called here, so this test does not empty
            // the maps folder.
            Play.Start(world: true);
            Map map = NewMap("REEF", 0.5f);
            Maps.SaveMap(map, Maps.MAPS_FOLDER_PATH);
            // Dropping the map on the first slot and saving copies its folder under the world's
            // 0_0 folder.
            Play.Do("click MyGameButton", "wait 2", "drag REEF onto MapSlot(Clone)#1", "click SAVE", "wait 1");
            Assert.True(Directory.Exists(World.WORLD_FOLDER_PATH + "0_0/MAP_" + map.EditorData.Id));

            Play.Do("drag REEF onto MapSlot(Clone)#2");
            // The same map on a second slot is refused with a single SORRY dialogue.
            Assert.Equal("SORRY", Object.FindObjectsOfType<DialogueBoxViewPresenter>().Single().Title.Text);
        }

        [Fact]
        public void A_map_chosen_in_the_edit_tab_is_edited_saved_over_and_deleted()
        {
            Start();
            Map map = NewMap("OLD", 0.5f);
            Maps.SaveMap(map, Maps.MAPS_FOLDER_PATH);
            Play.Do("click MapEditorButton", "click EditMapsTabButton", "click OLD", "click EditButton", "wait 3");
            // GetHeights takes x then y and returns [y, x], so x 20, y 10 reads the map's [10, 20]
            // cell; three decimals allow for stored heights losing precision.
            Assert.Equal(0.5f, LE_LevelEditor.LE_ZoneTileGenerator.Instance.terrain.terrainData.GetHeights(20, 10, 1, 1)[0, 0], 3);

            Play.Do("press PauseMenu", "click SaveEditorButton", "click SaveButton", "click YES", "click QuitEditorButton", "click YES", "wait 3",
                "click MapEditorButton", "click EditMapsTabButton");
            // After saving over, the edit tab shows version 1.0.
            Assert.Equal("1.0", FindObjectText("MapVersionText"));

            // NO keeps the folder; YES deletes it and the tab falls back to its empty title.
            Play.Do("click DeleteButton", "click NO");
            Assert.True(Directory.Exists(Folder(map)));
            Play.Do("click DeleteButton", "click YES");
            Assert.False(Directory.Exists(Folder(map)));
            Assert.Equal("SELECT AN AVAILABLE MAP", FindObjectText("MapTitleText"));
        }

        [Fact]
        public void A_maps_rock_and_palm_load_into_the_editor_and_are_saved_over_with_it()
        {
            Start();
            Map map = NewMap("ROCKS", 0f);
            // Objects are keyed by index and name, each naming its prefab.
            map.ObjectData = new JObject("{\"[0]Rock\":{\"prefab\":\"ROCK\"},\"[1]Palm\":{\"prefab\":\"PALM_TREE\"}}");
            Maps.SaveMap(map, Maps.MAPS_FOLDER_PATH);
            Play.Do("click MapEditorButton", "click EditMapsTabButton", "click ROCKS", "click EditButton", "wait 3");
            // Both load into the editor in key order, and saving over keeps that order in the
            // object data.
            Assert.Equal(new[] { "ROCK", "PALM_TREE" }, LE_LevelEditorMain.Instance.ObjectDumpContainer.GetComponentsInChildren<LE_Object>().Select(o => o.PrefabId));

            Play.Do("press PauseMenu", "click SaveEditorButton", "click SaveButton", "click YES");
            Map saved = Maps.LoadMap(Folder(map), "MAP_" + map.EditorData.Id);
            Assert.Equal(new[] { "ROCK", "PALM_TREE" }, saved.ObjectData.Children.Select(o => o.GetField("prefab").GetValue<string>()));
        }

        [Fact]
        public void The_save_dialogue_refuses_an_empty_name_and_description()
        {
            Start();
            // type with nothing after it leaves the field empty.
            Play.Do("click MapEditorButton", "click CreateButton", "wait 3", "press PauseMenu", "click SaveEditorButton",
                "click NameInputField", "type ", "click SaveButton");
            Assert.Equal("Please enter a name for your map!", FindObjectText("Message"));
            Play.Do("click OK", "click NameInputField", "type x", "click DescriptionInputField", "type ", "click SaveButton");
            Assert.Equal("Please enter a short description of your map!", FindObjectText("Message"));
            // Neither refusal writes anything, as the maps folder is never created.
            Assert.False(Directory.Exists(Maps.MAPS_FOLDER_PATH));
        }

        [Fact]
        public void A_saved_map_loads_back_with_its_heights_clamped_and_truncated()
        {
            Start();
            Map map = NewMap("ROUND TRIP", 0.5f);
            map.HeightmapData[0, 0] = 1.5f;
            map.HeightmapData[0, 1] = -1f;
            map.ObjectData.AddField("[0]Rock", new JObject("{\"prefab\":\"rock\"}"));
            Maps.SaveMap(map, Maps.MAPS_FOLDER_PATH);

            Map loaded = Maps.LoadMap(Folder(map), "MAP_" + map.EditorData.Id);
            // 0.5 is stored as 0.5 × 65535 = 32767.5, truncated to 32767, so it reads back as
            // 32767 / 65535.
            Assert.Equal(32767 / 65535f, loaded.HeightmapData[10, 20]);
            // 1.5 is clamped to 1 and -1 to 0.
            Assert.Equal(1f, loaded.HeightmapData[0, 0]);
            Assert.Equal(0f, loaded.HeightmapData[0, 1]);
            Assert.Equal("ROUND TRIP", loaded.EditorData.Name);
            Assert.Equal(1, loaded.EditorData.LargePreviewImage.width);
            // The object data keeps the lower-case prefab name as written.
            Assert.Equal("rock", loaded.ObjectData.GetField("[0]Rock").GetField("prefab").GetValue<string>());
        }

        [Fact]
        public void A_map_folder_missing_a_file_fails_and_the_others_still_load()
        {
            Start();
            Map good = NewMap("GOOD", 0f), bad = NewMap("BAD", 0f);
            Maps.SaveMap(good, Maps.MAPS_FOLDER_PATH);
            Maps.SaveMap(bad, Maps.MAPS_FOLDER_PATH);
            // Removes the bad map's object file so its folder is incomplete.
            File.Delete(Folder(bad) + "MAP_" + bad.EditorData.Id + "_OBJECT.map");

            LoadingResult result = Maps.LoadLocalMaps();
            // Loading reports failure with a message, yet the whole map is still listed, and
            // alone.
            Assert.False(result.Succeeded);
            Assert.Contains("Not all files were found", result.Message);
            Assert.Equal("GOOD", Maps.MapList.Single().EditorData.Name);
        }

        static string FindObjectText(string name)
        {
            // The last Text whose object has that name; Last throws if none exists.
            return Object.FindObjectsOfType<UnityEngine.UI.Text>().Last(t => t.gameObject.name == name).text;
        }
    }
}
