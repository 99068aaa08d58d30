/*
 * Opens the tube jammer dialog from its MiniApps resource path and casts the result; onExit is
 * passed through unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TubeJammerDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    [Header("Buttons")]

    [Header("Dialog Elements")]
    [SerializeField] TextMeshProUGUI appNameText;

    public static TubeJammerDialog Create(System.Action onExit = null)
    {
        return (TubeJammerDialog)Dialog.Create("Dialogs/MiniApps/TubeJammer", onExit);
    }
}
