// Stand-in for the Unity player loop (engine is absent): the host drives frames, levels and prefabs through this class.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Object> objects = new List<Object>();          // creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static int assetDepth;   // > 0 while a prefab is being built: new GameObjects are assets
        internal static bool inFrame;

        static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static int pendingLevel = -1;
        static float fixedAccumulator;

        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // ---- frames ----

        public static void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        // Runs ceil(seconds / deltaTime) frames of deltaTime real seconds each.
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            Step((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);
        }

        static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                Time.BeginFrame(dt);
                Input.BeginFrame();
                RunStarts();
                RunFixed();
                RunStarts();
                Pass(i => i.Update);
                Invokes.Run();
                Coroutines.Run(Coroutine.Wait.NextFrame);
                Pass(i => i.LateUpdate);
                RunGUI();
                Coroutines.Run(Coroutine.Wait.EndOfFrame);
                RunDestroys();
            }
            finally { inFrame = false; }
            if (pendingLevel >= 0)
            {
                int index = pendingLevel;
                pendingLevel = -1;
                DoLoad(index);
            }
            if (Time.frameCount % 30 == 0) Compact();
        }

        // The scripts made by a Start start in the same pass, before the physics step meets them.
        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] queue = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour b in queue)
                {
                    if (b.started || b.destroyed || !b.enabled || !b.gameObject.IsLive) continue;
                    b.started = true;
                    if (Lifecycle.Call(b, b.info.Start) is System.Collections.IEnumerator e) b.StartCoroutine(e);
                }
            }
        }

        static void RunFixed()
        {
            float step = Time.fixedDeltaTime;
            if (step <= 0f) return;
            fixedAccumulator += Time.deltaTime;
            // No maximum delta time limits the catch-up here: a long frame runs every owed fixed
            // step, up to 10000 of them. Unity caps a frame's fixed steps through
            // Time.maximumDeltaTime.
            for (int guard = 0; fixedAccumulator >= step * 0.9999f && guard < 10000; guard++)
            {
                fixedAccumulator -= step;
                Time.BeginFixedStep();
                try { Pass(i => i.FixedUpdate); Rigidbody.Simulate(step); Triggers.Step(); }
                finally { Time.EndFixedStep(); }
            }
        }

        static void Pass(Func<ScriptInfo, System.Reflection.MethodInfo> pick)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started || b.destroyed || !b.enabled || !b.gameObject.IsLive) continue;
                var m = pick(b.info);
                if (m != null) Lifecycle.Call(b, m);
            }
        }

        // OnGUI once per key pressed this frame (a KeyDown event), then once for a Repaint event.
        static void RunGUI()
        {
            // Unlike Unity, no Layout event comes before each event and mouse events are never
            // sent, so OnGUI code that reacts to Layout or to clicks does not run.
            var events = new List<Event>();
            foreach (KeyCode k in Input.KeysDown())
                if (k < KeyCode.Mouse0 || k > KeyCode.Mouse6) events.Add(new Event { type = EventType.KeyDown, keyCode = k });
            events.Add(new Event { type = EventType.Repaint });
            foreach (Event e in events)
            {
                Event.current = e;
                Pass(i => i.OnGUI);
            }
            Event.current = null;
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroyQueue.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) Lifecycle.DestroyNow(p.Key);
            }
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // Live scene objects of a type in creation order: GameObjects and components active in the hierarchy, and
        // other objects (ScriptableObjects...) that are not assets.
        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                Object o = objects[i];
                if (o.destroyed || o.isAsset || !type.IsInstanceOfType(o)) continue;
                if (o is GameObject g ? !g.IsLive : o is Component c && (c.gameObject == null || !c.gameObject.IsLive)) continue;
                yield return o;
            }
        }

        // ---- levels ----

        public static void RegisterLevel(int index, Action build) { levels[index] = build; }

        // Same as SceneManager.LoadScene(index): at the end of the current frame, or at once outside a frame.
        public static void LoadLevel(int index)
        {
            if (inFrame) pendingLevel = index;
            else DoLoad(index);
        }

        static void DoLoad(int index)
        {
            if (!levels.TryGetValue(index, out Action build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been registered.");
                return;
            }
            // Objects that OnDestroy handlers create while the level unloads go with it too.
            for (bool unloaded = true; unloaded; )
            {
                unloaded = false;
                foreach (Object o in objects.ToArray())
                    if (o is GameObject go && !go.destroyed && !go.isAsset && go.transform.parent == null && !go.keepOnLoad)
                    {
                        Lifecycle.DestroyNow(go);
                        unloaded = true;
                    }
            }
            destroyQueue.RemoveAll(p => p.Key.destroyed);
            Compact();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- prefabs ----

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
        {
            resourcesPath = Resources.NormalizePath(resourcesPath);
            prefabBuilders[resourcesPath] = build;
            prefabs.Remove(resourcesPath);
        }

        // A prefab asset: not in the scene, never updated, not found by Find*; what is added to it is an asset too.
        public static GameObject CreatePrefab(string name)
        {
            assetDepth++;
            try { return new GameObject(name); }
            finally { assetDepth--; }
        }

        internal static GameObject GetPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject go) && go) return go;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            assetDepth++;
            try { go = build(); }
            catch (Exception e) { Debug.LogException(e); go = null; }
            finally { assetDepth--; }
            if (go != null && !go.isAsset) Lifecycle.MakeAsset(go);
            prefabs[path] = go;
            return go;
        }

        internal static IEnumerable<string> PrefabPaths { get { return prefabBuilders.Keys; } }

        // ---- tests ----

        // Destroys everything and clears levels, prefabs, input, time and the PlayerPrefs cache.
        public static void Reset()
        {
            inFrame = false;
            foreach (Object o in objects.ToArray())
                if (o is GameObject go && go.transform.parent == null) Lifecycle.DestroyNow(go);
            foreach (Object o in objects.ToArray()) Lifecycle.DestroyNow(o);
            foreach (Object o in objects) o.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            Coroutines.running.Clear();
            Invokes.Clear();
            levels.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            pendingLevel = -1;
            fixedAccumulator = 0f;
            assetDepth = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
        }
    }
}
