/*
 * Keeps a list of handlers for each exact event name and calls them synchronously, in subscription
 * order, when that name is published; the private constructor leaves Instance as the shared
 * center.
 */
using System;
using System.Collections.Generic;

namespace Core;

/// <summary>
/// The process-wide event center that modules publish their lifecycle events on.
/// </summary>
public class EventCenter : IEventCenter
{
    public static EventCenter Instance { get; } = new EventCenter();

    private readonly Dictionary<string, List<Action<object>>> _handlers = new Dictionary<string, List<Action<object>>>();

    private EventCenter() { }

    public void Subscribe(string eventName, Action<object> handler)
    {
        // The first subscription to a name creates its list; subscribing the same handler twice
        // makes it run twice.
        if (!_handlers.TryGetValue(eventName, out var handlers))
        {
            _handlers[eventName] = handlers = new List<Action<object>>();
        }
        handlers.Add(handler);
    }

    public void Publish(string eventName, object args)
    {
        if (_handlers.TryGetValue(eventName, out var handlers))
        {
            foreach (var handler in handlers)
            {
                handler(args);
            }
        }
    }
}
