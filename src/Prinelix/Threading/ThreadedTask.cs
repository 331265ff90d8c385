using System.Threading;

namespace Prinelix.Threading
{
    /// <summary>
    /// Work that runs off the main thread: Start runs ThreadFunction on a worker thread, and
    /// IsDone turns true once it has returned.
    /// </summary>
    public abstract class ThreadedTask
    {
        private volatile bool _isDone;

        public bool IsDone { get { return _isDone; } }

        public void Start()
        {
            _isDone = false;
            var thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Run()
        {
            try
            {
                ThreadFunction();
            }
            finally
            {
                _isDone = true;
            }
        }

        protected abstract void ThreadFunction();
    }
}
