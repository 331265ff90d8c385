/*
 * Provides a button presenter whose text and color live on a Text component. That component is the
 * inspector-assigned field or, if the field is unset, a Text found on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    public class TextButtonViewPresenter : ButtonViewPresenter
    {
        [SerializeField]
        private Text _textField;
        protected Text TextField
        {
            get
            {
                if (!_textField)
                {
                    _textField = GetComponent<Text>();
                }
                return _textField;
            }
        }

        public string Text
        {
            get { return TextField.text; }
            set { TextField.text = value; }
        }

        public Color Color
        {
            get { return TextField.color;}
            set { TextField.color = value; }
        }

        /// <summary>
        /// Tints the label with the button's normal or disabled color at full opacity, so a
        /// disabled color with alpha 0.5 is drawn at alpha 1. It then calls the base Enable.
        /// </summary>
        public override void Enable(bool enable)
        {
            var c = enable
                        ? Button.colors.normalColor
                        : Button.colors.disabledColor;
            c.a = 1f;
			Color = c;
			base.Enable(enable);
		}
    }
}
