/*
 * Creates the inline browser dialog and sets its controller's lessonsLevel right after creation,
 * so the value is in place when Start reads it.
 */
using UnityEngine;

public class InlineBrowserDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    [SerializeField] InlineBrowserController InlineBrowserController;

    public static InlineBrowserDialog Create(int lessonLevel)
    {
        InlineBrowserDialog dialog = (InlineBrowserDialog)Create("Dialogs/InlineBrowser");
        dialog.InlineBrowserController.lessonsLevel = lessonLevel;

        return dialog;
    }
}
