namespace Prinelix.Threading
{
    /// <summary>
    /// Work meant to run off the main thread; a task puts its work in ThreadFunction.
    /// </summary>
    public abstract class ThreadedTask
    {
        protected abstract void ThreadFunction();
    }
}
