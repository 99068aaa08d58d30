/*
 * Keeps a static stack of focused objects, where the most recently added one holds focus. Each add
 * or remove raises an OnFocusDepthChange carrying that object, but Reset clears the stack without
 * raising anything.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FocusSystem
{
    static List<object> focusedObjectsList = new List<object>();

    public class OnFocusDepthChange { public object gameObject; }

    public static void AddObjectToFocusList(object gameObject)
    {
        focusedObjectsList.Add(gameObject);
        Events.Raise(new OnFocusDepthChange() { gameObject = gameObject });
    }

    public static void RemoveObjectFromFocusList(object gameObject)
    {
        // List.Remove drops only the first matching entry, so an object added twice stays listed
        // once.
        focusedObjectsList.Remove(gameObject);
        Events.Raise(new OnFocusDepthChange() { gameObject = gameObject });
    }

    public static bool IsFocusedObject(object gameObject)
    {
        if (focusedObjectsList.Count == 0) { return false; }
        // Both operands are typed object, so == compares references.
        return focusedObjectsList.Last() == gameObject;
    }

    public static void Reset()
    {
        focusedObjectsList.Clear();
    }
}
