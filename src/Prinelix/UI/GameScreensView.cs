/*
 * Holds the death screen's group, text and audio clip for GameScreens.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class GameScreensView : MonoBehaviour
    {
        public GameObject DeathScreenGroup;
        public TextViewAdapter DeathPressEscapeText;
        public AudioClip DeathAudioClip;
    }
}
