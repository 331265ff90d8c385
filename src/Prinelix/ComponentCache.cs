/*
 * Records default field values from the components of every registered prefab the first time
 * ResetPrefab is called, then writes those values back onto a SaveablePrefab's components. For
 * BaseObject components, only fields carrying SAVING_CacheDefaultValueAttribute are captured, and
 * a later prefab of the same type replaces an earlier one. For other components, every non-public
 * instance field, including inherited ones, is captured from the first prefab of each type. The
 * cache is keyed by concrete component type and is never cleared.
 */
using Prinelix.Crafting;
using Prinelix.CropFarming;
using Prinelix.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// Pairs a field name with the value read from a prefab component; ResetPrefab looks the field
	/// up again by this name.
	/// </summary>
	public class FieldInfoCache
	{
		public string FieldName;
		public object FieldValue;
	}

	public static class ComponentCache
	{
		public static void TestMethod()
		{
		}

		static ComponentCache()
		{
			
		}

		static bool _initialized = false;
		/// <summary>
		/// Keyed by the exact runtime type, so a subclass and its base class get separate entries.
		/// </summary>
		static Dictionary<System.Type, List<FieldInfoCache>> _cache = new Dictionary<System.Type, List<FieldInfoCache>>();

		/// <summary>
		/// Runs its scan once; _initialized is set only after the scan and the logging finish.
		/// </summary>
		static void Initialize()
		{
			if (_initialized)
				return;

			Debug.Log("Here");

			var allPrefabs = Prefabs.PrefabReferences;
			foreach(var prefab in allPrefabs)
			{
				var comps = prefab.GameObject.GetComponents<Component>();
				foreach(var comp in comps)
				{
					var type = comp.GetType();

					if(comp is BaseObject)
					{
						List<FieldInfoCache> cachedFields = new List<FieldInfoCache>();

						// Public fields are searched too here, but the attribute filter below
						// keeps only marked fields.
						var allFields = comp.GetType().GetAllFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
						foreach(var field in allFields)
						{
							var attribCheck = field.GetCustomAttributes(typeof(SAVING_CacheDefaultValueAttribute), true);
							if(attribCheck.Length > 0)
							{
								FieldInfoCache cache = new FieldInfoCache();
								cache.FieldName = field.Name;
								cache.FieldValue = field.GetValue(comp);
								cachedFields.Add(cache);
							}
						}

						// The entry is added if missing and then overwritten, so the last
						// BaseObject prefab of a type wins.
						if(!_cache.ContainsKey(type))
							_cache.Add(type, null);
						
						_cache[type] = cachedFields;
					}
					else
					{
						// Only the first prefab seen for a non-BaseObject type supplies its
						// values.
						if(!_cache.ContainsKey(type))
						{
							List<FieldInfoCache> cachedFields = new List<FieldInfoCache>();

							var allFields = comp.GetType().GetAllFields(BindingFlags.NonPublic | BindingFlags.Instance);
							foreach(var field in allFields)
							{
								FieldInfoCache cache = new FieldInfoCache();
								cache.FieldName = field.Name;
								cache.FieldValue = field.GetValue(comp);
								cachedFields.Add(cache);
							}

							if(!_cache.ContainsKey(type))
								_cache.Add(type, null);
							
							_cache[type] = cachedFields;
						}
					}
				}
			}

			// Logs one block per type: the type name, then a name=value line per cached field.
			foreach(var x in _cache)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(x.Key.Name);
				foreach(var y in x.Value)
				{
					sb.Append(string.Format("\n{0}={1}", y.FieldName, y.FieldValue));
				}
				Debug.Log(sb.ToString());
			}

			_initialized = true;
		}

		public static void ResetPrefab(SaveablePrefab prefab)
		{
			Initialize();

			var comps = prefab.gameObject.GetComponents<Component>();
			foreach(var comp in comps)
			{
				var type = comp.GetType();
				List<FieldInfoCache> cachedFields = null;

				_cache.TryGetValue(type, out cachedFields);
				if(null != cachedFields)
				{
					foreach(var cache in cachedFields)
					{
						// Lookup uses a superset of the flags used when caching, so the name is
						// found; First returns the earliest match, which lists the derived type's
						// fields before same-named base fields.
						var field = type.GetAllFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).First(f => f.Name == cache.FieldName);
						field.SetValue(comp, cache.FieldValue);
					}
				}

			}
		}
	}
}
