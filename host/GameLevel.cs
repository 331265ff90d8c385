// Level 2, the game: the systems, the sky, the player, the world of 25 zones and the HUD.
using UnityEngine;

namespace Host
{
    public static class GameLevel
    {
        public static void Build()
        {
            Rigs.MainCamera();
            Widgets.EventSystem();
            // The player first: the world and the sound look for it when they wake.
            PlayerRig.Build();
            Rigs.Systems();
            Rigs.Sky();
            WeatherRig.Build();
            Rigs.Console();
            Menus.Canvas();
            WorldRig.Build();
        }
    }
}
