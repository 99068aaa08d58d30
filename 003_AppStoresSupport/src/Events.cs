/*
 * A static event bus keyed by type: listeners register per event type as one combined delegate,
 * and Raise calls them with the event object. EventListenersPack is a component added to a
 * script's GameObject. It records how to unregister each listener it adds and removes them all
 * when that object is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventListenersPack : MonoBehaviour
{
    private GameObject go;

    private List<Action> removalActions = new List<Action>();

    public EventListenersPack AddListener<T>(Action<T> listener)
    {
        Events.AddListener(listener);

        // Captures the exact delegate, so OnDestroy removes the same listener that was added.
        removalActions.Add(() => Events.RemoveListener(listener));

        return this;
    }

    private void removeListeners()
    {
        foreach (var action in removalActions)
        {
            action();
        }

        removalActions.Clear();
    }

    private void OnDestroy()
    {
        removeListeners();
    }
}

public class Events
{
    /// <summary>
    /// Holds one multicast Action&lt;T&gt; per event type, stored as object and cast back using the
    /// same T as the key.
    /// </summary>
    private static Dictionary<Type, object> listenersForEachType = new Dictionary<Type, object>();

    public static EventListenersPack AddListenersPack(MonoBehaviour script)
    {
        return script.gameObject.AddComponent<EventListenersPack>();
    }

    public static void AddListener<T>(Action<T> listener)
    {
        object entry;

        if (listenersForEachType.TryGetValue(typeof(T), out entry))
        {
            Action<T> action = (Action<T>)entry;
            action += listener;
            // Delegates are immutable, so the combined delegate has to be written back into the
            // dictionary.
            listenersForEachType[typeof(T)] = action;
        }
        else
        {
            listenersForEachType[typeof(T)] = listener;
        }
    }

    public static void RemoveListener<T>(Action<T> listener)
    {
        object entry;

        if (listenersForEachType.TryGetValue(typeof(T), out entry))
        {
            Action<T> action = (Action<T>)entry;
            action -= listener;

            if (action != null)
            {
                listenersForEachType[typeof(T)] = action;
            }
            else
            {
                // Dropping the entry when its last listener is removed keeps Raise from invoking a
                // null delegate.
                listenersForEachType.Remove(typeof(T));
            }
        }
        else
        {
            throw new Exception(string.Format("Trying to RemoveListener of type {0} but listener is not registered", typeof(T)));
        }
    }

    public static void Raise<T>(T e)
    {
        object entry;

        // Raising a type that has no listeners does nothing.
        if (listenersForEachType.TryGetValue(typeof(T), out entry))
        {
            Action<T> action = (Action<T>)entry;
            action(e);
        }
    }
}
