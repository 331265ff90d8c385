// Level 1, the intro: the private jet's crash and the swim to the life raft.
using UnityEngine;

namespace Host
{
    public static class IntroLevel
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
