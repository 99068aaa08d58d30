/*
 * Turns keyboard input into file browser dialog actions while the dialog's parent FocusableObject
 * has focus. Awake hooks the select and deselect events of both TMP input fields to track whether
 * the user is typing. Update gives the back, forward and up mappings priority even while a field
 * is selected, and handles the rest only when no field is selected: arrow-key line selection with
 * hold-to-repeat, confirm and cancel. Button mappings are fired by sending a submit event to the
 * mapping's own GameObject, so the submit reaches whatever handler sits on that object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FileBrowserDialogInputManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private FileBrowserDialog dialog;
    [SerializeField] private TMP_InputField pathInputField;
    [SerializeField] private TMP_InputField fileNameInputField;

    [Header("Key Combo Mappings")]
    [SerializeField] private KeyComboMapping backButtonMapping;
    [SerializeField] private KeyComboMapping forwardButtonMapping;
    [SerializeField] private KeyComboMapping upButtonMapping;
    [SerializeField] private KeyComboMapping confirmButtonMapping;
    [SerializeField] private KeyComboMapping cancelButtonMapping;


    /// <summary>
    /// Looked up in Awake when not already set; Update reads it every frame.
    /// </summary>
    private FocusableObject focusedParent;

    /// <summary>
    /// Time of the latest fresh arrow press; repeats start only after keyHoldDelay has passed since
    /// it.
    /// </summary>
    private float startKeyHoldTime;
    /// <summary>
    /// Time of the last selection step, used to space held-key repeats by at least
    /// keyHoldTriggerFrequency.
    /// </summary>
    private float lastKeyHoldTriggerTime;


    /// <summary>
    /// True while either input field is selected; it blocks arrow, confirm and cancel handling so
    /// those keys stay with the field.
    /// </summary>
    private bool isInputFieldSelected;

    /// <summary>
    /// Example: holding Up from t=0 moves one line at once; repeats begin after 0.5 s, at most one
    /// per frame and no closer than 0.025 s apart, so at 60 fps a step comes every other frame.
    /// </summary>
    private const float keyHoldDelay = 0.5f;
    private const float keyHoldTriggerFrequency = 0.025f;


    private void Awake()
    {
        if (focusedParent == null)
        {
            focusedParent = GetComponentInParent<FocusableObject>();
        }

        // Listeners are removed in OnDestroy using the same method references.
        pathInputField.onSelect.AddListener(OnSelectInputField);
        pathInputField.onDeselect.AddListener(OnDeselectInputField);

        fileNameInputField.onSelect.AddListener(OnSelectInputField);
        fileNameInputField.onDeselect.AddListener(OnDeselectInputField);
    }

    private void OnDestroy()
    {
        pathInputField.onSelect.RemoveListener(OnSelectInputField);
        pathInputField.onDeselect.RemoveListener(OnDeselectInputField);

        fileNameInputField.onSelect.RemoveListener(OnSelectInputField);
        fileNameInputField.onDeselect.RemoveListener(OnDeselectInputField);
    }


    private void Update()
    {
        // Nothing is handled unless the dialog's focusable parent currently has focus.
        if (!FocusSystem.IsFocusedObject(focusedParent.gameObject))
        {
            return;
        }

        // Buttons with priority when input fields are focused.

        if (backButtonMapping.GetDown())
        {
            // Returning after a handled mapping means at most one of back, forward or up fires per
            // frame, and nothing below runs that frame.
            ExecuteClick(backButtonMapping.gameObject);
            return;
        }

        if (forwardButtonMapping.GetDown())
        {
            ExecuteClick(forwardButtonMapping.gameObject);
            return;
        }

        if (upButtonMapping.GetDown())
        {
            ExecuteClick(upButtonMapping.gameObject);
            return;
        }


        // The remaining keys act only when no input field is selected.
        if (!isInputFieldSelected)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // A fresh press moves one line and resets both timers, which restarts the hold
                // delay.
                startKeyHoldTime = Time.time;
                lastKeyHoldTriggerTime = Time.time;

                // Fresh presses pass true while held repeats pass false to the same dialog method.
                dialog.SelectPreviousLine(true);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                startKeyHoldTime = Time.time;
                lastKeyHoldTriggerTime = Time.time;

                dialog.SelectNextLine(true);
            }

            else if (Input.GetKey(KeyCode.UpArrow) && Time.time - startKeyHoldTime > keyHoldDelay &&
                     Time.time - lastKeyHoldTriggerTime > keyHoldTriggerFrequency)
            {
                // Held-key repeat fires only after the hold delay and once the repeat interval has
                // elapsed since the last step.
                lastKeyHoldTriggerTime = Time.time;

                dialog.SelectPreviousLine(false);
            }
            else if (Input.GetKey(KeyCode.DownArrow) && Time.time - startKeyHoldTime > keyHoldDelay &&
                     Time.time - lastKeyHoldTriggerTime > keyHoldTriggerFrequency)
            {
                lastKeyHoldTriggerTime = Time.time;

                dialog.SelectNextLine(false);
            }


            // Confirm and cancel are checked separately from the arrow keys, so either can act in
            // the same frame as a line move.
            if (confirmButtonMapping.GetDown())
            {
                // Confirm calls the dialog directly instead of clicking a mapped button.
                dialog.OpenSelected();
            }


            if (cancelButtonMapping.GetDown())
            {
                ExecuteClick(cancelButtonMapping.gameObject);
            }
        }
    }

    private void ExecuteClick(GameObject gameObj)
    {
        // Triggers the object's ISubmitHandler handlers with a PointerEventData built on the
        // current EventSystem.
        ExecuteEvents.Execute(gameObj, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
    }


    private void OnSelectInputField(string s)
    {
        isInputFieldSelected = true;
    }

    private void OnDeselectInputField(string s)
    {
        isInputFieldSelected = false;
    }
}
