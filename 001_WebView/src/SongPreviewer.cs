/*
 * Plays a clip on one AudioSource for a set number of seconds. A new request stops the previous
 * timer before starting, and disabling the component stops both the timer and the playback.
 */
using UnityEngine;

public class SongPreviewer : MonoBehaviour
{
	[SerializeField] AudioSource audioSource = default;
	
	Coroutine playSoundCoroutine;
	
	void OnValidate()
	{
		// When no source is assigned, the editor fills the field from this object or one of its
		// parents.
		if (audioSource == null)
			audioSource = GetComponentInParent<AudioSource>();
	}
	
	void OnDisable()
	{
		if (playSoundCoroutine != null) StopCoroutine(playSoundCoroutine);
		StopPlaying();
	}
	
	public void PlaySound(AudioClip clip, float duration)
	{
		if (playSoundCoroutine != null) StopCoroutine(playSoundCoroutine);
		playSoundCoroutine = StartCoroutine(PlayForDuration(clip, duration));
	}
	
	System.Collections.IEnumerator PlayForDuration(AudioClip clip, float duration)
	{
		StartPlaying(clip);
		yield return new WaitForSeconds(duration);
		StopPlaying();
		
		// The handle is cleared at the end, so later stop calls never target a finished coroutine.
		playSoundCoroutine = null;
	}
	
	void StartPlaying(AudioClip clip)
	{
		audioSource.clip = clip;
		audioSource.Play();
	}
	
	void StopPlaying()
	{
		audioSource.Stop();
		audioSource.clip = null;
	}
}
