namespace Renletec.Common.Prism;

using System;
using global::Prism.Events;

/// <summary>
/// Class EventAggregatorRebinder.
/// </summary>
[Obsolete]
public static class EventAggregatorRebinder
{
    /// <summary>
    /// Rebinds the specified target aggregator.
    /// </summary>
    /// <param name="targetAggregator">The target aggregator.</param>
    /// <param name="newAggregator">The new aggregator.</param>
    /// <param name="detachAction">The detach action.</param>
    /// <param name="attachAction">The attach action.</param>
    public static void Rebind(ref IEventAggregator targetAggregator, IEventAggregator newAggregator, Action detachAction, Action attachAction)
    {
        // Passing the aggregator already held does nothing, so detach and attach never run for a
        // no-op rebind. A null new aggregator always goes on, which detaches the old one and
        // leaves the target null.
        if (newAggregator is not null && newAggregator.Equals(targetAggregator)) return;

        // Detach runs while the old aggregator is still in the target, so the action can
        // unsubscribe from it.
        if (targetAggregator is not null && detachAction is not null) detachAction();

        targetAggregator = newAggregator;

        // Attach runs only after the swap, so subscriptions go to the new aggregator.
        if (targetAggregator is not null && attachAction is not null) attachAction();
    }
}
