/*
 * Static event hub keyed by EventType. Each kind holds one combined delegate: adding combines the
 * callback into it, and removing subtracts the callback and drops the entry once nothing is left.
 * Broadcast casts the stored delegate to the callback shape matching its own arguments and invokes
 * it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件中心：按事件种类登记、移除、广播
/// </summary>
public static class EventCenter
{
    private static Dictionary<EventType, Delegate> m_EventTable = new Dictionary<EventType, Delegate>();

    private static void OnAdding(EventType eventType, Delegate callBack)
    {
        m_EventTable.TryGetValue(eventType, out Delegate d);
        // Combining with no previous entry just stores callBack. Combining callbacks of different
        // delegate types under one kind makes Delegate.Combine throw ArgumentException.
        m_EventTable[eventType] = Delegate.Combine(d, callBack);
    }

    private static void OnRemoving(EventType eventType, Delegate callBack)
    {
        if (!m_EventTable.TryGetValue(eventType, out Delegate d)) return;
        // Delegate.Remove takes out the last occurrence only, so a callback added twice stays
        // registered once.
        d = Delegate.Remove(d, callBack);
        if (d == null) m_EventTable.Remove(eventType);
        else m_EventTable[eventType] = d;
    }

    public static void AddListener(EventType eventType, CallBack callBack) { OnAdding(eventType, callBack); }
    public static void AddListener<T>(EventType eventType, CallBack<T> callBack) { OnAdding(eventType, callBack); }
    public static void AddListener<T, X>(EventType eventType, CallBack<T, X> callBack) { OnAdding(eventType, callBack); }

    /// <summary>
    /// Drops every listener of this kind, whatever its signature.
    /// </summary>
    public static void RemoveListener(EventType eventType) { m_EventTable.Remove(eventType); }
    public static void RemoveListener(EventType eventType, CallBack callBack) { OnRemoving(eventType, callBack); }
    public static void RemoveListener<T>(EventType eventType, CallBack<T> callBack) { OnRemoving(eventType, callBack); }
    public static void RemoveListener<T, X>(EventType eventType, CallBack<T, X> callBack) { OnRemoving(eventType, callBack); }

    public static void Broadcast(EventType eventType)
    {
        // If the stored delegate has another shape, the `as` cast gives null and nothing is
        // called, with no error.
        if (m_EventTable.TryGetValue(eventType, out Delegate d)) (d as CallBack)?.Invoke();
    }

    public static void Broadcast<T>(EventType eventType, T arg)
    {
        if (m_EventTable.TryGetValue(eventType, out Delegate d)) (d as CallBack<T>)?.Invoke(arg);
    }

    public static void Broadcast<T, X>(EventType eventType, T arg1, X arg2)
    {
        if (m_EventTable.TryGetValue(eventType, out Delegate d)) (d as CallBack<T, X>)?.Invoke(arg1, arg2);
    }
}
