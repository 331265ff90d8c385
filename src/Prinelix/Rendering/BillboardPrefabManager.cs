using System.Collections.Generic;
using Prinelix.Serialization;
using UnityEngine;

namespace Prinelix.Rendering
{
    /// <summary>
    /// Finds the LodController on a registered prefab by prefab id, so imposters can be built for
    /// saved objects that are not loaded. Lookups are cached, misses included.
    /// </summary>
    public class BillboardPrefabManager
    {
        private static BillboardPrefabManager _instance;
        public static BillboardPrefabManager Instance
        {
            get
            {
                if (_instance == null) _instance = new BillboardPrefabManager();
                return _instance;
            }
        }

        private readonly Dictionary<string, LodController> _controllers = new Dictionary<string, LodController>();

        public LodController GetLODControllerFromPrefabId(string prefabId)
        {
            LodController controller;
            if (!_controllers.TryGetValue(prefabId, out controller))
            {
                var prefab = Prefabs.GetPrefab(prefabId);
                controller = prefab ? prefab.GetComponent<LodController>() : null;
                _controllers[prefabId] = controller;
            }
            return controller;
        }
    }
}
