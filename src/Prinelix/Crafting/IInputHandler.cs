namespace Prinelix.Crafting
{
    /// <summary>
    /// One part of the player's interaction input, polled by the IInputController every frame.
    /// </summary>
    public interface IInputHandler
    {
        void CheckInput();
    }
}
