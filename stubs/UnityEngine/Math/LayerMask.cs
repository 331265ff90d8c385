// Stand-in for UnityEngine's LayerMask (engine is absent): a 32-bit layer mask, and the layer-name table (Unity's built-in names until the host sets more).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly string[] s_Table = CreateTable();

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        private static string[] CreateTable()
        {
            string[] table = new string[32];
            for (int i = 0; i < 32; i++) table[i] = i < s_Names.Length ? s_Names[i] : "";
            return table;
        }

        // Not Unity API: names a layer (0..31) as the project's Tags and Layers settings would.
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer));
            s_Table[layer] = layerName ?? "";
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Table[layer] : ""; }

        // Index of the named layer, or -1.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Table, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
