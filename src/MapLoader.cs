/*
 * Rebuilds a map from JSON and supplies two helpers. MapLoader is a lazily created singleton whose
 * static LoadMap starts a coroutine. The coroutine resets the level editor's objects, waits for
 * the end of the frame, then instantiates a copy for each child entry whose prefab id matches a
 * registered map object. Copies are spaced along the z axis under the editor's dump container, and
 * entries with an "_E" field get their stored Transform data applied. MapNameGenerator builds a
 * three-word name from a generator seeded by the world seed plus an offset. ObjectPool reuses
 * deactivated instances of one prefab and instantiates only when its queue is empty.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Smooth.Slinq;

using Prinelix.Serialization.Json;

using LE_LevelEditor;
using LE_LevelEditor.Core;

public class MapLoader : MonoBehaviour, ILoader
{
    private static MapLoader _Instance;
    public static MapLoader Instance
    {
        get
        {
            // Unity's object truth test is false for both null and destroyed components, so a
            // destroyed loader is replaced by a new one here.
            if(!_Instance)
            {
                // The component lives on its own new GameObject, which is what runs the loading
                // coroutines.
                _Instance = new GameObject("~MapLoader").AddComponent<MapLoader>();
            }

            return _Instance;
        }
    }


    #region ILoader
    public IList<Action> DeferredLoading
    {
        get
        {
            return _deferredLoading;
        }
    }

    public IList<Action> PostLoading
    {
        get
        {
            return _postLoading;
        }
    }

    public bool IsLoading
    {
        get;
        set;
    }
    #endregion

    private List<Action> _deferredLoading = new List<Action>();
    private List<Action> _postLoading = new List<Action>();

    /// <summary>
    /// Returns as soon as the coroutine starts; objects appear only after the coroutine resumes in
    /// a later frame step.
    /// </summary>
    public static void LoadMap(JObject data)
    {
        Instance.StartCoroutine(Instance.LoadMap_Sequence(data));
    }

    public IEnumerator LoadMap_Sequence(JObject data)
    {
        var position = Vector3.zero;

        Singleton<LE_LevelEditorMain>.Instance.InitializeObjects();
        // Instantiation begins only after the end of the frame in which InitializeObjects ran.
        yield return new WaitForEndOfFrame();

        // The first copy goes to (0, 5000, 0) and each later one 50 units further along z, so the
        // third lands at (0, 5000, 100).
        position = new Vector3(0, 5000, 0);
        if(data != null && !data.IsNull())
        {
            // Children are handled in order, and each return inside this lambda skips only the
            // current entry, not the rest of the map.
            data.Children.Slinq().ForEach((itemData) =>
                {
                    // Fetch the prefab ID.
                    var prefab = itemData.GetField("prefab");
                    if(!prefab)
                    {
                        UnityEngine.Debug.LogError("MapLoader::LoadMap:: Error loading. No prefab id field found for object data.");
                        return;
                    }

                    var prefabId = prefab.GetValue<string>();
                    if(string.IsNullOrEmpty(prefabId))
                    {
                        UnityEngine.Debug.LogError("MapLoader::LoadMap:: Error loading instantiated object with empty prefab id.");
                        return;
                    }

                    GameObject createdObject = null;
                    // A linear search where the first reference with an equal PrefabId wins and
                    // later duplicates are ignored.
                    foreach (var go in Singleton<LE_LevelEditorMain>.Instance.MapObjectReferences)
                    {
                        if (go.PrefabId != prefabId)
                            continue;

                        createdObject = (GameObject)UnityEngine.Object.Instantiate(go.gameObject);
                        // Unity appends "(Clone)" to instance names, so "Crate(Clone)" becomes
                        // "Crate".
                        createdObject.name = createdObject.name.Replace("(Clone)", "");
                        break;
                    }

                    if (createdObject)
                    {
                        var tr = createdObject.GetComponent<Transform>();
                        tr.position = position;
                        tr.parent = Singleton<LE_LevelEditorMain>.Instance.ObjectDumpContainer;
                        // The offset advances only when a copy was created, so skipped entries
                        // leave no gaps in the row.
                        position += new Vector3(0, 0, 50);

                        var name = createdObject.name;
                        if(createdObject)
                        {
                            // Only load special objects
                            if(itemData.GetField("_E"))
                            {
                                var lobj = createdObject.gameObject;
                                
                                try
                                {
                                    // The field key is the type name "Transform", and
                                    // deserializing into the transform overwrites the stacked
                                    // position set above.
                                    var trdata = itemData.GetField(typeof(Transform).Name);
                                    JSerializer.DeserializeInto(trdata, lobj.transform);
                                }
                                catch (Exception ex)
                                {
                                    // The exception is logged and processing moves on to the next
                                    // entry.
                                    UnityEngine.Debug.LogError("MapLoader::LoadMap:: Error loading editor object. Object has now been destroyed. \n\nName: " + createdObject.name + "\nMessage: " + ex);
                                }
                            }
                        }
                        else
                            UnityEngine.Debug.LogError("MapLoader::LoadMap:: Error loading prefab [" + name + "]. Object was modified before loading began. \nCheck the object's Awake, Start, Update and FixedUpdate methods for missing [LevelLoader.IsLoading] checks.");
                    }
                    else
                        UnityEngine.Debug.LogError("mapLoader:: Error loading object :: no object to be instantiated!");
                });
        }
        else
        {
            // Null or JSON-null data creates nothing, although InitializeObjects has already run.
            UnityEngine.Debug.LogError("mapLoader:: Error loading map data:: no data!");
        }
    }
}

public static class MapNameGenerator
{
    private static readonly string[] _NamePart1 = new string[]
                                                {
                                                    "LITTLE",
                                                    "GREAT",

                                                    "UPPER",
                                                    "LOWER",

                                                    "ENDLESS",
                                                    "SOUTHERN",
                                                    "WESTERN",
                                                    "TAINTED"
                                                };

    private static readonly string[] _NamePart2 = new string[]
                                                {
                                                    "BOTTOM",
                                                    "RAGING",
                                                    "END",
                                                    "DARK",
                                                    "SECRET",
                                                    "BOTTOMLESS",
                                                    "ENDLESS",
                                                    "FORGOTTEN",
                                                    "ANCIENT",
                                                    "TROPICAL"
                                                };
    private static readonly string[] _NamePart3 = new string[] 
                                                {
                                                    "ISLAND",
                                                    "ATOLL",
                                                    "CREST",
                                                    "CORNER",
                                                    "SANCTUARY",
                                                    "ESCAPE"
                                                };

    /// <summary>
    /// Equal seed sums give equal names, and the three tables give 8 × 10 × 6 = 480 combinations.
    /// </summary>
    public static string GenerateRandomMapName(int seedEffect)
    {
        System.Random generator = new System.Random(StrandedWorld.WORLD_SEED + seedEffect);
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        // Next's upper bound is exclusive, so each index stays inside its table. The three draws
        // happen in a fixed order, and reordering them would change the name a given seed
        // produces.
        builder.Append(_NamePart1[generator.Next(0, _NamePart1.Length)]);
        builder.Append(" ");
        builder.Append(_NamePart2[generator.Next(0, _NamePart2.Length)]);
        builder.Append(" ");
        builder.Append(_NamePart3[generator.Next(0, _NamePart3.Length)]);

        return builder.ToString();
    }
}

public class ObjectPool : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before Instanciate is called on an empty pool, since that path clones it.
	/// </summary>
	private GameObject prefab;
	public GameObject Prefab
	{
		get { return prefab; }
		set { prefab = value; }
	}

	/// <summary>
	/// Holds recycled, inactive instances in first-in, first-out order. The queue is created in
	/// Awake, so Count and the other methods need the component to have awoken.
	/// </summary>
	private Queue<GameObject> pool;
	public int Count {
		get { return pool.Count; }
	}

	public void Awake()
	{
		pool = new Queue<GameObject>();
	}

	public GameObject Instanciate(Vector3 position, Quaternion rotation)
	{
		GameObject returnObj;

		if (pool.Count < 1)
		{
			// Fresh instances are left unparented, matching the detached state of reused ones.
			returnObj = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
		}
		else
		{
			returnObj = pool.Dequeue();
			returnObj.transform.parent = null;
			returnObj.transform.position = position;
			returnObj.transform.rotation = rotation;
			returnObj.SetActive(true);
			// Unity calls Start only once per object, so messaging "Start" reruns that setup on a
			// reused instance. DontRequireReceiver prevents an error when no component defines it.
			returnObj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
		}

		return returnObj;
	}

	/// <summary>
	/// Deactivates the object and parents it under the pool's GameObject until reuse. Nothing
	/// checks for duplicates, so an object recycled twice is queued twice and can be handed out
	/// twice.
	/// </summary>
	public void Recycle(GameObject obj)
	{
		obj.SetActive(false);
		obj.transform.parent = gameObject.transform;
		pool.Enqueue(obj);
	}
}
