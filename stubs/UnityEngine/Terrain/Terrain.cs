// Stand-in for UnityEngine's Terrain and TerrainData (engine is absent): a real height array with Unity's sampling; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class TerrainData : Object
    {
        private int _resolution = 33;
        private float[,] _heights = new float[33, 33];   // [y, x], 0..1 of size.y
        private Vector3 _size = new Vector3(1000f, 600f, 1000f);

        public int heightmapWidth { get { return _resolution; } }
        public int heightmapHeight { get { return _resolution; } }
        public int heightmapResolution { get { return _resolution; } set { _resolution = value; _heights = new float[value, value]; } }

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

        public Vector3 size { get { return _size; } set { _size = value; } }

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

    // The terrain's collider: rays meet the height surface of its TerrainData from above.
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;

        internal override void LocalBox(out Vector3 c, out Vector3 s) { s = terrainData.size; c = s * 0.5f; }

        // Clips the ray to the terrain's box, steps along it a quarter sample at a time, then halves the step
        // where it passes below the ground. A ray starting below the ground does not hit.
        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 size = terrainData.size, o = origin - transform.position;
            float t0 = 0f, t1 = maxDistance, step = size.x / (terrainData.heightmapResolution - 1) * 0.25f;
            distance = 0f;
            normal = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                float oi = Physics.Axis(o, i), di = Physics.Axis(dir, i), hi = Physics.Axis(size, i);
                if (Math.Abs(di) < 1e-9f) { if (oi < 0f || oi > hi) return false; continue; }
                float ta = -oi / di, tb = (hi - oi) / di;
                t0 = Math.Max(t0, Math.Min(ta, tb));
                t1 = Math.Min(t1, Math.Max(ta, tb));
            }
            for (float t = t0, last = t0; t0 <= t1; last = t, t = Math.Min(t + step, t1))
            {
                if (Above(o + dir * t) < 0f)
                {
                    if (t == 0f) return false;
                    float lo = last, high = t;
                    for (int i = 0; i < 12; i++) { float mid = (lo + high) * 0.5f; if (Above(o + dir * mid) >= 0f) lo = mid; else high = mid; }
                    Vector3 p = o + dir * high;
                    distance = high;
                    normal = terrainData.GetInterpolatedNormal(p.x / size.x, p.z / size.z);
                    return true;
                }
                if (t >= t1) break;
            }
            return false;
        }

        // Overlaps meet the height surface too: over the square, the height above the ground (none below it).
        internal override float SqrDistance(Vector3 point)
        {
            Vector3 p = point - transform.position, size = terrainData.size;
            if (p.x < 0f || p.z < 0f || p.x > size.x || p.z > size.z) return base.SqrDistance(point);
            float above = Above(p);
            return above > 0f ? above * above : 0f;
        }

        // Height of a local point over the ground; outside the terrain's square it is above.
        private float Above(Vector3 p)
        {
            Vector3 size = terrainData.size;
            if (p.x < 0f || p.z < 0f || p.x > size.x || p.z > size.z) return 1f;
            return p.y - terrainData.GetInterpolatedHeight(p.x / size.x, p.z / size.z);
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
    }
}
