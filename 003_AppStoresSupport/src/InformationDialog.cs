/*
 * A single-message dialog created from a prefab through the base Dialog factory, with an optional
 * confirm button. When the button is hidden, a click on the background confirms instead.
 * Confirming can fade the dialog out and then runs the confirm callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InformationDialog : Dialog
{
    [SerializeField]
    private TextMeshProUGUI dialogText;

    [SerializeField]
    private TextMeshProUGUI confirmLabel;

    [SerializeField]
    private GameObject button;

    private bool fadeOutDialog;

    public static InformationDialog Create(string text, string confirmText = null, Action onConfirm = null, bool fadeOutDialog = true, bool disableConfirmationButton = false)
    {
        InformationDialog dialog = create("Dialogs/Information Dialog", onConfirm) as InformationDialog;

        dialog.dialogText.text = text;
        // Falls back to the localized "ok" label when no confirm text is given.
        dialog.confirmLabel.text = confirmText != null ? confirmText : Language.Get("ok");
        dialog.button.SetActive(!disableConfirmationButton);
        
        if (disableConfirmationButton)
        {
            // needed since there is no more confirm button
            EventTrigger eventTrigger = dialog.BackgroundImage.GetComponent<EventTrigger>();
            EventTrigger.Entry pointerClickEvent = new EventTrigger.Entry();
            pointerClickEvent.eventID = EventTriggerType.PointerClick;
            pointerClickEvent.callback.AddListener((data) => { dialog.OnConfirmButtonClick(); });
            eventTrigger.triggers.Add(pointerClickEvent);
        }

        dialog.fadeOutDialog = fadeOutDialog;
        return dialog;
    }

    public override void OnConfirmButtonClick()
    {
        // Clicks are ignored unless the base dialog reports itself as interactive.
        if (isInteractive)
        {
            if (fadeOutDialog)
            {
                animateBackwards();
            }

            // The callback runs even when fadeOutDialog is false, in which case the dialog stays
            // on screen.
            OnConfirm?.Invoke();
        }
    }
}
