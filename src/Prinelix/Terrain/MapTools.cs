using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Prinelix.Terrain
{
    public static class MapTools
    {
        /// <summary>
        /// Makes a name safe as a folder or file name: surrounding spaces are trimmed, inner
        /// whitespace becomes '_' and characters that file names cannot hold are dropped.
        /// </summary>
        public static string FormatNameForSave(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            var invalid = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder();

            foreach (char c in name.Trim())
            {
                if (char.IsWhiteSpace(c))
                    sb.Append('_');
                else if (Array.IndexOf(invalid, c) < 0 && c != '\\' && c != '/' && c != ':')
                    sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// A grey-scale picture of the heights (0 black, 1 white). heights is [row, column], as
        /// TerrainData stores it, so row y becomes pixel row y.
        /// </summary>
        public static Texture2D CreateHeightmapTexture(float[,] heights)
        {
            int height = heights.GetLength(0);
            int width = heights.GetLength(1);

            Texture2D texture = new Texture2D(width, height);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float grey = Mathf.Clamp01(heights[y, x]);
                    texture.SetPixel(x, y, new Color(grey, grey, grey, 1f));
                }
            }

            texture.wrapMode = TextureWrapMode.Clamp;
            texture.Apply();

            return texture;
        }
    }
}
