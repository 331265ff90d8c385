// Stand-in for uTools' UI tweens (absent): the components keep their settings; nothing is animated.
using UnityEngine;

namespace uTools
{
    public class uTweenScale : MonoBehaviour
    {
        public float duration = 1f;
    }

    public class uTweenAlpha : MonoBehaviour { }
}
