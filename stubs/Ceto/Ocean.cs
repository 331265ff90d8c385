// Stand-in for the Ceto ocean (absent): the water surface is flat at Ocean.level (the tide moves it); the
// spectrum, grid, underwater and overlay components only keep their settings. The Ceto enums, interfaces and
// structs that src/Ceto declares are not repeated here; fields of those enum types are typed System.Enum.
using System;
using UnityEngine;

namespace Ceto
{
    public class Ocean : MonoBehaviour
    {
        private static Ocean _instance;

        public static Ocean Instance
        {
            get
            {
                if (!_instance) _instance = FindObjectOfType<Ocean>();
                return _instance;
            }
        }

        public float level;
        public GameObject m_sun;
        public float foamIntensity = 1f;

        private UnderWater _underWater;
        private WaveSpectrum _spectrum;
        private ProjectedGrid _grid;

        // The ocean's parts are components on the ocean object or below it.
        public UnderWater UnderWater
        {
            get { if (!_underWater) _underWater = GetComponentInChildren<UnderWater>(); return _underWater; }
        }

        public WaveSpectrum Spectrum
        {
            get { if (!_spectrum) _spectrum = GetComponentInChildren<WaveSpectrum>(); return _spectrum; }
        }

        public ProjectedGrid Grid
        {
            get { if (!_grid) _grid = GetComponentInChildren<ProjectedGrid>(); return _grid; }
        }

        private void Awake()
        {
            _instance = this;
        }

        private void OnEnable()
        {
            _instance = this;
        }

        // The water-surface height at a world position.
        public float QueryWaves(float x, float z)
        {
            return level;
        }

        public void QueryWaves(WaveQuery query)
        {
            query.result.height = QueryWaves(query.posX, query.posZ);
        }
    }

    public struct WaveQueryResult
    {
        public float height;
    }

    public class WaveQuery
    {
        public float posX, posZ;
        public WaveQueryResult result;

        public WaveQuery(float x, float z)
        {
            posX = x;
            posZ = z;
        }
    }

    public class UnderWater : MonoBehaviour
    {
        public struct AbsorptionModifier
        {
            public float scale;
        }

        public AbsorptionModifier aboveAbsorptionModifier = new AbsorptionModifier { scale = 1f };
    }

    public class WaveSpectrum : MonoBehaviour
    {
        public Enum fourierSize; // FOURIER_SIZE
        public bool disableDisplacements, disableReadBack, disableFoam;
    }

    public class ProjectedGrid : MonoBehaviour
    {
        public Enum resolution; // MESH_RESOLUTION
    }

    public class AddWaveOverlay : MonoBehaviour
    {
        public float width = 100f, height = 100f;
        public OverlayHeightTexture heightTexture = new OverlayHeightTexture();
        public OverlayNormalTexture normalTexture = new OverlayNormalTexture();
        public OverlayFoamTexture foamTexture = new OverlayFoamTexture();
        public OverlayClipTexture clipTexture = new OverlayClipTexture();
    }

    public class OverlayHeightTexture
    {
        public Texture tex, mask;
        public float alpha = 1f;
        public Enum maskMode; // OVERLAY_MASK_MODE
    }

    public class OverlayNormalTexture
    {
        public Texture tex, mask;
        public float alpha = 1f, maskAlpha = 1f;
        public Enum maskMode; // OVERLAY_MASK_MODE
    }

    public class OverlayFoamTexture
    {
        public Texture tex, mask;
        public float alpha = 1f;
        public Enum maskMode; // OVERLAY_MASK_MODE
    }

    public class OverlayClipTexture
    {
        public Texture tex;
        public bool ignoreQuerys;
    }

    // Named by src/Ceto's interfaces and structs only.
    public abstract class WaveSpectrumConditionKey
    {
    }

    public class CameraData
    {
    }

    public class WaveOverlay
    {
    }
}
