// Stand-in for UnityEngine's Terrain, TerrainData and TerrainCollider (engine is absent): a real height array with Unity's sampling; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class TerrainData : Object
    {
        private int _resolution = 33;
        private float[,] _heights = new float[33, 33];   // [y, x], 0..1 of size.y
        private Vector3 _size = new Vector3(1000f, 600f, 1000f);

        // Samples per side (2^n + 1); changing it clears the heights.
        public int heightmapResolution
        {
            get { return _resolution; }
            set
            {
                _resolution = Math.Max(value, 2);
                _heights = new float[_resolution, _resolution];
            }
        }

        public int heightmapWidth { get { return _resolution; } }
        public int heightmapHeight { get { return _resolution; } }
        public Vector3 size { get { return _size; } set { _size = value; } }
        public Vector3 heightmapScale { get { return new Vector3(_size.x / (_resolution - 1), _size.y, _size.z / (_resolution - 1)); } }

        // A [height, width] block from sample (xBase, yBase), indexed [y, x].
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > _resolution || yBase + height > _resolution)
                throw new ArgumentException("GetHeights: the block lies outside the heightmap");
            float[,] block = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) block[y, x] = _heights[yBase + y, xBase + x];
            return block;
        }

        // Writes a [y, x] block of 0..1 heights at (xBase, yBase), clamped to 0..1.
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int h = heights.GetLength(0), w = heights.GetLength(1);
            if (xBase < 0 || yBase < 0 || xBase + w > _resolution || yBase + h > _resolution)
                throw new ArgumentException("SetHeights: the block lies outside the heightmap");
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) _heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        // The world height (0..size.y) of sample (x, y), clamped to the map.
        public float GetHeight(int x, int y)
        {
            x = Mathf.Clamp(x, 0, _resolution - 1);
            y = Mathf.Clamp(y, 0, _resolution - 1);
            return _heights[y, x] * _size.y;
        }

        // Bilinear world height at normalised coordinates (0..1 across the terrain).
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (_resolution - 1), fy = Mathf.Clamp01(y) * (_resolution - 1);
            int x0 = Math.Min((int)fx, _resolution - 2), y0 = Math.Min((int)fy, _resolution - 2);
            float tx = fx - x0, ty = fy - y0;
            float bottom = _heights[y0, x0] + (_heights[y0, x0 + 1] - _heights[y0, x0]) * tx;
            float top = _heights[y0 + 1, x0] + (_heights[y0 + 1, x0 + 1] - _heights[y0 + 1, x0]) * tx;
            return (bottom + (top - bottom) * ty) * _size.y;
        }

        // Unit surface normal from the slope of the interpolated heights, one sample either side.
        public Vector3 GetInterpolatedNormal(float x, float y)
        {
            float step = 1f / (_resolution - 1);
            float dx = (GetInterpolatedHeight(x + step, y) - GetInterpolatedHeight(x - step, y)) / (2f * step * _size.x);
            float dz = (GetInterpolatedHeight(x, y + step) - GetInterpolatedHeight(x, y - step)) / (2f * step * _size.z);
            return new Vector3(-dx, 1f, -dz).normalized;
        }

        // Slope in degrees (0 = flat).
        public float GetSteepness(float x, float y)
        {
            return (float)(Math.Acos(Mathf.Clamp(GetInterpolatedNormal(x, y).y, -1f, 1f)) * 180.0 / Math.PI);
        }
    }

    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public float heightmapPixelError = 5f;
        public float basemapDistance = 1000f;
        public float detailObjectDistance = 80f;

        // The first enabled terrain on an active object.
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain terrain in FindObjectsOfType<Terrain>())
                    if (terrain.enabled) return terrain;
                return null;
            }
        }

        // Height of the surface below a world position, relative to the terrain's position.
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            Vector3 p = transform.position, s = terrainData.size;
            return terrainData.GetInterpolatedHeight((worldPosition.x - p.x) / s.x, (worldPosition.z - p.z) / s.z);
        }
    }

    // Hit-tested against the height surface rather than its box.
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            min = transform.position;
            max = min + (terrainData != null ? terrainData.size : Vector3.zero);
        }

        // World height of the surface at (x, z); false outside the terrain.
        private bool Surface(float x, float z, out float height)
        {
            Vector3 p = transform.position, s = terrainData.size;
            float u = (x - p.x) / s.x, v = (z - p.z) / s.z;
            height = 0f;
            if (u < 0f || u > 1f || v < 0f || v > 1f) return false;
            height = p.y + terrainData.GetInterpolatedHeight(u, v);
            return true;
        }

        // Marches along the ray in half-sample steps inside the terrain's box, then refines the crossing.
        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.up;
            if (terrainData == null) return false;
            Vector3 min, max, r = new Vector3(radius, radius, radius);
            WorldBox(out min, out max);
            min -= r;
            max += r;
            float enter = 0f, exit = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = Physics.Axis(origin, i), d = Physics.Axis(dir, i), lo = Physics.Axis(min, i), hi = Physics.Axis(max, i);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (enter > exit) return false;

            Vector3 scale = terrainData.heightmapScale;
            float step = Math.Max(Math.Min(scale.x, scale.z) * 0.5f, 0.01f);
            float previous = enter;
            if (Above(origin + dir * enter, radius) <= 0f) return false; // starts below the surface
            for (float t = enter + step; ; t += step)
            {
                float at = Math.Min(t, exit);
                if (Above(origin + dir * at, radius) <= 0f)
                {
                    float lo = previous, hi = at;
                    for (int k = 0; k < 20; k++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        if (Above(origin + dir * mid, radius) > 0f) lo = mid; else hi = mid;
                    }
                    distance = hi;
                    Vector3 hit = origin + dir * hi, p = transform.position, s = terrainData.size;
                    normal = terrainData.GetInterpolatedNormal((hit.x - p.x) / s.x, (hit.z - p.z) / s.z);
                    return true;
                }
                if (at >= exit) return false;
                previous = at;
            }
        }

        // How far a sphere's bottom at point is above the surface (positive when outside the terrain).
        private float Above(Vector3 point, float radius)
        {
            float height;
            return Surface(point.x, point.z, out height) ? point.y - radius - height : 1f;
        }

        internal override float SqrDistance(Vector3 point)
        {
            float height;
            if (terrainData == null || !Surface(point.x, point.z, out height)) return base.SqrDistance(point);
            float above = Math.Max(point.y - height, 0f);
            return above * above;
        }
    }
}
