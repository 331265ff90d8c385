/*
 * Base class for the view components. Show and Hide raise ViewShow and ViewHide. Subclasses
 * override them to change what is visible and call the base versions so the events still fire.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
	[Serializable]
	public abstract class ViewPresenter : MonoBehaviour
	{
		public delegate void ViewEventHandler();

		public event ViewEventHandler ViewShow;
		public event ViewEventHandler ViewHide;

		protected virtual void OnViewShow()
		{
			var handler = ViewShow;
			if (handler != null)
			{
				handler();
			}
		}

		protected virtual void OnViewHide()
		{
			var handler = ViewHide;
			if (handler != null)
			{
				handler();
			}
		}

		public virtual void Show() 
		{
			OnViewShow();
		}

		public virtual void Hide()
		{
			OnViewHide();
		}
	}
}
