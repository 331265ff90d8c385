/*
 * Wraps a Slider on the same object, fetched lazily. It exposes the slider's value and enables or
 * disables the slider by switching its whole GameObject on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class SliderViewAdapter : ViewPresenter
	{
		private Slider _slider;

		private Slider Slider
		{
			get
			{
				if (!_slider)
				{
					_slider = GetComponent<Slider>();
				}
				return _slider;
			}
		}

		public float Value
		{
			get { return Slider.value; }
			set { Slider.value = value; }
		}

		public virtual void Enable(bool enabled)
		{
			Slider.gameObject.SetActive(enabled);
		}
	}
}
