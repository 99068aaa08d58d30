/*
 * Builds the credits dialog through the base Create with the "Dialogs/Credits" key and an optional
 * cancel callback, then casts the result back to CreditsDialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField]
    private GameObject dialogBase;

    [Header("Buttons")]
    [SerializeField]
    private Button backButton;

    public static CreditsDialog Create(System.Action onCancel = null)
    {
        return (CreditsDialog)Create("Dialogs/Credits", onCancel);
    }
}
