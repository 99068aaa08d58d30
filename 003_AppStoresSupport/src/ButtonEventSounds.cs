/*
 * Plays a configured clip on pointer click, press and release, and plays the click clip again on a
 * keyboard or gamepad submit. Each handler skips a clip left unset, and playButtonSound uses the
 * active user's effects volume, or 1 when no user settings are active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonEventSounds : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, ISubmitHandler{

	public AudioClip OnClickSound;
	public AudioClip OnPressSound;
	public AudioClip OnReleaseSound;

	public void OnPointerClick(PointerEventData eventData) {
		if (OnClickSound != null) {
			playButtonSound(OnClickSound);
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (OnPressSound != null) {
			playButtonSound(OnPressSound);
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (OnReleaseSound != null) {
			playButtonSound(OnReleaseSound);
		}
	}

	public void OnSubmit(BaseEventData eventData) {
		if (OnClickSound != null) {
			playButtonSound(OnClickSound);
		}
	}

	private void playButtonSound(AudioClip sound) 
	{
		Selectable selectable = GetComponent<Selectable>();
		// Stays silent while an attached Selectable is not interactable; a button with no
		// Selectable at all still plays.
		if (selectable != null && !selectable.interactable) return;
		SoundsPlayer.PlaySound(sound, UserSettings.Active != null ? UserSettings.Active.EffectsVolume : 1.0f, null, 1f, 0f, false, true);
	}
}
