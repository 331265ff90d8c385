/*
 * Creates dialogue windows from a prefab under one container through a scene-wide single instance.
 * The static Show overloads forward to that instance, which fills title, message, buttons, icon
 * and type on the new DialogueBoxViewPresenter and returns it so callers can subscribe to its
 * events or destroy it. Show needs an active DialogueBox whose Awake has already run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Prinelix.Utilities;

namespace Prinelix.UI
{
	public class DialogueBox : MonoBehaviour 
	{
		// Singleton Instace
		private static DialogueBox _Instance;
		private static DialogueBox Instance { get { return _Instance; } }

		#region Inspector Assigned

		[SerializeField] 
		private GameObject _dialoguePrefab;
		[SerializeField] 
		private GameObject _dialogueContainer;
		#endregion Inspector Assigned

		/// <summary>
		/// The first DialogueBox to wake becomes the instance; any later one is passed to
		/// BravaNia.Destroy and returns before it can replace _Instance.
		/// </summary>
		private void Awake()
		{
			if (_Instance)
			{
				BravaNia.Destroy(this);
				return;
			}
			
			_Instance = this;
		}

		private DialogueBoxViewPresenter _Show(string title, string message, DialogueButton buttons, DialogueIcon icon, DialogueType type)
		{
			var obj = Instantiate(_dialoguePrefab);
			// Passing false keeps the prefab's local layout instead of its world position when it
			// joins the container.
			obj.transform.SetParent(_dialogueContainer.transform, false);
			
			var dialogue = obj.GetComponent<DialogueBoxViewPresenter>();
			dialogue.Title.Text = title;
			dialogue.Message.Text = message;
			dialogue.SetButtons(buttons);
			dialogue.SetIcon(icon);
			dialogue.SetType(type);

			// Input dialogues get keyboard focus on their field at once, so the user can type
			// without clicking.
			if (type == DialogueType.Input)
			{
				EventSystem.current.SetSelectedGameObject(dialogue.InputField.gameObject);
			}

			return dialogue;
		}
		/// <summary>
		/// Same steps as the overload above, but the three custom action labels are assigned before
		/// SetButtons runs.
		/// </summary>
		private DialogueBoxViewPresenter _Show(string title, string message, string action1, string action2, string action3, DialogueButton buttons, DialogueIcon icon, DialogueType type)
		{
			var obj = Instantiate(_dialoguePrefab);
			obj.transform.SetParent(_dialogueContainer.transform, false);

			var dialogue = obj.GetComponent<DialogueBoxViewPresenter>();
			dialogue.Title.Text = title;
			dialogue.Message.Text = message;
			dialogue.Action1 = action1;
			dialogue.Action2 = action2;
			dialogue.Action3 = action3;
			dialogue.SetButtons(buttons);
			dialogue.SetIcon(icon);
			dialogue.SetType(type);

			if (type == DialogueType.Input)
			{
				EventSystem.current.SetSelectedGameObject(dialogue.InputField.gameObject);
			}

			return dialogue;
		}

		public static DialogueBoxViewPresenter Show(string title, string message, DialogueButton buttons = DialogueButton.Ok, DialogueIcon icon = DialogueIcon.None, DialogueType type = DialogueType.Base)
		{
			return Instance._Show(title, message, buttons, icon, type);
		}
		/// <summary>
		/// Custom labels always use DialogueButton.Custom, so this overload takes no buttons
		/// argument.
		/// </summary>
		public static DialogueBoxViewPresenter Show(string title, string message, string action1, string action2, string action3, DialogueIcon icon = DialogueIcon.None, DialogueType type = DialogueType.Base)
		{
			return Instance._Show(title, message, action1, action2, action3, DialogueButton.Custom, icon, type);
		}
	}
}
