/*
 * Checks how the 25-zone world is generated, streamed around the player, saved and restored.
 * NewGame can first swap a custom map into world slot [2, 2] and save the world, then loads the
 * game level. Started re-reads the player and StrandedWorld after every level load and must run
 * before MoveTo. MoveTo teleports the player along z = −60 and waits 0.7 s so zone streaming can
 * react. Layout turns a zone's saved objects into one string, so tests can compare whole layouts.
 */
using System.IO;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WorldTests
    {
        /// <summary>
        /// Set by Started and tied to the level loaded at that moment; a new load makes them stale
        /// until Started runs again.
        /// </summary>
        StrandedWorld _world;
        Transform _player;

        // The world from My Game's calls, then level 2 as the intro hands over to it.
        void NewGame(Map custom = null)
        {
            Play.Start(world: true);
            // Only a custom map touches the saved world; the custom-map test restores the slot
            // itself.
            if (custom != null)
            {
                World.LoadWorld();
                World.ReplaceMap(World.MapList[2, 2], custom);
                World.SaveWorld();
            }
            global::Game.State = GameState.NewGame;
            MainMenuController.Instance.LoadLevel(Host.Levels.Game);
            Started();
            // x = 60 lies inside the centre zone, where the other tests expect to start.
            MoveTo(60f);
        }

        void Started()
        {
            Engine.Step(1);
            _player = GameObject.FindGameObjectWithTag("Player").transform;
            _world = StrandedWorld.Instance;
        }

        void MoveTo(float x)
        {
            _player.position = new Vector3(x, 0.2f, -60f);
            Play.Do("wait 0.7");
        }

        string Layout(Zone zone)
        {
            // Prefab id followed by position, joined in child order, so layouts are equal only
            // when the same prefabs stand at the same places in the same order.
            return string.Join(";", zone.SaveContainer.GetComponentsInChildren<SaveablePrefab>().Select(o => o.PrefabId + o.transform.position));
        }

        [Fact]
        public void A_new_game_starts_in_the_centre_zone_and_streams_the_zones_as_the_player_crosses_a_border()
        {
            NewGame();
            // Zone index is column × 5 + row: [2, 2] gives 12, and [3, 2] gives 17, which the name
            // check below confirms.
            Zone start = _world.Zones[12], east = _world.Zones[17];
            Assert.Equal(25, _world.Zones.Length);
            Assert.Equal(World.MapList[3, 2].EditorData.Name, east.ZoneName);
            Assert.Same(start, _world.CurrentZone);
            Assert.Equal(Zone.BiomeType.ISLAND_SMALL, _world.CurrentBiome);
            Assert.True(start.Loaded && start.WaveOverlay.enabled);
            // The generated objects stand on the ground of the zone's heights.
            var objects = start.SaveContainer.GetComponentsInChildren<SaveablePrefab>();
            Assert.NotEmpty(objects);
            foreach (SaveablePrefab o in objects)
            {
                Vector3 p = o.transform.position - start.Terrain.transform.position;
                // Positions are scaled by the terrain's 500-unit size into 0–1 samples, heights
                // are offset by −100, and the result must match to 2 decimal places.
                Assert.Equal(start.TerrainData.GetInterpolatedHeight(p.x / 500f, p.z / 500f) - 100f, o.transform.position.y, 2);
            }
            // FollowSpawn has scattered its pooled scenery on the cells around the start.
            Transform[] scenery = FollowSpawn.Instance.GetComponentsInChildren<MeshRenderer>().Select(r => r.transform).ToArray();
            Assert.NotEmpty(scenery);
            // All scenery stays within 30 units of the start point (60, −60) on both axes.
            Assert.All(scenery, s => Assert.True(Mathf.Abs(s.position.x - 60f) <= 30f && Mathf.Abs(s.position.z + 60f) <= 30f));

            int changes = 0;
            _world.ZoneChanged += zone => changes++;
            MoveTo(600f);

            Assert.Same(east, _world.CurrentZone);
            Assert.True(changes > 0 && east.Loaded && !start.Loaded);
            Assert.Empty(start.SaveContainer.GetComponentsInChildren<SaveablePrefab>());
            var saved = _world.Save().GetField("Zones").Children[12].GetField("Objects").Children.Select(o => o.GetField("prefab").GetValue<string>()).ToList();
            // Every prefab id seen before leaving must appear in the zone's save at least as often
            // as it was counted.
            Assert.All(objects.GroupBy(o => o.PrefabId), g => Assert.True(saved.Count(id => id == g.Key) >= g.Count()));
        }

        [Fact]
        public void A_zone_is_entered_within_250_generated_within_249_and_unloaded_beyond_280_then_reloaded_from_its_save()
        {
            NewGame();
            Zone start = _world.Zones[12], east = _world.Zones[17];
            _world.Save();
            string layout = Layout(start);

            // At 249.5 the player is still in the centre zone. At 250.5 east is current but not
            // yet loaded, and at 251.5 it is loaded. The start zone stays loaded at 279.5 and
            // unloads at 280.5.
            MoveTo(249.5f);
            Assert.Same(start, _world.CurrentZone);
            MoveTo(250.5f);
            Assert.Same(east, _world.CurrentZone);
            Assert.False(east.Loaded);
            MoveTo(251.5f);
            Assert.True(east.Loaded);
            MoveTo(279.5f);
            Assert.True(start.Loaded);
            MoveTo(280.5f);
            Assert.False(start.Loaded);

            MoveTo(60f);
            Assert.True(start.Loaded && !east.Loaded);
            // The layout after reloading from the save equals the one taken before the zone was
            // left.
            Assert.Equal(layout, Layout(start));
        }

        [Fact]
        public void The_same_seed_puts_the_same_objects_in_the_same_places()
        {
            NewGame();
            Zone zone = _world.CurrentZone;
            string layout = Layout(zone);

            foreach (Transform child in zone.SaveContainer.Cast<Transform>().ToArray()) Object.DestroyImmediate(child.gameObject);
            // Regenerating the emptied zone with index 12 under the same seed must rebuild the
            // identical layout.
            ZoneObjectGenerator.GenerateProceduralObjects(zone, 12);
            Assert.Equal(layout, Layout(zone));

            foreach (Transform child in zone.SaveContainer.Cast<Transform>().ToArray()) Object.DestroyImmediate(child.gameObject);
            // After one increment of the static seed, the same call gives a different layout.
            StrandedWorld.WORLD_SEED++;
            ZoneObjectGenerator.GenerateProceduralObjects(zone, 12);
            Assert.NotEqual(layout, Layout(zone));
        }
    
        [Fact]
        public void A_custom_map_in_a_world_slot_brings_its_own_objects_instead_of_generated_ones()
        {
            Transform placed = new GameObject("Rock").transform;
            placed.position = new Vector3(10f, -20f, 30f);
            JObject rock = new JObject();
            rock.AddField("_E", "_");
            string id = Resources.Load<GameObject>(Host.WorldPrefabs.Rock).GetComponent<SaveablePrefab>().PrefabId;
            rock.AddField("prefab", id);
            rock.AddField("Transform", JSerializer.Serialize(placed));
            // The map's object record holds the rock's prefab id and its serialized transform,
            // keyed under the name that ObjectData uses.
            var custom = new Map { HeightmapData = new float[513, 513], ObjectData = new JObject() };
            custom.ObjectData.AddField("[0]Rock", rock);
            custom.EditorData.Biome = Zone.BiomeType.ISLAND_SMALL;
            try
            {
                NewGame(custom);
                Zone zone = _world.CurrentZone;
                Assert.Equal(custom.EditorData.Name, zone.ZoneName);
                // The map keeps its objects' places in the zone's frame.
                Assert.Equal(id + (zone.SaveContainer.position + placed.position), Layout(zone));
            }
            finally
            {
                // Runs even when an assertion fails, so slot [2, 2] is put back to a procedural
                // map and saved before any later test.
                World.ReplaceMapWithProceduralMap(World.MapList[2, 2]);
                World.SaveWorld();
            }
        }
    
        [Fact]
        public void A_continued_game_scatters_one_grid_of_scenery_around_the_saved_centre()
        {
            NewGame();
            MoveTo(80f);   // into the next cell: the grid follows
            // Spawn_Grid_1_1 is the middle one of the 3 × 3 grids, and moving to x = 80 has
            // brought it along to x = 80.
            Vector3 centre = FollowSpawn.Instance.transform.Cast<Transform>().First(g => g.name == "Spawn_Grid_1_1").position;
            Assert.Equal(80f, centre.x);
            SaveManager.Save();
            MainMenuController.Instance.ContinueGame();
            Play.Do("wait 2");
            // Continuing loads a new level, so Started must refresh _player and _world before the
            // checks.
            Started();

            Assert.True(_world.CurrentZone.Loaded);
            Transform[] grids = FollowSpawn.Instance.transform.Cast<Transform>().ToArray();
            Assert.Equal(9, grids.Length);
            Assert.Equal(centre, grids.First(g => g.name == "Spawn_Grid_1_1").position);
        }
    }
}
