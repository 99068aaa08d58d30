using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a click sound when its Button is clicked. The profile's sound-effects option sets
/// EnableSounds (SoundProfileController); while the component is disabled, clicks stay silent.
/// </summary>
public class ButtonAddons : MonoBehaviour
{
    public AudioClip ClickSound;
    public bool EnableSounds = true;

    private void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (enabled)
            PlayButtonSound(ClickSound);
    }

    /// <summary>
    /// Plays nothing when sounds are off or no clip is set.
    /// </summary>
    public void PlayButtonSound(AudioClip sound)
    {
        if (!EnableSounds || sound == null)
            return;

        SoundsPlayer.PlaySound(sound);
    }
}
