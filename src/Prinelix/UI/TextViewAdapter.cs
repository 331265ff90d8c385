/*
 * Wraps the required Text component, fetched lazily, so callers can set its string and color.
 * Enable switches only the Text component on or off, and the GameObject stays active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	[RequireComponent(typeof(Text))]
	public class TextViewAdapter : ViewPresenter
	{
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
            get { return TextField.color; }
            set { TextField.color = value; }
        }

        public virtual void Enable(bool enable)
        {
            TextField.enabled = enable;
        }
	}
}
