/*
 * Loads one zone from saved JSON in timed phases that run as a MovementEffects coroutine. During
 * the load, the loader installs itself as LevelLoader.CurrentLoader and freezes time and gravity.
 * It then instantiates each saved object's prefab in a column high above the scene, queueing the
 * restore of its data instead of applying it. After two yielded frames it runs its own queue, then
 * the DeferredLoading and PostLoading lists that other code can fill through CurrentLoader.
 * Finally it enters the zone, clears all three lists and restores the previous loader;
 * GenerateZone is a separate path that fills a zone procedurally instead.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using MovementEffects;
using Smooth.Delegates;
using Smooth.Slinq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prinelix.Terrain
{
	// This class controls the process of loading the save file for a file and instantiating the prefabs within it. These loaded prefabs
	// then go through their own individual load process. The class takes advantage of Coroutines to ensure the timing of 'phases' of the loading process
	// but has no logic of its own that utilizes threading.
	public class ZoneLoader : ILoader
	{
	    private Vector3 _position;

		private List<Action> _internalDeferredLoading = new List<Action>(); 
		private List<Action> _deferredLoading = new List<Action>(); 
        private List<Action> _postLoading = new List<Action>(); 
        public IList<Action> DeferredLoading { get { return _deferredLoading; } }
        public IList<Action> PostLoading { get { return _postLoading; } }
		public bool IsLoading { get; set; }

		/// <summary>
		/// Returns what Timing.WaitUntilDone gives for the load handle. Yielding that value from a
		/// MovementEffects coroutine waits until the whole sequence has finished.
		/// </summary>
		public float LoadZoneAsync(Zone zone, JObject data)
		{
		    return Timing.WaitUntilDone(LoadZone(zone, data));
		}

        public IEnumerator<float> LoadZone(Zone zone, JObject data)
		{
			return Timing.RunCoroutine(LoadZone_Sequence(zone, data));
		}

        private IEnumerator<float> LoadZone_Sequence(Zone zone, JObject data)
        {
            // The previous loader is kept here and put back at the end, so the loader that was
            // active before this one is restored afterwards.
            var previousLoader = LevelLoader.CurrentLoader;

            LevelLoader.CurrentLoader = this;
            LevelLoader.CurrentLoader.IsLoading = true;

            var originalTimeScale = Time.timeScale;
            var originalFixedDeltaTime = Time.fixedDeltaTime;
            Time.fixedDeltaTime = 10f; // You can set this to any value above 2 - Determines the timestep to run Update and FixedUpdate methods.
            Time.timeScale = 0f; // You can set this to any value you like - Determines the speed that Time progresses in the scene. Useful to speed up loading in situations where physics are involved
            var gravity = Physics.gravity;
            Physics.gravity = Vector3.zero; // You can set this to any value you like - Determines the gravity in the scene. Useful to speed up loading where physics are involved.

            #region Phase 1 - Loading of serialized data
            // Rain is assigned only when the field exists; otherwise the zone keeps its current
            // value.
            JObject zoneRainData = data.GetField("Rain");
            if (zoneRainData)
            {
                zone.Rain = zoneRainData.GetValue<int>();
            }

            JObject zoneSavedObjectData = data.GetField("Objects");
            // A missing or null Objects field is logged but does not stop the load: the later
            // phases still run and the zone is still entered.
            if(zoneSavedObjectData != null && ! zoneSavedObjectData.IsNull())
		    {
                // Objects start at height 5000 and LoadObject spaces them along z. This keeps
                // fresh prefabs away from the level and from each other until their data is
                // restored.
                _position = new Vector3(0, 5000, 0);
                zoneSavedObjectData.Children.Slinq().ForEach(itemData => LoadObject(itemData, zone));
		    }
		    else
		    {
                Debug.LogError("ZoneLoader::LoadZoneAsync:: Zone [" + zone.ZoneName + "] [Objects] field is null or empty.");
		    }
		
            // Time and gravity are restored before the first yield, so the frozen settings cover
            // only the synchronous instantiation.
            Time.fixedDeltaTime = originalFixedDeltaTime;
            Time.timeScale = originalTimeScale;
            Physics.gravity = gravity;
            #endregion
            #region Phase 2 - Preparation and judgment
            // The two empty yields give the instantiated objects two frames before any saved data
            // is applied to them.
            yield return 0;
			#endregion
			#region Phase 3 - Externalized loading of data
			yield return 0;
			#endregion
            #region Phase 4 - Deferred Loading
            // The order matters: this loader's object restores run first, then actions others
            // queued into DeferredLoading, then PostLoading, and only after all of them is the
            // zone entered.
            foreach(var deferredAction in _internalDeferredLoading)
                deferredAction.Invoke();

            foreach (var deferredAction in LevelLoader.CurrentLoader.DeferredLoading)
                deferredAction.Invoke();

            foreach (var deferredAction in LevelLoader.CurrentLoader.PostLoading)
                deferredAction.Invoke();

            zone.Enter();

		    // Clearing the lists lets the same loader instance be reused without replaying old
		    // actions.
		    _internalDeferredLoading.Clear();
            LevelLoader.CurrentLoader.DeferredLoading.Clear();
            LevelLoader.CurrentLoader.PostLoading.Clear();

            LevelLoader.CurrentLoader.IsLoading = false;

            LevelLoader.CurrentLoader = previousLoader;
		    #endregion
		}

        /// <summary>
        /// Instantiates the prefab named by the object's prefab field under the zone's
        /// SaveContainer and queues the restore of its saved state. Objects with a missing or empty
        /// prefab id are logged and skipped. Each new prefab takes the current _position, which
        /// then moves 50 along z, so the third object lands at (0, 5000, 100).
        /// </summary>
        private void LoadObject(JObject data, Zone zone)
        {
            JObject prefabIdField = data.GetField("prefab");
            if (!prefabIdField)
            {
                Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading. No prefab id field found for object data.");
            }
            else
            {
                string prefabId = prefabIdField.GetValue<string>();

                if (string.IsNullOrEmpty(prefabId))
                {
                    Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading instantiated object with empty prefab id.");
                }
                else
                {
                    var prefab = Prefabs.CreatePrefabFromId(prefabId);
                    if (prefab)
                    {
                        prefab.transform.SetParent(zone.SaveContainer);
                        prefab.transform.position = _position;
                        _position += new Vector3(0, 0, 50);

                        // The name is captured now so the error below can still report it if the
                        // object is gone when the action runs.
                        var prefabName = prefab.name;

                        _internalDeferredLoading.Add(() =>
                        {
                            // A destroyed Unity object compares equal to null, so this branch
                            // catches objects removed before the deferred phase.
                            if (prefab != null)
                            {
                                // Objects carrying an _E field get only their Transform restored,
                                // from the field named after the Transform type. Every other
                                // object goes through SavingUtilities.Load on its SaveablePrefab
                                // component.
                                var editorField = data.GetField("_E");
                                if (editorField)
                                {
                                    try
                                    {
                                        var transformData = data.GetField(typeof(Transform).Name);
                                        JSerializer.DeserializeInto(transformData, prefab.gameObject.transform);
                                    }
                                    catch (Exception exception)
                                    {
                                        Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading editor object. Object has now been destroyed. \n\nName: " + prefab.name + "\nMessage: " + exception);
                                    }
                                }
                                else
                                {
                                    var saveablePrefab = prefab.GetComponent<SaveablePrefab>();
                                    // A failed load destroys the whole object, so no half-restored
                                    // instance stays in the zone.
                                    if (!SavingUtilities.Load(saveablePrefab, data))
                                    {
                                        Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading. Object has now been destroyed. \n\nName: " + saveablePrefab.name + "\nReference Id: " + saveablePrefab.ReferenceId);
                                        saveablePrefab.gameObject.Destroy();
                                    }
                                }
                            }
                            else
                            {
                                Debug.LogError("ZoneLoader::LoadZoneAsync:: Error loading prefab [" + prefabName +"]. Object was modified before loading began. \nCheck the object's Awake, Start, Update and FixedUpdate methods for missing [LevelLoader.IsLoading] checks.");
                            }
                        });
                    }
                }
            }
        }

	    /// <summary>
	    /// Fills the zone procedurally from the seed and enters it at once. It skips the phases,
	    /// the time freeze and the loader switch that LoadZone uses.
	    /// </summary>
	    public void GenerateZone(Zone zone, int seed)
	    {
	        ZoneObjectGenerator.GenerateProceduralObjects(zone, seed);
	        zone.Enter();
	    }
	}
}
