/*
 * Coroutine that waits for the current animator state's length divided by the playback speed, plus
 * an optional extra delay, then runs a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AnimatorExtensions
{
    public static IEnumerator AnimationWaitForLength(this Animator animator, Action onComplete = null, int layer = 0, float extraDuration = 0f)
    {
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(layer).length / animator.speed + extraDuration);
        onComplete?.Invoke();
    }
}
