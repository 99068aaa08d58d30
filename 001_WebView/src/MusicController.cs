/*
 * Plays and fades background music on three audio sources: one for idle music and a start/loop
 * pair for dancing music. Each kind of music has its own coroutine field. A non-null field means a
 * fade is running, and a new request stops it and starts the opposite fade from the current
 * volume. Dancing music uses the current Muji's custom song file when that loads, otherwise the
 * built-in intro and loop clips. All sources route to the selected instrument's mixer group, which
 * is updated on InstrumentChangeEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class MusicController : MonoBehaviour
{
    public const float SoundsVolumeLimit = 0.3f;
    
    public event Action OnDefaultMusicStopEvent;
    public event Action<MujiType> OnDefaultMusicPlayEvent;
    
    [SerializeField] private AudioSource dancingMusicSourceStart;
    [SerializeField] private AudioSource dancingMusicSourceLoop;
    [SerializeField] private AudioSource idleMusicSource;
        
    /// <summary>
    /// Fade rates are in volume units per second. Dancing music takes about 9 seconds to go from 0
    /// to its 0.9 cap, and idle music about 1.3 seconds to reach 0.4.
    /// </summary>
    private const float dancingMusicFadeMult = 0.1f;
    private const float idleMusicFadeMult = 0.3f;
    private const float idleVolumeLimit = 0.4f;
    private const float dancingMusicVolumeLimit = 0.9f;
    
    private AudioClip idleMusic;
    
    private IEnumerator startStopFadeDancingMusic;
    
    private IEnumerator startStopFadeIdleMusic;

    private void Start()
    {
        // The listener added here is removed again in OnDestroy.
        Events.AddListener<InstrumentChangeEvent>(onInstrumentValueChanged);
        idleMusic = Resources.Load<AudioClip>("Audio/Music/Music Idle");
        
        // Applies the saved instrument before any change event arrives.
        changeSourcesMixerGroup(UserSettings.Active.Instrument);
    }

    private void OnDestroy()
    {
        Events.RemoveListener<InstrumentChangeEvent>(onInstrumentValueChanged);
    }
    
    public void PlayIdleMusic(bool willStartMusic)
    {
        if (!willStartMusic)
        {
            // Already stopping Idle Music
            if (startStopFadeIdleMusic != null) StopCoroutine(startStopFadeIdleMusic);

            startStopFadeIdleMusic = idleFadeOut();
            StartCoroutine(startStopFadeIdleMusic);
        }
        else
        {
            // Already playing Idle Music
            if (startStopFadeIdleMusic != null) StopCoroutine(startStopFadeIdleMusic);
            else
            {
                // The clip is assigned and restarted only when no fade is in flight. An
                // interrupted fade keeps the current playback and just reverses direction from the
                // present volume.
                idleMusicSource.clip = idleMusic;
                idleMusicSource.Play();
            }
            
            startStopFadeIdleMusic = idleFadeIn();
            StartCoroutine(startStopFadeIdleMusic);
        }
    }
    
    private IEnumerator idleFadeIn()
    {
        while (idleMusicSource.volume < idleVolumeLimit)
        {
            // Yielding first delays the first step by a frame. The last step can pass the cap,
            // e.g. 0.39 plus 0.3 times 0.05 gives 0.405.
            yield return null;
            idleMusicSource.volume += 
                idleMusicFadeMult * Time.deltaTime;
        }

        // Clearing the field marks the fade finished, so the next start request assigns and
        // restarts the clip.
        startStopFadeIdleMusic = null;
    }

    private IEnumerator idleFadeOut()
    {
        while (idleMusicSource.volume > 0f)
        {
            yield return null;
            idleMusicSource.volume -= 
                idleMusicFadeMult * Time.deltaTime;
        }
        
        // The source stops only once volume reaches zero, so the next fade-in begins from silence.
        idleMusicSource.Stop();
        
        startStopFadeIdleMusic = null;
    }

    public void PlayDancingMusic(bool willStartMusic, Action playSounds)
    {
        if (!willStartMusic)
        {
            // Already stopping Default Music
            if (startStopFadeDancingMusic != null)
                StopCoroutine(startStopFadeDancingMusic);
            
            startStopFadeDancingMusic = dancingFadeOut();
            StartCoroutine(startStopFadeDancingMusic);
            
            // The stop event fires on every stop request, whether or not default music was
            // playing.
            OnDefaultMusicStopEvent?.Invoke();
        }
        else
        {
            // Already playing Default Music
            if (startStopFadeDancingMusic != null)
                StopCoroutine(startStopFadeDancingMusic);
            else
            {
                AudioClip loopClip;
                AudioClip startClip;
                bool isDefault;
                LoadAudioClips(
                    GameController.GetCurrentMujiType(), out startClip, out loopClip, out isDefault);
                PlayStartAndLoopSongs(startClip, loopClip);
                // The play event is raised only for built-in music, not for a custom song.
                if (isDefault)
                {
                    OnDefaultMusicPlayEvent?.Invoke(GameController.GetCurrentMujiType());
                }

                // playSounds runs only when music actually starts, not when a running fade is
                // reversed.
                playSounds();
            }
            
            startStopFadeDancingMusic = dancingFadeIn();
            StartCoroutine(startStopFadeDancingMusic);
        }
    }
    
    /// <summary>
    /// Loads AudioClips from <see cref="UserSettings"/> or default, based on mujiType.
    /// </summary>
    /// <param name="mujiType">The Muji</param>
    /// <param name="startClip">The clip to be played once before Looping (if used custom song, will always be null)</param>
    /// <param name="loopClip">The loop clip (from custom song, if <see cref="UserSettings"/>)</param>
    /// <param name="isDefault">True if used intro, otherwise false</param>
    private static void LoadAudioClips(MujiType mujiType, out AudioClip startClip, out AudioClip loopClip, out bool isDefault)
    {
        loopClip = null;
        startClip = null;
        isDefault = false;

        var path = UserSettings.Active.GetCustomSongPathForMuji(mujiType);
        
        // Both a missing path and a null result from the file loader fall back to the built-in
        // clips, and only that case sets a start clip.
        if (path != null)
            loopClip = SoundImporter.LoadAudioClipFromFile(path);

        if (loopClip == null)
        {
            isDefault = true;
            loopClip = Resources.Load<AudioClip>(mujiType.LoopClipPath());
            startClip = Resources.Load<AudioClip>(mujiType.StartClipPath());
        }
    }
    
    private void PlayStartAndLoopSongs(AudioClip startClip, AudioClip loopClip)
    {
        dancingMusicSourceLoop.clip = loopClip;
            
        if (startClip != null)
        {
            dancingMusicSourceStart.clip = startClip;
            dancingMusicSourceStart.Play();
            // The loop source is scheduled to begin once the intro's length has elapsed, so the
            // intro plays once and the loop follows it.
            dancingMusicSourceLoop.PlayDelayed(dancingMusicSourceStart.clip.length);
        }
        else
        {
            dancingMusicSourceLoop.Play();
        }
    }
    
    private IEnumerator dancingFadeIn()
    {
        while (dancingMusicSourceStart.volume < dancingMusicVolumeLimit)
        {
            yield return null;
            // The start source's volume drives the fade and is copied to the loop source, keeping
            // both at one level even when only one is audible.
            var v = dancingMusicSourceStart.volume + 
                dancingMusicFadeMult * Time.deltaTime;
            dancingMusicSourceStart.volume = v;
            dancingMusicSourceLoop.volume = v;
        }

        startStopFadeDancingMusic = null;
    }

    private IEnumerator dancingFadeOut()
    {
        while (dancingMusicSourceStart.volume > 0f)
        {
            yield return null;
            var v = dancingMusicSourceStart.volume - 
                dancingMusicFadeMult * Time.deltaTime;
            dancingMusicSourceStart.volume = v;
            dancingMusicSourceLoop.volume = v;
        }
        
        dancingMusicSourceStart.Stop();
        dancingMusicSourceLoop.Stop();
        
        startStopFadeDancingMusic = null;
    }
    
    private void onInstrumentValueChanged(InstrumentChangeEvent ev)
    {
        changeSourcesMixerGroup(ev.Value);
    }

    private void changeSourcesMixerGroup(Instrument instrument)
    {
        var mixer = instrument.LoadAudioMixer();
        idleMusicSource.outputAudioMixerGroup = mixer;
        dancingMusicSourceStart.outputAudioMixerGroup = mixer;
        dancingMusicSourceLoop.outputAudioMixerGroup = mixer;
    }
}
