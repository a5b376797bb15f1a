using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Static event bus: listeners per IVGameEventEnum, called in the order they were added.
/// </summary>
public static class IVGameEvent
{
    private static readonly Dictionary<IVGameEventEnum, UnityAction> _events = new Dictionary<IVGameEventEnum, UnityAction>();

    public static void AddListener(IVGameEventEnum gameEvent, UnityAction listener)
    {
        _events.TryGetValue(gameEvent, out UnityAction listeners);
        _events[gameEvent] = listeners + listener;
    }

    public static void RemoveListener(IVGameEventEnum gameEvent, UnityAction listener)
    {
        if (_events.TryGetValue(gameEvent, out UnityAction listeners))
        {
            _events[gameEvent] = listeners - listener;
        }
    }

    /// <summary>
    /// Calls the listeners registered when the event is raised; a listener added or removed by
    /// another listener takes effect from the next raise.
    /// </summary>
    public static void RaiseEvent(IVGameEventEnum gameEvent)
    {
        if (_events.TryGetValue(gameEvent, out UnityAction listeners))
        {
            listeners?.Invoke();
        }
    }
}
