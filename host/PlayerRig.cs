// The player rig of levels 1 and 2: the object tagged "Player" with its movement, statistics, camera and
// input handlers.
using UnityEngine;

namespace Host
{
    public static class PlayerRig
    {
        public static GameObject Build()
        {
            GameObject go = Scene.Create("Player");
            go.tag = "Player";
            go.SetActive(true);
            return go;
        }
    }
}
