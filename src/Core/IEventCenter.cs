using System;

namespace Core;

/// <summary>
/// Hands each published argument to the handlers subscribed under exactly that event name.
/// </summary>
public interface IEventCenter
{
    void Subscribe(string eventName, Action<object> handler);

    /// <summary>
    /// Calls every handler subscribed under eventName with args; does nothing when there is none.
    /// </summary>
    void Publish(string eventName, object args);
}
