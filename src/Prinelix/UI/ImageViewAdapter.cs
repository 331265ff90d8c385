/*
 * Wraps the required Image, so callers can set its color, sprite and enabled flag through a
 * ViewPresenter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [RequireComponent(typeof(Image))]
    public class ImageViewAdapter : ViewPresenter
    {
        private Image _image;
        private Image Image
        {
            get
            {
                // The Image is fetched lazily on first use and fetched again if the cached
                // reference reads as destroyed.
                if (!_image)
                {
                    _image = GetComponent<Image>();
                }
                return _image;
            }
        }

        public Color Color
        {
            get { return Image.color; }
            set { Image.color = value; }
        }

        public Sprite Sprite
        {
            get { return Image.sprite; }
            set { Image.sprite = value; }
        }

        public virtual void Enable(bool enabled)
        {
            Image.enabled = enabled;
        }
    }
}
