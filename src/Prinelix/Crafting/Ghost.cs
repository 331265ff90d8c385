/*
 * A preview object shown while placing a craftable. Initialize copies the craftable's mesh and
 * builds new materials from one template, copying textures from the craftable's materials. It then
 * enables either the child GhostCollider that matches the craftable's collider type or a box
 * fitted to the mesh bounds. Trigger enter and exit adjust the Colliding condition, which
 * Initialize resets.
 */
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
    public class Ghost : MonoBehaviour
    {
        [SerializeField] private Material _material;
        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private BoxCollider _collider;

        #region Properties private
        /// <summary>
        /// Maps each collider type to its child object; Awake includes inactive children, and a
        /// duplicate type throws from Dictionary.Add.
        /// </summary>
        private Dictionary<GhostCollider.ColliderType, GameObject> col = new Dictionary<GhostCollider.ColliderType, GameObject>();

        private Condition _colliding;
        #endregion

        #region Properties central
        public Condition Colliding
        {
            get { return _colliding; }
            protected set { _colliding = value; }
        }
        #endregion

        private void Awake()
        {
            GhostCollider[] colliders = GetComponentsInChildren<GhostCollider>(true);
            foreach (GhostCollider collider in colliders)
                col.Add(collider.Type, collider.gameObject);
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public bool Initialize(ICraftable craftable)
        {
            // Setup materials
            Material[] materials1 = craftable.GhostRenderer.sharedMaterials;
            Material[] materials2 = new Material[materials1.Length];
            for (int i = 0; i < materials1.Length; i++)
            {
                // Each slot gets a new material from the template, with the source's main texture
                // and bump map copied in; a missing texture leaves the template's own texture.
                materials2[i] = new Material(_material);
                Texture main = materials1[i].GetTexture("_MainTex");
                Texture bump = materials1[i].GetTexture("_BumpMap");
                if (main)
                    materials2[i].SetTexture("_MainTex", main);
                if (bump)
                    materials2[i].SetTexture("_BumpTex", bump);
            }
            _meshRenderer.sharedMaterials = materials2;

            // Setup mesh
            _meshFilter.sharedMesh = craftable.GhostMesh;
            // RecalculateBounds changes the shared mesh itself, which is the same mesh the
            // craftable supplies.
            _meshFilter.sharedMesh.RecalculateBounds();

            // Setup the right collider
            _collider.gameObject.SetActive(false);
            // Every collider is switched off first, so only one is active after the check below.
            foreach (var c in col)
                col[c.Key].gameObject.SetActive(false);
            if (col.ContainsKey(craftable.ColliderType))
            {
                col[craftable.ColliderType].gameObject.SetActive(true);
            }
            else
            {
                _collider.gameObject.SetActive(true);
                // The fallback box takes its center and size from the mesh bounds in local space.
                _collider.center = _meshFilter.sharedMesh.bounds.center;
                _collider.size = _meshFilter.sharedMesh.bounds.size;
            }

            // Setup color
            Colliding = new Condition();
            // Always reports success; the new Condition just above discards overlap counts left
            // from earlier use.
            return true;
        }

        private void OnTriggerEnter(Collider collider)
        {
            // Each entering collider adds one and each leaving collider removes one, through
            // Condition's ++ and -- operators.
            Colliding++;
        }

        private void OnTriggerExit(Collider collider)
        {
            Colliding--;
        }
    }
}
