// The host's part (not Unity API), the pointer and the keyboard text: a test acts as the user on
// one named UI object, and the events reach it as Unity's input module delivers them (through
// ExecuteEvents: enter/exit along the hierarchy, press to the nearest handler up the hierarchy,
// pointerPress/pointerDrag set, the EventSystem's selection changed, click on release over the
// same handler, drag with threshold, drop, scroll). No raycasting: the test names the object the
// pointer is over. An inactive object, one whose own graphics are disabled or no raycast targets,
// one under a CanvasGroup that does not block raycasts, or one whose canvas has only disabled
// GraphicRaycasters (a dialog's own, say) gets nothing, as in Unity. The pointer is put at the
// object's centre on screen, and a press or release also presses or releases the mouse button for
// the next frame's Input, as a real click does. Works with or without an EventSystem (without one
// there is no selection). Part of the host's part (see UnityHost.cs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class UnityHost
{
    static PointerEventData pointer;
    static EventSystem pointerSystem;
    static readonly List<string> typedPending = new List<string>(), typedThisFrame = new List<string>();
    static bool pointerHooked;

    static void HookPointer()
    {
        if (pointerHooked) return;
        pointerHooked = true;
        World.Resetting += () =>
        {
            pointer = null;
            pointerSystem = null;
            typedPending.Clear();
            typedThisFrame.Clear();
        };
        // Text typed between frames reaches the focused input field in the next frame only.
        World.FrameUpdate += () =>
        {
            typedThisFrame.Clear();
            typedThisFrame.AddRange(typedPending);
            typedPending.Clear();
        };
    }

    /// <summary>The pointer's event data; made anew (keeping what it is over) when the EventSystem changed between presses.</summary>
    static PointerEventData Data()
    {
        HookPointer();
        var es = EventSystem.current;
        if (pointer != null && (pointerSystem == es || pointer.pointerPress != null || pointer.dragging)) return pointer;
        var old = pointer;
        pointerSystem = es;
        pointer = new PointerEventData(es) { pointerId = -1 };
        if (old != null)
        {
            pointer.position = old.position;
            pointer.pointerEnter = old.pointerEnter;
            pointer.pointerCurrentRaycast = old.pointerCurrentRaycast;
            pointer.hovered.AddRange(old.hovered);
        }
        return pointer;
    }

    /// <summary>
    /// Whether the pointer can reach the object: it is active; if it has graphics of its own, one
    /// of them is enabled and a raycast target; no enabled CanvasGroup above stops raycasts; and
    /// the nearest canvas above that has raycasters has one enabled. (An object with no graphic of
    /// its own is taken as hit where the test names it.)
    /// </summary>
    public static bool PointerCanReach(GameObject target)
    {
        if (target == null || !target.activeInHierarchy) return false;
        var graphics = target.GetComponents<Graphic>();
        if (graphics.Length > 0)
        {
            bool hit = false;
            foreach (var g in graphics) if (g.isActiveAndEnabled && g.raycastTarget) hit = true;
            if (!hit) return false;
        }
        if (!CanvasGroup.GroupsAllow(target, g => g.blocksRaycasts)) return false;
        // A graphic is raycast by its own (nearest) canvas's raycasters, as in Unity; here a canvas
        // with none passes the question to the next canvas up, and with none at all it is reached.
        for (var t = target.transform; t != null; t = t.parent)
        {
            var canvas = t.GetComponent<Canvas>();
            if (canvas == null || !canvas.isActiveAndEnabled) continue;
            var raycasters = t.GetComponents<BaseRaycaster>();
            if (raycasters.Length == 0) continue;
            foreach (var r in raycasters) if (r.isActiveAndEnabled) return true;
            return false;
        }
        return true;
    }

    /// <summary>The object's centre in screen pixels.</summary>
    public static Vector2 ScreenPositionOf(GameObject target)
    {
        if (target.transform is RectTransform rt)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return RectTransformUtility.WorldToScreenPointIn(rt, (corners[0] + corners[2]) / 2f);
        }
        var cam = Camera.main;
        return cam != null ? (Vector2)cam.WorldToScreenPoint(target.transform.position) : (Vector2)target.transform.position;
    }

    static RaycastResult HitOn(GameObject target, Vector2 position)
    {
        BaseRaycaster module = null;
        foreach (var r in target.GetComponentsInParent<BaseRaycaster>())
            if (r.isActiveAndEnabled) { module = r; break; }
        return new RaycastResult { gameObject = target, module = module, screenPosition = position };
    }

    static void MoveTo(PointerEventData data, Vector2 position)
    {
        data.delta = position - data.position;
        data.position = position;
        Input.mousePosition = position;
    }

    // ---- enter and exit ----

    /// <summary>Moves the pointer over target: exit to the objects it leaves, enter to those it comes into.</summary>
    public static void PointerEnter(GameObject target)
    {
        var data = Data();
        if (!PointerCanReach(target)) return;
        MoveTo(data, ScreenPositionOf(target));
        data.pointerCurrentRaycast = HitOn(target, data.position);
        ExitAndEnter(data, target);
    }

    /// <summary>Moves the pointer off target (and its children) to nothing.</summary>
    public static void PointerExit(GameObject target)
    {
        var data = Data();
        if (data.pointerEnter == null || target == null || !data.pointerEnter.transform.IsChildOf(target.transform)) return;
        data.pointerCurrentRaycast = default;
        ExitAndEnter(data, null);
    }

    static void ExitAndEnter(PointerEventData data, GameObject newEnter)
    {
        if (newEnter == null || data.pointerEnter == null)
        {
            foreach (var h in data.hovered.ToArray()) ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
            data.hovered.Clear();
            if (newEnter == null)
            {
                data.pointerEnter = null;
                return;
            }
        }
        if (data.pointerEnter == newEnter) return;
        Transform common = null;
        for (var a = data.pointerEnter != null ? data.pointerEnter.transform : null; a != null && common == null; a = a.parent)
            if (newEnter.transform.IsChildOf(a)) common = a;
        if (data.pointerEnter != null)
        {
            for (var t = data.pointerEnter.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Remove(t.gameObject);
            }
        }
        data.pointerEnter = newEnter;
        for (var t = newEnter.transform; t != null && t != common; t = t.parent)
        {
            ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            data.hovered.Add(t.gameObject);
        }
    }

    // ---- press, release, click ----

    /// <summary>
    /// Presses on target (entering it first): the selection is cleared if target's select handler
    /// is not the selected object, pointer-down goes to the nearest handler up the hierarchy, and a
    /// drag handler gets initialize-potential-drag. False if the pointer cannot reach target.
    /// </summary>
    public static bool PointerDown(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        var data = Data();
        if (!PointerCanReach(target)) return false;
        PointerEnter(target);
        data.button = button;
        data.eligibleForClick = true;
        data.delta = Vector2.zero;
        data.dragging = false;
        data.useDragThreshold = true;
        data.pressPosition = data.position;
        data.pointerPressRaycast = data.pointerCurrentRaycast;
        data.scrollDelta = Vector2.zero;
        data.Reset();
        Input.QueueDown(KeyCode.Mouse0 + (int)button, EventModifiers.None);

        var es = EventSystem.current;
        if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != es.currentSelectedGameObject)
            es.SetSelectedGameObject(null, data);

        var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
        var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
        if (pressed == null) pressed = click;
        float now = Time.unscaledTime;
        if (pressed != null && pressed == data.lastPress && now - data.clickTime < 0.3f) data.clickCount++;
        else data.clickCount = 1;
        data.clickTime = now;
        data.pointerPress = pressed;
        data.rawPointerPress = target;
        data.pointerClick = click;
        data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
        if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        return true;
    }

    /// <summary>
    /// Moves the pressed pointer by delta (screen pixels): past the EventSystem's drag threshold
    /// the drag begins (the pressed object, if not the dragged one, gets pointer-up and loses its
    /// click), then the drag handler gets the drag.
    /// </summary>
    public static void PointerMove(Vector2 delta)
    {
        var data = Data();
        MoveTo(data, data.position + delta);
        if (data.pointerDrag == null || !data.IsPointerMoving()) return;
        if (!data.dragging)
        {
            var es = EventSystem.current;
            float threshold = es != null ? es.pixelDragThreshold : 10;
            if (!data.useDragThreshold || (data.pressPosition - data.position).sqrMagnitude >= threshold * threshold)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
        }
        if (!data.dragging) return;
        if (data.pointerPress != data.pointerDrag)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
        }
        ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
    }

    /// <summary>
    /// Releases the pointer over overObject (by default the object it was pressed on): pointer-up
    /// to the pressed object, then a click if the release is over the same click handler and the
    /// press is still eligible, else a drop after a drag; then the drag ends.
    /// </summary>
    public static void PointerUp(GameObject overObject = null)
    {
        var data = Data();
        var over = overObject != null ? overObject : data.pointerCurrentRaycast.gameObject;
        if (over != null && !PointerCanReach(over)) over = null;
        Input.QueueUp(KeyCode.Mouse0 + (int)data.button, EventModifiers.None);

        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
        var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
        if (data.pointerClick != null && data.pointerClick == clickHandler && data.eligibleForClick)
            ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
        else if (data.pointerDrag != null && data.dragging)
            ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);

        data.eligibleForClick = false;
        data.pointerPress = null;
        data.rawPointerPress = null;
        data.pointerClick = null;
        if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
        data.dragging = false;
        data.pointerDrag = null;
        if (over != data.pointerEnter)
        {
            if (over != null) PointerEnter(over);
            else ExitAndEnter(data, null);
        }
    }

    /// <summary>Press and release on target: what a click does. False if the pointer cannot reach it.</summary>
    public static bool Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        if (!PointerDown(target, button)) return false;
        PointerUp(target);
        return true;
    }

    /// <summary>
    /// Presses on target, moves by delta (screen pixels) and releases over target. The pointer
    /// first moves to the drag threshold (the EventSystem's pixelDragThreshold, 10 by default),
    /// where the drag begins, then the rest of the way in steps. As in Unity, a handler that keeps
    /// the threshold (a ScrollRect) follows from where the drag began, so it moves by delta less
    /// the threshold; one that turns it off (a Slider) follows the whole way.
    /// </summary>
    public static bool Drag(GameObject target, Vector2 delta, int steps = 1)
    {
        if (!PointerDown(target)) return false;
        var es = EventSystem.current;
        float threshold = es != null ? es.pixelDragThreshold : 10;
        var rest = delta;
        if (pointer.useDragThreshold && delta.magnitude > threshold && threshold > 0)
        {
            var first = delta.normalized * threshold;
            PointerMove(first);
            rest = delta - first;
        }
        steps = Mathf.Max(1, steps);
        if (rest.sqrMagnitude > 0)
            for (int i = 0; i < steps; i++) PointerMove(rest / steps);
        PointerUp(target);
        return true;
    }

    /// <summary>The wheel over target (entering it first): the nearest scroll handler up the hierarchy gets it (y &gt; 0 is up).</summary>
    public static bool ScrollOn(GameObject target, Vector2 scrollDelta)
    {
        var data = Data();
        if (!PointerCanReach(target)) return false;
        PointerEnter(target);
        data.scrollDelta = scrollDelta;
        Input.mouseScrollDelta = scrollDelta;
        var handler = ExecuteEvents.GetEventHandler<IScrollHandler>(target);
        ExecuteEvents.ExecuteHierarchy(handler, data, ExecuteEvents.scrollHandler);
        data.scrollDelta = Vector2.zero;
        return handler != null;
    }

    /// <summary>
    /// The Submit key on target: it becomes the EventSystem's selected object (if there is one)
    /// and gets the submit event, as the input module sends it to the selection.
    /// </summary>
    public static bool Submit(GameObject target)
    {
        if (target == null || !target.activeInHierarchy) return false;
        var es = EventSystem.current;
        if (es != null && es.currentSelectedGameObject != target) es.SetSelectedGameObject(target);
        return ExecuteEvents.Execute(target, new BaseEventData(es), ExecuteEvents.submitHandler);
    }

    /// <summary>
    /// Chooses an item of a TMP_Dropdown as the user does: clicks it open, then picks the item at
    /// index (the value is set, onValueChanged fires if it changed, and the list closes).
    /// </summary>
    public static bool ChooseOption(GameObject dropdown, int index)
    {
        var d = dropdown != null ? dropdown.GetComponent<TMPro.TMP_Dropdown>() : null;
        if (d == null || !Click(dropdown) || !d.IsExpanded) return false;
        d.ChooseItem(index);
        return true;
    }

    // ---- typed text ----

    /// <summary>
    /// Text the user types: the focused input field takes it in the next frame ('\b' deletes, '\n'
    /// submits). Keys pressed with PressKey type as well.
    /// </summary>
    public static void TypeText(string text)
    {
        HookPointer();
        if (!string.IsNullOrEmpty(text)) typedPending.Add(text);
    }

    /// <summary>This frame's typed text, taken by the one focused input field that asks first.</summary>
    internal static string[] TakeTypedText()
    {
        var all = typedThisFrame.ToArray();
        typedThisFrame.Clear();
        return all;
    }
}
