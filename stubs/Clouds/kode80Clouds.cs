// Stand-in for kode80 Clouds (absent): the volumetric cloud component's settings are kept, nothing is rendered.
using System;
using UnityEngine;

namespace kode80.Clouds
{
    public class kode80Clouds : MonoBehaviour
    {
        public enum SubPixelSize { Sub2x2, Sub4x4 }

        public SubPixelSize subPixelSize = SubPixelSize.Sub2x2;
        public int maxIterations = 64;
        public bool DoDepth;
        public Light sunLight;
        public Color cloudTopColor = Color.white;
        public Color cloudBaseColor = Color.white;
        public float sunScalar = 1f;
        public float ambientScalar = 1f;
    }

    [Serializable]
    public class TimeOfDayKeyFrame
    {
        public float angle;
        public float SunScalar = 1f;
        public float AmbientScalar = 1f;
    }
}
