// Stand-in for the Multiplatform Runtime Level Editor's main component and LE_Object (the asset is absent):
// the object references, the container that placed objects go into, and the editor's screenshots.
using System.Collections.Generic;
using LE_LevelEditor.Core;
using UnityEngine;

namespace LE_LevelEditor
{
    public class LE_LevelEditorMain : MonoBehaviour
    {
        private static LE_LevelEditorMain _instance;

        public static LE_LevelEditorMain Instance
        {
            get
            {
                if (!_instance) _instance = FindObjectOfType<LE_LevelEditorMain>();
                return _instance;
            }
        }

        // The placeable objects (prefabs) the editor offers; MapLoader instantiates them by PrefabId.
        public List<LE_Object> MapObjectReferences = new List<LE_Object>();
        public List<Texture2D> MapScreenshots = new List<Texture2D>();

        [SerializeField] private Transform _objectDumpContainer;

        // Parent of every placed object; made under this editor when none is set.
        public Transform ObjectDumpContainer
        {
            get
            {
                if (!_objectDumpContainer)
                {
                    var container = new GameObject("ObjectDumpContainer");
                    container.transform.parent = transform;
                    _objectDumpContainer = container.transform;
                }
                return _objectDumpContainer;
            }
        }

        private void Awake()
        {
            if (!_instance) _instance = this;
        }

        // Readies the object registry and the container before a map's objects are placed.
        public void InitializeObjects()
        {
            MapObjectReferences.RemoveAll(reference => !reference);
            _ = ObjectDumpContainer;
        }
    }
}

namespace LE_LevelEditor.Core
{
    public class LE_Object : MonoBehaviour
    {
        public string PrefabId;
    }
}
