using System;
using System.Collections.Generic;
using UnityEngine;

public static class EventDispatcher
{
    // Listeners of each event, in registration order.
    static Dictionary<EVENT_ID, List<(MonoBehaviour listener, Action<object, object> callback)>> _listeners =
        new Dictionary<EVENT_ID, List<(MonoBehaviour listener, Action<object, object> callback)>>();

    public static void RegisterListener(this MonoBehaviour listener, EVENT_ID id, Action<object, object> callback)
    {
        if (!_listeners.ContainsKey(id))
            _listeners[id] = new List<(MonoBehaviour listener, Action<object, object> callback)>();
        _listeners[id].Add((listener, callback));
    }

    public static void PostEvent(this MonoBehaviour sender, EVENT_ID id, object param = null)
    {
        if (!_listeners.ContainsKey(id))
            return;
        var list = _listeners[id];
        foreach (var entry in list.ToArray())
        {
            // A destroyed listener is skipped, and dropped below.
            if (entry.listener != null)
                entry.callback(sender, param);
        }
        list.RemoveAll(entry => entry.listener == null);
    }

    // Callers pass a newly built lambda, so the listener is matched, not the callback.
    public static void RemoveListener(this MonoBehaviour listener, EVENT_ID id, Action<object, object> callback)
    {
        if (_listeners.ContainsKey(id))
            _listeners[id].RemoveAll(entry => ReferenceEquals(entry.listener, listener));
    }
}
