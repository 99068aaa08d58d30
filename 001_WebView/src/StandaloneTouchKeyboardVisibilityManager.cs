/*
 * In touch input mode, checks the UI focus every frame. When focus moves to a TMP input field it
 * opens the standalone touch keyboard, and when it moves to anything else, including nothing, it
 * closes it.
 */
using DG.Tweening.Plugins;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StandaloneTouchKeyboardVisibilityManager : MonoBehaviour {
    GameObject lastFocusedObject;

    private void Update() {
        if (PointerInput.InputMode != InputMode.Touch) {
            return;
        }
        var focused = EventSystem.current.currentSelectedGameObject;
        // Comparing with the last focus makes open or close fire once per focus change rather than
        // every frame.
        if (focused != lastFocusedObject) {
            lastFocusedObject = focused;
            if (focused == null || focused.GetComponent<TMP_InputField>() == null) {
                StandaloneTouchKeyboard.CloseTouchKeyboard();
            }
            else {
                StandaloneTouchKeyboard.OpenTouchKeyboard();
            }
        }
    }
}
