/*
 * Exposes the required InputField's text. It also republishes the field's value-change UnityEvent
 * as a C# ValueChanged event, wired in Awake and cleared in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	[RequireComponent(typeof(InputField))]
	public class InputFieldViewPresenter : ViewPresenter
	{
		private InputField _inputField;

		protected InputField InputField
		{
			get
			{
				if (!_inputField)
				{
					_inputField = GetComponent<InputField>();
				}
				return _inputField;
			}
		}

        public string Text
        {
            get { return InputField.text; }
            set { InputField.text = value; }
        }

		public event Action<string> ValueChanged;

		protected virtual void OnValueChanged(string value)
		{
			Action<string> handler = ValueChanged;
			if (handler != null)
			{
				handler(value);
			}
		}

		private void Awake()
		{
			// Runtime listeners are cleared before this handler is added, so each edit raises
			// ValueChanged once from here.
			InputField.onValueChange.RemoveAllListeners();
			InputField.onValueChange.AddListener(OnValueChanged);
		}

		private void OnDestroy()
		{
			ValueChanged = null;
		}
	}
}
