/*
 * Opens the xylo jammer dialog from its MiniApps resource path and casts the result; onExit is
 * passed through unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XyloJammerDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    [Header("Buttons")]

    [Header("Dialog Elements")]
    [SerializeField] TextMeshProUGUI appNameText;

    public static XyloJammerDialog Create(System.Action onExit = null)
    {
        return (XyloJammerDialog)Dialog.Create("Dialogs/MiniApps/XyloJammer", onExit);
    }
}
