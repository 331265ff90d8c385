namespace Prinelix.Events
{
	/// <summary>
	/// Marker for the game's event classes; EventManager routes them by their exact class.
	/// </summary>
	public interface IEvent
	{
	}
}
