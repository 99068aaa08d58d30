/*
 * Opens the drums sequencer dialog from its MiniApps resource path, with an optional exit
 * callback.
 */
using UnityEngine;

public class DrumsSequencerDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    public static DrumsSequencerDialog Create(System.Action onExit = null)
    {
        return (DrumsSequencerDialog)Dialog.Create("Dialogs/MiniApps/DrumsSequencer", onExit);
    }
}
