using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays clips through a pool of AudioSource components that grows on demand and never shrinks.
/// Every static method reaches the pool through the single instance set in Awake, so calls before
/// that throw.
/// </summary>
public class SoundsPlayer : MonoBehaviour
{
    //=========================================================================
    [Tooltip("The object where all the AudioSource components will be added. "
             + "If left null, it will use the object with this script.")]
    [SerializeField] private GameObject audioSourcesContainer;
    [SerializeField] private AudioMixerGroup mixerGroup;

    //=========================================================================
    private class AudioSourceWithID
    {
        public string ID;
        public AudioSource AudioSource;
        public bool IsUnstoppable;

        private IEnumerator fadeRoutine;

        /// <summary>
        /// A delay of zero or less starts the clip at once.
        /// </summary>
        public void Play(float delay = 0)
        {
            if (delay > 0)
            {
                AudioSource.PlayDelayed(delay);
            }
            else
            {
                AudioSource.Play();
            }
        }

        public void Fade(float targetVolume, float duration)
        {
            // Fading a source that is not playing does nothing, so a paused source cannot be
            // faded.
            if (AudioSource.isPlaying == false) return;

            fadeRoutine = FadeSound(targetVolume, duration);
            // Coroutines run on the player because this nested class is not a MonoBehaviour. A
            // second fade on the same source starts a second routine and keeps only the newest
            // handle.
            instance.StartCoroutine(fadeRoutine);
        }

        public void Stop()
        {
            // Sources flagged unstoppable ignore both StopAllSounds and StopSoundsWithId, so they
            // only end when the clip finishes.
            if (IsUnstoppable) return;

            if (fadeRoutine != null)
            {
                instance.StopCoroutine(fadeRoutine);
            }
            AudioSource.Stop();
        }

        private IEnumerator FadeSound(float targetVolume, float duration)
        {
            // The rate is fixed from the volume at the start, so going from 1 to 0 over 0.5 s
            // changes the volume by -2 per second.
            var volumeChangePerSecond = (targetVolume - AudioSource.volume) / duration;
            while (AudioSource.volume != targetVolume)
            {
                // While paused the volume holds but the loop keeps waiting, so the fade resumes on
                // unpause.
                if (AudioSource.isPlaying)
                {
                    AudioSource.volume += volumeChangePerSecond * UnityService.deltaTime;

                    // Clamps any overshoot so the exact equality test in the loop can succeed.
                    if (((volumeChangePerSecond > 0) && (AudioSource.volume > targetVolume)) || ((volumeChangePerSecond < 0) && (AudioSource.volume < targetVolume)))
                    {
                        AudioSource.volume = targetVolume;
                    }
                }
                yield return null;
            }

            // A fade down to silence also stops the source, which returns it to the pool.
            if (AudioSource.volume == 0)
            {
                AudioSource.Stop();
            }
        }
    }

    //=========================================================================
    private static SoundsPlayer instance;
    private List<AudioSourceWithID> audioSources = new List<AudioSourceWithID>();
    private const int StartingPoolSize = 4;

    //=====================================
    private void Awake()
    {
        // A second player logs an error and leaves its own pool empty, and all static calls keep
        // going to the first one.
        if (instance != null)
        {
            Debug.LogError("Multiple instances of SoundsPlayer!");
            return;
        }

        for (var i = 0; i < StartingPoolSize; i++)
        {
            CreateAudioSource();
        }
        // Assigned only after the pool exists, so the instance never has an empty pool.
        instance = this;
    }

    //=========================================================================
    public static void PlaySound(AudioClip clip, float volume = 1, float delay = 0, float pitch = 1, bool loop = false, bool isUnstoppable = false, string id = null)
    {
        if (clip == null) return;
        // A zero or negative volume skips playback entirely and takes no source.
        if (volume <= 0) return;

        // Any source that is not playing is reused, including a paused one, which then loses its
        // paused clip.
        var audioSource = instance.GetUnusedAudioSource();

        audioSource.AudioSource.clip = clip;
        audioSource.AudioSource.volume = volume;
        audioSource.AudioSource.pitch = pitch;
        audioSource.AudioSource.loop = loop;

        // The ID is overwritten on reuse. A null ID groups every sound played without one.
        audioSource.ID = id;
        audioSource.IsUnstoppable = isUnstoppable;

        audioSource.Play(delay);
    }

    public static void StopAllSounds()
    {
        foreach (var audioSource in instance.audioSources)
        {
            audioSource.Stop();
        }
    }

    public static void StopSoundsWithId(string id)
    {
        ActOnSoundsWithId(id, source => source.Stop());
    }

    public static void PauseSoundsWithID(string id)
    {
        ActOnSoundsWithId(id, source => source.AudioSource.Pause());
    }

    public static void UnPauseSoundsWithID(string id)
    {
        ActOnSoundsWithId(id, source => source.AudioSource.UnPause());
    }

    public static void SetLoopOnSoundsWithID(string id, bool loop)
    {
        ActOnSoundsWithId(id, source => source.AudioSource.loop = loop);
    }

    public static void FadeSoundsWithId(string id, float targetVolume, float duration)
    {
        ActOnSoundsWithId(id, source => source.Fade(targetVolume, duration));
    }

    public static void SetMixerGroup(AudioMixerGroup newMixerGroup)
    {
        // Stored too, so sources created later get the new group as well.
        instance.mixerGroup = newMixerGroup;
        foreach (var audioSource in instance.audioSources)
        {
            audioSource.AudioSource.outputAudioMixerGroup = instance.mixerGroup;
        }
    }

    //=========================================================================
    private static void ActOnSoundsWithId(string id, Action<AudioSourceWithID> action)
    {
        foreach (var audioSource in instance.audioSources)
        {
            // Matches by string equality, so passing null acts on every source that has no ID.
            if (audioSource.ID == id)
            {
                action.Invoke(audioSource);
            }
        }
    }

    private AudioSourceWithID GetUnusedAudioSource()
    {
        foreach (var audioSource in audioSources)
        {
            if (audioSource.AudioSource.isPlaying == false)
            {
                return audioSource;
            }
        }
        return CreateAudioSource();
    }

    private AudioSourceWithID CreateAudioSource()
    {
        // Falls back to this object when no container is assigned.
        var totalPossibleSoundsHolder = audioSourcesContainer != null ? audioSourcesContainer : gameObject;
        var audioSource = totalPossibleSoundsHolder.AddComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = mixerGroup;

        var audioSourceWithID = new AudioSourceWithID { AudioSource = audioSource };

        audioSources.Add(audioSourceWithID);

        return audioSourceWithID;
    }
}
