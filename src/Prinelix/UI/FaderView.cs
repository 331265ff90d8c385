/*
 * Exposes the black image that Fader animates.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public class FaderView : MonoBehaviour
    {
        public ImageViewAdapter BlackImage;
    }
}
