/*
 * Plays sounds through a growing pool of AudioSource components on one shared object, reached
 * through static methods. Each play takes the first source that is neither playing nor paused, or
 * adds a new one, and tags it with an optional id. The id-based methods then stop, pause, resume,
 * unloop or fade every source whose current tag matches. Sources marked to play until finish
 * ignore stop requests. A fade runs as a coroutine on the shared instance and is stored on its
 * source, so a later stop, fade or play on that source can cancel it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public partial class SoundsPlayer : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake; any later instance only logs an error and adds no sources.
    /// </summary>
    private static SoundsPlayer instance;

    /// <summary>
    /// Output group assigned to each new source; ChangeMixerGroupOfSources updates both this field
    /// and all existing sources.
    /// </summary>
    public AudioMixerGroup MixerGroup;

    private const int StartingPoolSize = 4;
    private List<AudioSourceWithID> audioSources = new List<AudioSourceWithID>();

    private void Awake() {
        if (instance == null) {
            instance = this;

            // create empty audioSources according to the starting size of the pool
            for (int i = 0; i < StartingPoolSize; i++) {
                createAudioSource();
            }
        } else {
            Debug.LogError("Multiple instances of SoundsPlayer!");
        }
    }

    /// <summary>
    /// A volume of zero or below plays nothing and uses no source. The private playSound takes loop
    /// before delay, so the arguments are reordered in this call.
    /// </summary>
    public static void PlaySound(AudioClip clip, float volume = 1f, string id = null, float pitch = 1f, float delay = 0f, bool loop = false, bool forcePlayUntilFinish = false) {
        if (volume > 0f) {
            instance.playSound(clip, volume, id, pitch, loop, delay, forcePlayUntilFinish);
        }
    }

    public static void StopAllSounds() {
        foreach (var audioSourceWithID in instance.audioSources) {
            audioSourceWithID.Stop();
        }
    }

    public static void StopSoundsWithId(string id) {
        actOnSoundsWithId(id, source => {
            source.Stop();
        });
    }

    /// <summary>
    /// Only sources that are currently playing are faded; paused or stopped sources with the id are
    /// skipped.
    /// </summary>
    public static void FadeSoundsWithId(string id, float volumeTarget, float duration) {
        foreach (var audioSourceWithID in instance.audioSources) {
            if (audioSourceWithID.ID == id && audioSourceWithID.AudioSource.isPlaying) {
                // The routine is stored so Stop can cancel it; a new fade stops an older one on
                // the same source.
                if (audioSourceWithID.FadeRoutine != null) {
                    instance.StopCoroutine(audioSourceWithID.FadeRoutine);
                }
                audioSourceWithID.FadeRoutine = instance.fadeSound(audioSourceWithID, volumeTarget, duration);
                instance.StartCoroutine(audioSourceWithID.FadeRoutine);
            }
        }
    }

    IEnumerator fadeSound(AudioSourceWithID source, float volumeTarget, float duration) {
        // The rate is fixed from the starting volume. Fading from 1 to 0 over 0.5 s gives -2 per
        // second, about 0.033 per frame at 60 fps. Overshoot is clamped to the target, so the loop
        // can end on exact equality.
        float volumeDiff = volumeTarget - source.AudioSource.volume;
        float volumeChangePerSecond = volumeDiff / duration;

        while (source.AudioSource.volume != volumeTarget) {  
            if (!source.AudioSource.isPlaying) {
                yield return null;
            }
            source.AudioSource.volume += volumeChangePerSecond * Time.deltaTime;

            if (volumeChangePerSecond > 0f && source.AudioSource.volume > volumeTarget) {
                source.AudioSource.volume = volumeTarget;
            } else if (volumeChangePerSecond < 0f && source.AudioSource.volume < volumeTarget) {
                source.AudioSource.volume = volumeTarget;
            }

            yield return null;
        }

        // A fade that ends at zero stops the source, which lets getUnusedAudioSource reuse it.
        if (source.AudioSource.volume == 0f) {
            source.AudioSource.Stop();
        }
    }

    public static void UnPauseSoundsWithId(string id) {
        actOnSoundsWithId(id, source => {
            source.AudioSource.UnPause();
            source.IsPaused = false;
        });
    }

    public static void PauseSoundsWithId(string id) {
        actOnSoundsWithId(id, source => {
            // A paused source is kept for its sound, not taken as unused.
            source.IsPaused |= source.AudioSource.isPlaying;
            source.AudioSource.Pause();
        });
    }

    public static void UnloopSoundsWithId(string id) {
        actOnSoundsWithId(id, source => {
            source.AudioSource.loop = false;
        });
    }

    /// <summary>
    /// With no group, the sources play straight to the output, past any mixer.
    /// </summary>
    public static void ChangeMixerGroupOfSources(AudioMixerGroup newMixerGroup = null) {
        instance.MixerGroup = newMixerGroup;

        foreach (var audioSourceWithID in instance.audioSources) {
            audioSourceWithID.AudioSource.outputAudioMixerGroup = instance.MixerGroup;
        }
    }

    /// <summary>
    /// Uses string equality, so a null id matches every source that was played without an id.
    /// </summary>
    static void actOnSoundsWithId(string id, Action<AudioSourceWithID> action) {
        foreach (var audioSourceWithID in instance.audioSources) {
            if (audioSourceWithID.ID == id) {
                action(audioSourceWithID);
            }
        }
    }

    void playSound(AudioClip clip, float volume, string id, float pitch, bool loop, float delay, bool forcePlayUntilFinish = false) {
        AudioSourceWithID source = instance.getUnusedAudioSource();
        // A fade left from the source's last sound would act on this one.
        if (source.FadeRoutine != null) {
            StopCoroutine(source.FadeRoutine);
        }

        source.AudioSource.pitch = pitch;
        source.AudioSource.clip = clip;
        source.AudioSource.volume = volume;
        source.AudioSource.loop = loop;
        source.ForcePlayUntilFinish = forcePlayUntilFinish;

        if (delay > 0f) {
            source.AudioSource.PlayDelayed(delay);
        } else {
            source.AudioSource.Play();
        }

        // The id is replaced on every play, so a reused source no longer matches the id of its
        // previous sound.
        source.ID = id;
    }

    AudioSourceWithID getUnusedAudioSource() {
        foreach (var audioSource in audioSources) {
            // A paused source reports that it is not playing, so the IsPaused flag is what keeps
            // it from being reused.
            if (!audioSource.AudioSource.isPlaying && !audioSource.IsPaused) {
                return audioSource;
            }
        }

        // When no source is free, the pool grows by one; sources are never removed.
        return createAudioSource();
    }

    AudioSourceWithID createAudioSource() {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.outputAudioMixerGroup = MixerGroup;

        AudioSourceWithID newAudioSource = new AudioSourceWithID() {
            AudioSource = source,
            ID = null
        };
        audioSources.Add(newAudioSource);

        return newAudioSource;
    }

    /// <summary>
    /// Pairs a pooled AudioSource with the id of its current sound, its running fade, and its
    /// play-until-finish and paused flags.
    /// </summary>
    class AudioSourceWithID {
        public string ID;
        public AudioSource AudioSource;
        public IEnumerator FadeRoutine;
        public bool ForcePlayUntilFinish;
        public bool IsPaused;

        public void Stop() {
            // Sources marked to play until finish skip every stop, including those from
            // StopAllSounds and StopSoundsWithId, until a later play clears the flag.
            if (ForcePlayUntilFinish) {
                return;
            }
            if (FadeRoutine != null) {
                instance.StopCoroutine(FadeRoutine);
            }
            AudioSource.Stop();
            // Clearing IsPaused makes a stopped source available for reuse.
            IsPaused = false;
        }
    }
}
