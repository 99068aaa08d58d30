/// <summary>
/// The button that closed a dialog, which picks the callback run after the closing animation. A
/// dialog closed in another way keeps the default, Confirm.
/// </summary>
public enum DialogCompletionReason
{
    Confirm,
    Cancel
}
