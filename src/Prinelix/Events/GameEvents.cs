/*
 * Defines the message types passed through the event system, each a small IEvent class whose
 * fields are set once by its constructor. Listeners are looked up by the event's runtime type, so
 * each class is its own channel: a listener for FreezeCameraEvent never receives a
 * FreezeMovementEvent, even though both carry only a Freeze flag. OptionsAppliedEvent and
 * ClearUIEvent carry no data, so the event's arrival is the whole message.
 */
using UnityEngine;
using Prinelix.Crafting;

namespace Prinelix.Events
{
	public class OptionsAppliedEvent : IEvent
	{
	}
	
	public class LoadingProgressChangedEvent : IEvent
	{
		public string LoadingMessage;
		
		public LoadingProgressChangedEvent(string message) {
			LoadingMessage = message;
		}
	}
	
	public class FreezeCameraEvent : IEvent
	{
		/// <summary>
		/// One class carries both directions, and the two are told apart only by this flag.
		/// </summary>
		public bool Freeze;
		public FreezeCameraEvent(bool freeze) {
			Freeze = freeze;
		}
	}
	
	public class FreezeMovementEvent : IEvent
	{
		public bool Freeze;
		public FreezeMovementEvent(bool freeze) {
			Freeze = freeze;
		}
	}

	public class FreezeMainMenuEvent : IEvent
	{
		public bool Freeze;
		public FreezeMainMenuEvent(bool freeze) {
			Freeze = freeze;
		}
	}

	public class FreezeWatchMenuEvent : IEvent
	{
		public bool Freeze;
		public FreezeWatchMenuEvent(bool freeze) {
			Freeze = freeze;
		}
	}

	public class FreezeInventoryMenuEvent : IEvent
	{
		public bool Freeze;
		public FreezeInventoryMenuEvent(bool freeze) {
			Freeze = freeze;
		}
	}

	public class FreezeCraftingMenuEvent : IEvent
	{
		public bool Freeze;
		public FreezeCraftingMenuEvent(bool freeze) {
			Freeze = freeze;
		}
	}

	public class FreezeGameInputEvent : IEvent
	{
		public bool Freeze;
		public FreezeGameInputEvent(bool freeze) {
			Freeze = freeze;
		}
	}
	
	public class FreezeUsingEvent : IEvent
	{
		public bool Freeze;
		public FreezeUsingEvent(bool freeze) {
			Freeze = freeze;
		}
	}

	public class CraftingStateChanged : IEvent
	{
		public CrafterState State;
		public CraftingStateChanged(CrafterState state) {
			State = state;
		}
	}

    public class ClearUIEvent : IEvent
	{
    }

    public class PlayAudioEvent : IEvent
	{
		public AudioClip Clip;
		public PlayAudioEvent(AudioClip clip) {
			Clip = clip;
		}
	}
}
