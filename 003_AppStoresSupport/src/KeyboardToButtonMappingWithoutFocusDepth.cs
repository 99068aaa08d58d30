/*
 * Each frame, every listed key pressed sends a submit event to this object, with no FocusSystem
 * check, so it works whatever has focus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardToButtonMappingWithoutFocusDepth : MonoBehaviour {
    [SerializeField]
    private List<KeyCode> keys;

    private void Update() {
        foreach (var key in keys) {
            if (Input.GetKeyDown(key)) {
                ExecuteEvents.Execute<ISubmitHandler>(
                    gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler
                );
            }
        }
    }
}
