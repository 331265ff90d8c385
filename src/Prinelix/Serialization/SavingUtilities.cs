/*
 * Wraps the save and load calls of ISaveable objects so that failures are logged and reported as
 * null or false instead of being thrown. Prefab instances are saved only when they carry a prefab
 * id. LoadPrefabFromJData reverses this: it reads that id from the data's prefab field, creates an
 * instance through Prefabs and loads the rest of the data into its SaveablePrefab.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using Smooth.Slinq;
using UnityEngine;

namespace Prinelix.Serialization
{
    public static class SavingUtilities
    {
        /// <summary>
        /// Serializes the ISaveable's data into a JObject
        /// </summary>
        /// <param name="instance">the ISaveable object</param>
        /// <returns>the serialized data, or null on failure</returns>
        public static JObject Save(ISaveable instance)
        {
            try
            {
                // Thrown inside the try so a null instance takes the same log-and-return-null path
                // as any other failure.
                if(instance == null)
                    throw new JSerializerException("Instance was null");

                JObject data = instance.Save();

                // Both checks are needed: Save may return no object at all, or an object that
                // IsNull reports as empty.
                if (data != null && !data.IsNull())
                {
                    return data;
                }
                else
                {
                    Debug.LogError("SavingUtilities::Save(): Serialized object Data was null or empty.");
                    return null;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SavingUtilities::Save(): Error saving an object.\n" + instance + "\n" + e);
                return null;
            }
        }

        //-----------------------------------------------
        public static JObject SavePrefabToJObject(ISaveablePrefab instance)
        {
            // Without a prefab id the saved data could not be turned back into an instance, so
            // nothing is saved.
            if (string.IsNullOrEmpty(instance.PrefabId))
            {
                Debug.LogError("SavingUtilities::SavePrefabToJObject(): Prefab Id was null or empty [" + instance + "]");
                return null;
            }

            return Save(instance);
        }

        //-----------------------------------------------
        public static bool Load(ISaveable instance, JObject data)
        {
            try
            {
                instance.Load(data);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("SavingUtilities::LoadLevel(): Error loading an object.\n " + instance + "\n" + e);
                return false;
            }
        }

        //-----------------------------------------------
        public static GameObject LoadPrefabFromJData(JObject prefabData)
        {
            string prefabId = string.Empty;

            // A missing prefab field leaves prefabId empty, and the check below then rejects it.
            JObject jPrefabId = prefabData.GetField("prefab");
            if (jPrefabId)
            {
                prefabId = jPrefabId.GetValue<string>();
            }

            if (string.IsNullOrEmpty(prefabId))
            {
                Debug.LogError("SavingUtilities::LoadPrefab(): Error loading prefab. Prefab id was null or empty.");
                return null;
            }

            GameObject prefab = Prefabs.CreatePrefabFromId(prefabId);
            if (prefab)
            {
                SaveablePrefab sPrefab = prefab.GetComponent<SaveablePrefab>();

                // A failed load destroys the partly restored instance, so no half-loaded object
                // stays in the scene. A null instance from CreatePrefabFromId skips this and is
                // returned as null.
                if (!Load(sPrefab, prefabData))
                {
                    Debug.LogError("SavingUtilities::LoadPrefab(): Error loading. Object has been destroyed. " +
                        "\n\nName: " + sPrefab.name + "\nReference Id: " + sPrefab.ReferenceId);
                    Prinelix.Utilities.BravaNia.Destroy(prefab);
                    return null;
                }
            }

            return prefab;
        }

        //-----------------------------------------------
        public static T FindObjectByReferenceIdOfType<T>(this string id) where T : SaveableReference
        {
            // Extension method on the id string. Scans every active object of type T, so the cost
            // grows with the scene. The comparison ignores case, so Crate matches crate. The
            // result is null when nothing matches.
            return ((IList<T>)UnityEngine.Object.FindObjectsOfType<T>()).Slinq().FirstOrDefault(obj => obj.ReferenceId.Equals(id, System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
