/*
 * Collects posted callbacks in a thread-safe queue, so they run later on whichever thread calls
 * ExecutePendingContinuations.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

public class UnitySynchronizationContext : SynchronizationContext
{
    private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

    public string Name { get; }

    public event EventHandler Activated;

    public UnitySynchronizationContext(string name)
    {
        Name = name;
    }

    public void Activate()
    {
        // Handlers fire once and the event is then cleared, so a later Activate notifies only
        // handlers added since.
        var activated = Activated;

        if (activated != null)
            activated(this, EventArgs.Empty);
        Activated = null;
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
    }

    public void ExecutePendingContinuations()
    {
        KeyValuePair<SendOrPostCallback, object> current;
        // Callbacks posted during the drain are run in the same loop.
        while (queue.TryTake(out current))
        {
            current.Key(current.Value);
        }
    }
}
