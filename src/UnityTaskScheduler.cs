/*
 * Runs tasks on a thread the caller chooses. QueueTask only records tasks; Activate installs the
 * paired context on the current thread, then drains queued tasks and posted continuations there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public class UnityTaskScheduler : TaskScheduler
{
    private readonly LinkedList<Task> queue = new LinkedList<Task>();

    public string Name { get; }

    public UnitySynchronizationContext Context {get;}

    public UnityTaskScheduler(string name)
    {
        Name = name;
        Context = new UnitySynchronizationContext(name);
    }

    public void Activate()
    {
        SynchronizationContext.SetSynchronizationContext(Context);
        Context.Activate();

        // Run the tasks that were queued since the last activation.
        ExecutedPendingTasks();

        // Also execute any pending result continuations.
        Context.ExecutePendingContinuations();
    }

    protected override IEnumerable<Task> GetScheduledTasks()
    {
        lock (queue)
            return queue.ToArray();
    }

    protected override void QueueTask(Task task)
    {
        lock (queue)
            queue.AddLast(task);
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        // Inline execution happens only on a thread where Activate installed this context;
        // elsewhere the task stays queued.
        if (Context != SynchronizationContext.Current)
            return false;

        // Removed so the drain loop never dequeues a task that has already run here.
        if (taskWasPreviouslyQueued)
            lock (queue)
                queue.Remove(task);

        return base.TryExecuteTask(task);
    }

    private void ExecutedPendingTasks()
    {
        while (true)
        {
            Task task;

            // Only the dequeue is locked; the task runs outside the lock, so it can queue more
            // tasks, which this loop also runs.
            lock (queue)
            {
                if (queue.Count == 0)
                    break;

                task = queue.First.Value;
                queue.RemoveFirst();
            }

            if (task != null)
            {
                var executed = TryExecuteTask(task);
                // TryExecuteTask returns false for a task already run elsewhere, which aborts the
                // drain.
                if (!executed)
                    throw new InvalidOperationException();
            }
        }
    }
}
