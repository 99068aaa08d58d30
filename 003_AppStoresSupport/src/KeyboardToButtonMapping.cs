/*
 * Each frame while the nearest FocusableObject holding this object is focused, every listed key
 * pressed that frame sends a submit event to this object, as a button press would.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardToButtonMapping : MonoBehaviour {
	[SerializeField]
	private List<KeyCode> keys;

	private GameObject focusedParent;

	private void Start() {
		// Needs a FocusableObject on this object or one of its ancestors, or this line throws.
		focusedParent = GetComponentInParent<FocusableObject>().gameObject;
	}

	private void Update() {
		if (FocusSystem.IsFocusedObject(focusedParent)) {
			foreach (var key in keys) {
				if (Input.GetKeyDown(key)) {
					ExecuteEvents.Execute<ISubmitHandler>(
						gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler
					);
				}
			}
		}
		
	}
}
