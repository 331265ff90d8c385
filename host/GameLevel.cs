// Level 2, the game: the systems, the sky, the world of 25 zones, the player and the HUD.
using UnityEngine;

namespace Host
{
    public static class GameLevel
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
