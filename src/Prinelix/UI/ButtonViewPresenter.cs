using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	[RequireComponent(typeof(Button))]
	public class ButtonViewPresenter : ViewPresenter 
	{
		public event Action Click;

		private Button _button;
		// <summary>
		// Gets the Unity button component.
		// No reference is required on the gameobject.
		// </summary>
		protected Button Button
		{
			get
			{
				// Unity's overloaded bool check also treats a destroyed component as missing, so
				// it is fetched again.
				if (!_button)
				{
					_button = GetComponent<Button>();
				}
				return _button;
			}
		}

		// <summary>
		// Gets or sets the highlight color.
		// </summary>
		public Color Color
		{
			get
			{
				return Button.colors.highlightedColor;
			}
			set
			{
				// ColorBlock is a struct, so it is copied, changed and assigned back; changing
				// Button.colors directly would have no effect.
				var colors = Button.colors;
				colors.highlightedColor = value;
				Button.colors = colors;
			}
		}

		protected virtual void OnClick()
		{
			if (Click != null) Click();
		}

		private void Awake()
		{
			// Clears listeners set in the inspector so a click raises only the Click event.
			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener(OnClick);
		}

		private void OnDestroy()
		{
			// Drops the subscribers so a destroyed button keeps no controller references alive.
			Click = null;
		}

		public void Select()
		{
			Button.Select();
		}

		public virtual void Enable(bool enable)
		{
			Button.interactable = enable;
		}
	}
}
