using System.IO;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Terrain;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WorldTests
    {
        StrandedWorld _world;
        Transform _player;

        // The world from My Game's calls, then level 2 as the intro hands over to it.
        void NewGame()
        {
            Play.Start(world: true);
            global::Game.State = GameState.NewGame;
            MainMenuController.Instance.LoadLevel(Host.Levels.Game);
            Engine.Step(1);
            // What the zones read of the player rig and the weather, where the level has none yet.
            _player = GameObject.FindGameObjectWithTag("Player").transform;
            if (!PlayerMovement.Instance) _player.gameObject.AddComponent<PlayerMovement>().enabled = false;
            if (!AtmosphereStorm.Instance) new GameObject("Storm").AddComponent<AtmosphereStorm>().enabled = false;
            _world = StrandedWorld.Instance;
            MoveTo(60f);
        }

        void MoveTo(float x)
        {
            _player.position = new Vector3(x, 0.2f, -60f);
            Play.Do("wait 0.7");
        }

        string Layout(Zone zone)
        {
            return string.Join(";", zone.SaveContainer.GetComponentsInChildren<SaveablePrefab>().Select(o => o.PrefabId + o.transform.position));
        }

        [Fact]
        public void A_new_game_starts_in_the_centre_zone_and_streams_the_zones_as_the_player_crosses_a_border()
        {
            NewGame();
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
                Assert.Equal(start.TerrainData.GetInterpolatedHeight(p.x / 500f, p.z / 500f) - 100f, o.transform.position.y, 2);
            }
            // FollowSpawn has scattered its pooled scenery on the cells around the start.
            Transform[] scenery = FollowSpawn.Instance.GetComponentsInChildren<MeshRenderer>().Select(r => r.transform).ToArray();
            Assert.NotEmpty(scenery);
            Assert.All(scenery, s => Assert.True(Mathf.Abs(s.position.x - 60f) <= 30f && Mathf.Abs(s.position.z + 60f) <= 30f));

            int changes = 0;
            _world.ZoneChanged += zone => changes++;
            MoveTo(600f);

            Assert.Same(east, _world.CurrentZone);
            Assert.True(changes > 0 && east.Loaded && !start.Loaded);
            Assert.Empty(start.SaveContainer.GetComponentsInChildren<SaveablePrefab>());
            // With the life raft, which lay in the dynamic container.
            Assert.Equal(objects.Length + 1, _world.Save().GetField("Zones").Children[12].GetField("Objects").Children.Count);
        }

        [Fact]
        public void A_zone_is_entered_within_250_generated_within_249_and_unloaded_beyond_280_then_reloaded_from_its_save()
        {
            NewGame();
            Zone start = _world.Zones[12], east = _world.Zones[17];
            _world.Save();
            string layout = Layout(start);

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
            Assert.Equal(layout, Layout(start));
        }

        [Fact]
        public void The_same_seed_puts_the_same_objects_in_the_same_places()
        {
            NewGame();
            Zone zone = _world.CurrentZone;
            string layout = Layout(zone);

            foreach (Transform child in zone.SaveContainer.Cast<Transform>().ToArray()) Object.DestroyImmediate(child.gameObject);
            ZoneObjectGenerator.GenerateProceduralObjects(zone, 12);
            Assert.Equal(layout, Layout(zone));

            foreach (Transform child in zone.SaveContainer.Cast<Transform>().ToArray()) Object.DestroyImmediate(child.gameObject);
            StrandedWorld.WORLD_SEED++;
            ZoneObjectGenerator.GenerateProceduralObjects(zone, 12);
            Assert.NotEqual(layout, Layout(zone));
        }
    }
}
