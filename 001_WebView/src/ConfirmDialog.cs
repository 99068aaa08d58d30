/*
 * Creates the confirmation dialog through Dialog.Create with the optional onConfirm callback, then
 * sets the message text on the created instance.
 */
using System;
using UnityEngine;
using TMPro;

public class ConfirmDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    [SerializeField] TextMeshProUGUI messageTextObject;

    public static ConfirmDialog Create(string messageText, Action onConfirm = null)
    {
        ConfirmDialog dialog = (ConfirmDialog)Dialog.Create("Dialogs/ConfirmDialog", onConfirm);
        dialog.messageTextObject.text = messageText;

        return dialog;
    }
}
