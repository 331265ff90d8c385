// Level 3, the map editor.
using UnityEngine;

namespace Host
{
    public static class EditorLevel
    {
        public static void Build()
        {
            Rigs.MainCamera();
            Widgets.EventSystem();
            Rigs.Systems();
            Rigs.Console();
            Menus.Canvas();
        }
    }
}
