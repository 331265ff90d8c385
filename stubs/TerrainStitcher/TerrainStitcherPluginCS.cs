// Stand-in for the TerrainStitcher plugin's C# side (absent): blends the shared borders of neighbouring
// heightmap patches in a grid so that the tiles meet.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TerrainStitcherPluginCS
{
    private const int BlendSamples = 16;

    public class StitchingPatch
    {
        // Indexed [row (z), column (x)], like TerrainData.GetHeights. A copy of the array passed in.
        public float[,] HeightMap;
        public Vector3 Position;
        public int Biome, X, Y;

        public StitchingPatch(float[,] heightMap, Vector3 position, int biome, int x, int y)
        {
            HeightMap = (float[,])heightMap.Clone();
            Position = position;
            Biome = biome;
            X = x;
            Y = y;
        }
    }

    // Patches are placed by (X, Y): X grows along world x, Y along world z. The heights along every shared
    // edge become the average of both sides, and the change fades out over a few samples inward. All x
    // edges go first, then all z edges; that keeps the x edges and the corners equal.
    public static void StitchTerrainsStreamed(List<StitchingPatch> patches)
    {
        var grid = new Dictionary<(int, int), StitchingPatch>();
        foreach (StitchingPatch patch in patches) grid[(patch.X, patch.Y)] = patch;

        StitchingPatch neighbour;
        foreach (StitchingPatch patch in patches)
        {
            if (grid.TryGetValue((patch.X + 1, patch.Y), out neighbour)) Stitch(patch.HeightMap, neighbour.HeightMap, true);
        }
        foreach (StitchingPatch patch in patches)
        {
            if (grid.TryGetValue((patch.X, patch.Y + 1), out neighbour)) Stitch(patch.HeightMap, neighbour.HeightMap, false);
        }
    }

    // Joins a's last column (alongX) or last row to b's first one.
    private static void Stitch(float[,] a, float[,] b, bool alongX)
    {
        int dim = alongX ? 1 : 0;
        int edgeLength = a.GetLength(1 - dim);
        if (edgeLength != b.GetLength(1 - dim)) return;
        int aLast = a.GetLength(dim) - 1;
        int blend = Math.Min(BlendSamples, Math.Min(a.GetLength(dim), b.GetLength(dim)) / 2);

        for (int e = 0; e < edgeLength; e++)
        {
            float aEdge = Get(a, alongX, e, aLast), bEdge = Get(b, alongX, e, 0);
            float average = (aEdge + bEdge) * 0.5f;
            float aDelta = average - aEdge, bDelta = average - bEdge;
            Set(a, alongX, e, aLast, average);
            Set(b, alongX, e, 0, average);
            for (int i = 1; i < blend; i++)
            {
                float weight = 0.5f * (1f + (float)Math.Cos(Math.PI * i / blend));
                Set(a, alongX, e, aLast - i, Get(a, alongX, e, aLast - i) + aDelta * weight);
                Set(b, alongX, e, i, Get(b, alongX, e, i) + bDelta * weight);
            }
        }
    }

    // e runs along the edge, d across it.
    private static float Get(float[,] map, bool alongX, int e, int d)
    {
        return alongX ? map[e, d] : map[d, e];
    }

    private static void Set(float[,] map, bool alongX, int e, int d, float value)
    {
        if (alongX) map[e, d] = value;
        else map[d, e] = value;
    }
}
