/*
 * Opens the percussion library dialog from its MiniApps resource path, with an optional exit
 * callback.
 */
using UnityEngine;

public class PercussionLibraryDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    public static PercussionLibraryDialog Create(System.Action onExit = null)
    {
        return (PercussionLibraryDialog)Dialog.Create("Dialogs/MiniApps/PercussionLibrary", onExit);
    }
}
