/*
 * Keeps one static registry that maps string ids to prefab GameObjects, so saved data can name a
 * prefab by id and later be rebuilt as a fresh instance. The static constructor runs Initialize
 * once, which fills the folder path set and then calls LoadPrefabs to read a JSON resource of
 * Path/Id pairs and load each prefab from Resources. Ids flow both ways: GetPrefab and
 * CreatePrefabFromId turn an id into a prefab or a new instance, while GetPrefabId and SetPrefabId
 * give ids to registered prefabs and copy them onto their SaveablePrefab component. Every member
 * works on the same _prefabReferences list.
 */
using System.Collections.Generic;
using Smooth.Algorithms;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Serialization
{
    public static class Prefabs
    {
        /// <summary>
        /// Returns the live list, so a caller that adds or removes entries changes the registry
        /// that every lookup here scans.
        /// </summary>
        public static IList<PrefabReference> PrefabReferences { get { return _prefabReferences; } }
        public static IEnumerable<string> PrefabPaths { get { return _prefabPaths; } }

        /// <summary>
        /// Guards Initialize so the path set and the prefab list are filled once, even if
        /// Initialize is called again after the static constructor.
        /// </summary>
        private static bool _initialized;
        private static List<PrefabReference> _prefabReferences = new List<PrefabReference>();
        /// <summary>
        /// Folder prefixes exposed through PrefabPaths; as a HashSet it drops duplicates.
        /// LoadPrefabs takes each prefab's full path from the JSON instead.
        /// </summary>
        private static HashSet<string> _prefabPaths = new HashSet<string>();

        //---------------------------------------------------
        static Prefabs()
        {
            Initialize();
        }

        //---------------------------------------------------
        public static void Initialize()
        {
            if (_initialized) return;

            InitializePrefabPaths();
            LoadPrefabs();

            _initialized = true;
        }

        //---------------------------------------------------
        private static void InitializePrefabPaths()
        {
            _prefabPaths.Add("Prefabs/StrandedObjects/Animals/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Building/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Containers/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Crafting/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Easter Eggs/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Farming/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Food/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Medical/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Other/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Props/");
            _prefabPaths.Add("Prefabs/StrandedObjects/SeaForts/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Shipwrecks/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Tools/");
            _prefabPaths.Add("Prefabs/StrandedObjects/Trees/");
        }

        //---------------------------------------------------
        public static GameObject CreatePrefabFromId(string id)
        {
            // GetPrefab logs and returns null for an unknown id, so nothing is instantiated and
            // the method ends by returning null.
            GameObject prefab = GetPrefab(id);

            if (prefab)
            {
                GameObject go = MonoBehaviour.Instantiate<GameObject>(prefab);

                if (go)
                {
                    // The prefab is expected to carry SaveablePrefab, because loading code fetches
                    // that component from the returned instance. An instance without it is
                    // destroyed rather than returned.
                    if (!go.GetComponent<SaveablePrefab>())
                    {
                        Debug.LogError("Prefabs::CreatePrefabFromId:: Something went horribly wrong." +
                               "Somehow a prefab reference of [" + id + "] was created without the prefab having a SaveablePrefab component.");

                        Prinelix.Utilities.BravaNia.Destroy(go);
                        return null;
                    } 

                    return go;
                }
            }

            return null;
        }

        //---------------------------------------------------
        public static string GetPrefabId(GameObject go)
        {
            string id = string.Empty;
            // Matches by GameObject equality, so only the registered prefab assets are found, not
            // instances cloned from them. If go is absent, index is -1 and an empty string is
            // returned without registering anything.
            int index = _prefabReferences.FindIndex(pr => pr.GameObject.Equals(go));

            if (index != -1)
            {
                if(!string.IsNullOrEmpty(_prefabReferences[index].Id))
                {
                    id = _prefabReferences[index].Id;
                    Debug.Log("Prefabs::GetPrefabId:: Prefab was already in references. Found a prefab id of [" + id + "] for prefab [" + go.name + "]");
                }
                else
                {
                    // An entry with an empty id gets a fresh GUID. SetPrefabId below stores it, so
                    // a second call returns the stored GUID instead of making another.
                    id = System.Guid.NewGuid().ToString();
                    Debug.Log("Prefabs::GetPrefabId:: Prefab was already in references but its id was empty. Created a new prefab id of [" + id + "] for prefab [" + go.name + "]");
                }

                // Runs in both branches so the SaveablePrefab on the prefab carries the same id as
                // its registry entry.
                SetPrefabId(go, id);
            }

            return id;
        }

        //---------------------------------------------------
        public static void SetPrefabId(GameObject go, string id)
        {
            // Updates the entry in place when go is registered and appends one otherwise, so ids
            // set through here keep one entry per GameObject.
            int index = _prefabReferences.FindIndex(pr => pr.GameObject.Equals(go));

            if (index != -1)
            {
                _prefabReferences[index].Id = id;

                // Update the SaveablePrefab's id too
                SaveablePrefab sp = go.GetComponent<SaveablePrefab>();
                if (sp) sp.PrefabId = id;
            }
            else
            {
                _prefabReferences.Add(new PrefabReference { GameObject = go, Id = id });

                SaveablePrefab sp = go.GetComponent<SaveablePrefab>();
                if (sp) sp.PrefabId = id;
            }
        }

        //---------------------------------------------------
        public static GameObject GetPrefab(string id)
        {
            // Linear scan in list order; if several entries share an id, the first one wins.
            foreach (PrefabReference pr in _prefabReferences)
            {
                if (pr.Id == id)
                    return pr.GameObject;
            }

            Debug.LogError("Prefabs::GetPrefab:: Prefab id of [" + id + "] not found.");
            return null;
        }

        //---------------------------------------------------
        public static void LoadPrefabs()
        {
            // Clearing first makes a repeat call rebuild the list from the resource instead of
            // appending duplicates. Ids assigned through SetPrefabId since the last load are
            // dropped.
            _prefabReferences.Clear();

            TextAsset ta = Resources.Load<TextAsset>("Prefabs/Prefabs");
            if (ta)
            {
                // ToString on a TextAsset returns its text, here the JSON document that lists the
                // prefabs.
                string data = ((object)ta).ToString();

                JObject jData = new JObject(data);
                if (!jData.IsNull())
                {
                    // Each child is expected to be an object with a Path that Resources.Load
                    // accepts and an Id string.
                    foreach (JObject child in jData.Children)
                    {
                        try
                        {
                            string path = child.GetField("Path").GetValue<string>();
                            string id = child.GetField("Id").GetValue<string>();

                            GameObject go = Resources.Load<GameObject>(path);
                            // A missing asset is logged and skipped, so the registry holds only
                            // entries whose prefab actually loaded.
                            if (go)
                            {
                                PrefabReference pr = new PrefabReference { GameObject = go, Id = id };
                                _prefabReferences.Add(pr);
                            }
                            else
                            {
                                Debug.LogError("Prefabs:: Error loading prefab from path [" + path + "]");
                            }
                        }
                        catch (JSerializerException jse)
                        {
                            // A JSerializerException from one entry is logged here, and the loop
                            // goes on with the remaining children.
                            Debug.LogError("Prefabs:: Error restoring prefab!\n" + jse);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Prefabs:: Saved prefab data was empty!");
                }
            }
            else
            {
                Debug.LogError("Prefabs:: Error finding prefab file.");
            }
        }
    }
}
