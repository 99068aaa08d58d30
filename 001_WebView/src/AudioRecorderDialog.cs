/*
 * Opens the audio recorder dialog from its MiniApps resource path, with an optional exit callback.
 */
using UnityEngine;

public class AudioRecorderDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    public static AudioRecorderDialog Create(System.Action onExit = null)
    {
        return (AudioRecorderDialog)Dialog.Create("Dialogs/MiniApps/AudioRecorder", onExit);
    }
}
