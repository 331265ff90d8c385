/*
 * Exposes the required RawImage, fetched lazily on the first get. The setter replaces the cached
 * reference with the value it is given.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	[RequireComponent(typeof(RawImage))]
	public class TextureViewPresenter : ViewPresenter
	{
		private RawImage _rawImage;

		public RawImage RawImage
		{
			get
			{
				if (!_rawImage)
				{
					_rawImage = GetComponent<RawImage>();
				}

				return _rawImage;
			}
			set 
			{
				if (!_rawImage)
				{
					_rawImage = GetComponent<RawImage>();
				}

				_rawImage = value;
			}
		}
	}
}
