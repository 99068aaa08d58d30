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
public partial class SoundsPlayer : MonoBehaviour
{
    //=========================================================================
    /// <summary>
    /// The form with the delay third and the id last. isUnstoppable is the other form's
    /// forcePlayUntilFinish.
    /// </summary>
    public static void PlaySound(AudioClip clip, float volume, float delay, float pitch = 1, bool playInLoop = false, bool isUnstoppable = false, string soundIdentifier = null)
    {
        if (clip == null) return;

        PlaySound(clip, volume, soundIdentifier, pitch, delay, playInLoop, isUnstoppable);
    }

    public static void SetLoopOnSoundsWithID(string id, bool loop)
    {
        actOnSoundsWithId(id, source => source.AudioSource.loop = loop);
    }
}
