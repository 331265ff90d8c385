/*
 * Highlights the selectable object the Raycaster points at. Entering calls Select on it,
 * CheckInput repeats that call on every poll while the object stays targeted, and leaving calls
 * Deselect and forgets it. Awake sets the global rim colour and power used for highlighting.
 * Initialize must run before OnDestroy, which unsubscribes through _raycaster.
 */
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
	public class Selecter : MonoBehaviour, IInputHandler
	{
		[SerializeField] Color _selectedColor;

		IInputController _controller;
		Raycaster _raycaster;

		ISelectable _selectable;

		void Awake()
		{
			Shader.SetGlobalColor("_HighlightRimColor", _selectedColor);
			Shader.SetGlobalFloat("_HighlightRimPower", 1f);
		}

		public void Initialize(IInputController controller, Raycaster raycaster)
		{
			_controller = controller;
			_raycaster = raycaster;

			_raycaster.EnterObject += Raycaster_EnterObject;
			_raycaster.LeaveObject += Raycaster_LeaveObject;
		}

		void OnDestroy()
		{
			_raycaster.EnterObject -= Raycaster_EnterObject;
			_raycaster.LeaveObject -= Raycaster_LeaveObject;
		}

		public void CheckInput()
		{
			if (_selectable.IsNullOrDestroyed() == false)
			{
				_selectable.Selecting?.Select();
			}

		}

		void Raycaster_EnterObject(Prinelix.Crafting.IBase obj)
		{
			// Objects that are not ISelectable become null here, and the checks below skip them.
			_selectable = obj as ISelectable;
			if(_selectable.IsNullOrDestroyed() == false)
			{
				_selectable.Selecting?.Select();
			}
		}

		void Raycaster_LeaveObject(Prinelix.Crafting.IBase obj)
		{
			if (_selectable.IsNullOrDestroyed() == false)
			{
				_selectable.Selecting?.Deselect();
			}
			_selectable = null;
		}

	}
}
