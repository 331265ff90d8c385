/*
 * Wraps text in a rich-text color tag; the color is hex without the '#', such as "ff0000".
 */
using UnityEngine;
using UnityEngine.UI;

using Prinelix.Crafting;

namespace Prinelix.Utilities.UGUI
{
    public static class UGUITools 
    {
        public static string FormatColor (this string text, string color)
        {
            return string.Format ("<color=#{0}>{1}</color>", color, text);
        }
    }
}
