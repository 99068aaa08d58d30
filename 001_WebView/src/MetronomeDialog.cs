/*
 * Opens the metronome dialog from its MiniApps resource path, with an optional exit callback.
 */
using UnityEngine;

public class MetronomeDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    public static MetronomeDialog Create(System.Action onExit = null)
    {
        return (MetronomeDialog)Dialog.Create("Dialogs/MiniApps/Metronome", onExit);
    }
}
