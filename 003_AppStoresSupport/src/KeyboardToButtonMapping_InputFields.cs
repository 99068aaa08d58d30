/*
 * Clicks its own GameObject through a submit event whenever any configured key is pressed down.
 * This happens only while its FocusableObject parent is focused and none of the listed TMP input
 * fields is selected. Start subscribes to each field's select and deselect events to keep that one
 * shared flag current, and OnDestroy unsubscribes them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardToButtonMapping_InputFields : MonoBehaviour
{
    [SerializeField] private List<KeyCode> keys;
    [SerializeField] private List<TMP_InputField> inputFields;

    private bool isInputFieldSelected;
    private FocusableObject focusedParent;


    private void Start()
    {
        focusedParent = GetComponentInParent<FocusableObject>();

        foreach (TMP_InputField inputField in inputFields)
        {
            inputField.onSelect.AddListener(SelectInputField);
            inputField.onDeselect.AddListener(DeselectInputField);
        }
    }

    private void OnDestroy()
    {
        foreach (TMP_InputField inputField in inputFields)
        {
            inputField.onSelect.RemoveListener(SelectInputField);
            inputField.onDeselect.RemoveListener(DeselectInputField);
        }
    }

    private void Update()
    {
        if (FocusSystem.IsFocusedObject(focusedParent.gameObject) && !isInputFieldSelected)
        {
            foreach (KeyCode key in keys)
            {
                if (Input.GetKeyDown(key))
                {
                    // Each matching key sends its own submit, so two listed keys pressed in the
                    // same frame trigger it twice.
                    ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
                }
            }
        }
    }


    private void SelectInputField(string s)
    {
        isInputFieldSelected = true;
    }

    private void DeselectInputField(string s)
    {
        isInputFieldSelected = false;
    }
}
