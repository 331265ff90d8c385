namespace Prinelix.Crafting
{
    /// <summary>
    /// Polls the input handlers. A handler that takes control is the only one polled until control
    /// is released.
    /// </summary>
    public interface IInputController
    {
        void TakeControl(IInputHandler handler);
        void ReleaseControl();
    }
}
