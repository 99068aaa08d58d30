/*
 * Creates the message dialog through Dialog.Create with the optional onExit callback, then writes
 * messageText into its text component.
 */
using System;
using UnityEngine;
using TMPro;

public class MessageDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    [SerializeField] TextMeshProUGUI messageTextObject;

    public static MessageDialog Create(string messageText, Action onExit = null)
    {
        MessageDialog dialog = (MessageDialog)Dialog.Create("Dialogs/MessageDialog", onExit);
        dialog.messageTextObject.text = messageText;

        return dialog;
    }
}
