using System;
using UnityEngine.EventSystems;

/// <summary>
/// Lets code add a listener for one event type to an EventTrigger in one call.
/// </summary>
public static class EventTriggerExtensions
{
    /// <summary>
    /// Adds an entry that calls the callback whenever the trigger receives an event of that type.
    /// </summary>
    public static void AddListener(this EventTrigger eventTrigger, EventTriggerType triggerType, Action<BaseEventData> callback)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = triggerType };
        entry.callback.AddListener(eventData => callback(eventData));
        eventTrigger.triggers.Add(entry);
    }
}
