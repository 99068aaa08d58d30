/*
 * Shows a confirmation dialog with caller-given text, handing the confirm and cancel callbacks to
 * the base dialog factory.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class AppConfirmationDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;
    [SerializeField] TMPro.TextMeshProUGUI confirmationTextObject;

    new public static AppConfirmationDialog Create(string confirmationText, Action OnConfirm=null, Action OnCancel=null)
    {
        // The cast throws if the component built from this prefab is not an AppConfirmationDialog.
        AppConfirmationDialog dialog = (AppConfirmationDialog)Dialog.Create("Dialogs/AppConfirmationDialog", OnConfirm, OnCancel, true, 1);
        dialog.confirmationTextObject.text = confirmationText;
        return dialog;
    }
}
