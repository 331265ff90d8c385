/*
 * Serializable level-of-detail data, plus a controller that switches renderers by camera distance.
 * A LOD is shown when the camera is farther than the previous LOD's culling distance and nearer
 * than its own, with both distances scaled by LOD_BIAS. Start registers the controller with the
 * current zone when it has billboard objects, and it calls Initialize unless a level is loading,
 * in which case BaseObject.Load calls it later. Initialize polls CheckDistance at the update
 * interval, and beyond the last LOD's distance the imposter events fire.
 */
using System;
using System.Collections.Generic;
using Prinelix.Processing;
using UnityEngine;

namespace Prinelix.Rendering
{
    [Serializable]
    public class RenderableObject
    {
        public MeshFilter MeshFilter;
        public MeshRenderer MeshRenderer;
    }
    
    [Serializable]
    public class LOD
    {
        public Renderer[] Renderers;
        public int CullingDistance;
    }
    
    [Serializable]
    public class BillboardLOD
    {
        public List<RenderableObject> ObjectsToBillboard;
        public int TextureSize = 256;
    }

    public class LodController : MonoBehaviour, IImposterController
    {
        private const float MAXIMUM_DISTANCE = 200f;
        
        /// <summary>
        /// Global multiplier on every culling distance; a value of 2 doubles them all.
        /// </summary>
        public static float       LOD_BIAS          = 1f;

        #region Fields

        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField] private Imposter       _imposter;
        [SerializeField] private float          _updateInterval = 1f;

        [SerializeField] private LOD[]          _lods;
        [SerializeField] private BillboardLOD   _billboardLOD;
        [SerializeField] private bool           _terrainBillboard = false;
        
        /// <summary>
        /// True when the billboard data lists any objects; it decides zone registration and
        /// polling.
        /// </summary>
        private bool                            _billboardable;
        /// <summary>
        /// Tracks whether the imposter is active, so each activate or deactivate event fires once
        /// per crossing of the last distance.
        /// </summary>
        private bool                            _billboarding;
        private bool                            _polling;
        private bool                            _forceLod;
        private Zone                            _zone;

        #endregion

        #region Properties

        public Imposter       Imposter            { get { return _imposter; } }
        public LOD[]          LODs                { get { return _lods; } }
        public BillboardLOD   BillboardLOD        { get { return _billboardLOD; } }
        public bool           TerrainBillboard    { get { return _terrainBillboard; } }
        
        #endregion
        
        #region Events

        public event EmptyEventHandler ActivateImposter;
        protected virtual void OnActivateImposter()
        {
            EmptyEventHandler handler = ActivateImposter;
            if (handler != null) handler();
        }

        public event EmptyEventHandler DeactivateImposter;
        protected virtual void OnDeactivateImposter()
        {
            EmptyEventHandler handler = DeactivateImposter;
            if (handler != null) handler();
        }
        #endregion

        #region Methods
        
        void Start()
        {
            _billboardable = _billboardLOD.ObjectsToBillboard.Count > 0;

            if (_billboardable)
            {
                _zone = Singleton<StrandedWorld>.Instance.CurrentZone;
                _zone.Billboardables.Add(this);
            }
            
            if (LevelLoader.IsLoading)
            {
                return;
            }

            Initialize();
        }

        public void Initialize()
        {
            _imposter?.Initialize(this);

            // Polling starts for billboardable objects, or for objects with more than one LOD that
            // are not yet polling.
            if (_billboardable || (_lods.Length > 1 && !_polling))
            {
                InvokeRepeating("CheckDistance", 0f, _updateInterval);
                _polling = true;
            }
        }

        void OnDestroy()
        {
            if (_billboardable)
            {
                _zone.Billboardables.Remove(this);
            }
            
            // Clearing the events drops the references to subscribers when the object is
            // destroyed.
            ActivateImposter = null;
            DeactivateImposter = null;
        }

        public void ForceLod(int lodLevel)
        {
            // Any level other than -1 sets the force flag, and the distances are then checked at
            // once.
            _forceLod = lodLevel != -1;
            CheckDistance();
        }

        void CheckDistance()
        {
            // The squared distance is compared with squared thresholds, so no square root is
            // taken.
            float distance = (Camera.main.transform.position - transform.position).sqrMagnitude;
            
            LOD previousLOD = null;

            int startIndex = 0;
            // On a short draw distance the first LOD's renderers are turned off and the loop
            // starts at the second LOD. That LOD's lower bound is then zero, because no previous
            // LOD has been set.
            if (Options.GraphicsSettings.DrawDistance == Quality_DrawDistance.Short && _lods.Length > 1)
            {
                for (int rendererIndex = 0; rendererIndex < _lods[0].Renderers.Length; ++rendererIndex)
                {
                    _lods[0].Renderers[rendererIndex].enabled = false;
                }

                startIndex = 1;
            }

            for (int lodIndex = startIndex; lodIndex < _lods.Length; lodIndex++)
            {
                LOD lod = _lods[lodIndex];

                float lastRenderDistance = 0f;
                float currentRenderDistance = lod.CullingDistance * LOD_BIAS;
                if (previousLOD != null)
                {
                    lastRenderDistance = previousLOD.CullingDistance * LOD_BIAS;
                }

                float lastRenderDistanceSquared = lastRenderDistance * lastRenderDistance;
                float currentRenderDistanceSquared = currentRenderDistance * currentRenderDistance;
                
                //set rendererers
                bool enableAfterDistance = distance > lastRenderDistanceSquared;
                bool enableBeforeDistance = distance < currentRenderDistanceSquared;
                // With bias 1 and culling distances 20 and 60, a camera 30 units away gives a
                // squared distance of 900. That is above 400 and below 3600, so only the second
                // LOD shows.
                bool enabled = enableAfterDistance && enableBeforeDistance;
                for (int rendererIndex = 0; rendererIndex < lod.Renderers.Length; ++rendererIndex)
                {
                    lod.Renderers[rendererIndex].enabled = enabled;
                }
                
                // Past the last LOD's distance no LOD renders, so the imposter is activated;
                // coming back inside that distance deactivates it.
                bool lastLOD = lodIndex == (_lods.Length - 1);
                if (lastLOD)
                {
                    if (!_billboarding && !enableBeforeDistance)
                    {
                        OnActivateImposter();
                        _billboarding = true;

                    }
                    else if (_billboarding && enableBeforeDistance)
                    {
                        OnDeactivateImposter();
                        _billboarding = false;
                    }
                }
                
                previousLOD = lod;
            }
        }
        
        #endregion

    }
}
