using System.Linq;
using Prinelix.Terrain;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class WorldTests
    {
        readonly ITestOutputHelper _out;
        public WorldTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Explore()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            Play.Start();
            StrandedWorld.SetWorldSeed("12345");
            World.CreateWorld();
            System.IO.Directory.CreateDirectory(World.WORLD_FOLDER_PATH);
            World.SaveWorld();
            _out.WriteLine("created " + sw.ElapsedMilliseconds);
            for (int x = 0; x < 5; x++) for (int y = 0; y < 5; y++) { var m = World.MapList[x, y]; float max = 0; foreach (float h in m.HeightmapData) max = System.Math.Max(max, h); _out.WriteLine(x + "," + y + " " + m.EditorData.Biome + " max " + max * 150); }
            global::Game.State = GameState.NEW_GAME;
            LevelLoader.LoadLevel(Host.Levels.Game, null, null);
            Engine.Step(1);
            if (!Object.FindObjectOfType<PlayerMovement>()) GameObject.FindGameObjectWithTag("Player").AddComponent<PlayerMovement>().enabled = false;
            GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(60, 0.2f, -60);
            Engine.Step(3);
            _out.WriteLine("loaded " + sw.ElapsedMilliseconds);
            Engine.Run(2f);
            _out.WriteLine("ran " + sw.ElapsedMilliseconds);
            var w = StrandedWorld.Instance;
            _out.WriteLine("zone " + (w.CurrentZone ? w.CurrentZone.name + " " + w.CurrentZone.Biome : "none"));
            foreach (var z in w.Zones) if (z.Loaded) _out.WriteLine(z.name + " loaded " + z.SaveContainer.childCount + " " + string.Join(",", z.SaveContainer.GetComponentsInChildren<SaveablePrefab>().Select(s => s.name).Distinct()));
            _out.WriteLine("follow " + FollowSpawn.Instance.GetComponentsInChildren<MeshRenderer>().Length);
            if (!Object.FindObjectOfType<AtmosphereStorm>()) new GameObject("Storm").AddComponent<AtmosphereStorm>().enabled = false;
            var p = GameObject.FindGameObjectWithTag("Player").transform;
            foreach (float x in new[] { 249.5f, 250.5f, 251.5f, 279f, 281f })
            {
                p.position = new Vector3(x, 0.2f, -60); Engine.Run(0.7f);
                _out.WriteLine(x + " zone " + w.CurrentZone.name + " loaded: " + string.Join(",", w.Zones.Where(z => z.Loaded).Select(z => z.name + "(" + z.SaveContainer.childCount + ")")));
            }
            _out.WriteLine(w.Save().ToString().Substring(0, 600));
        }
    }
}
