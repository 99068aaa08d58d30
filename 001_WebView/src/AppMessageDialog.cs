/*
 * Shows a one-button message dialog. The base factory builds it first, then the message and,
 * optionally, the button label are filled in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class AppMessageDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;
    [SerializeField] TMPro.TextMeshProUGUI messageTextObject;
    [SerializeField] TMPro.TextMeshProUGUI buttonTextObject;

    new public static AppMessageDialog Create(string messageText, string buttonText, Action onExit = null, Action onCancel = null)
    {
        AppMessageDialog dialog = (AppMessageDialog)Dialog.Create("Dialogs/AppMessageDialog", onExit, onCancel, true, 1);
        dialog.messageTextObject.text = messageText;
        // A null or empty label leaves the prefab's own button text in place, so callers can pass
        // either to keep the default.
        if(buttonText != null && buttonText != ""){
            dialog.buttonTextObject.text = buttonText;
        }
        return dialog;
    }
}
