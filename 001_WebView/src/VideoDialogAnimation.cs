/*
 * Fade-only dialog animation. The open sequence fades the background in from transparent and is
 * kept paused for replay. Closing fades the background out in half the time the open fade has run
 * so far, then calls the close callback.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VideoDialogAnimation : DialogAnimation
{
    public override void SetupAnimations(Action onEndOpenAnimation, Action onEndCloseAnimation) 
    {
        this.onEndOpenAnimation = onEndOpenAnimation;
        this.onEndCloseAnimation = onEndCloseAnimation;

        alphaTween = BackgroundImage.DOFade(0, EnterAnimationSpeed)
            .From()
            .SetEase(Ease.Linear)
            .SetAutoKill(false);

        openAnimation = DOTween.Sequence()
            .Join(alphaTween)
            .SetAutoKill(false)
            .Pause()
            .OnComplete(OnEndOpenAnimation);
    }

    public override void PlayOpen(bool isInstant = false) 
    {
        // Restart replays from transparent; with isInstant the sequence jumps to its end and fires
        // the open callback at once.
        openAnimation.Restart();
        if (isInstant) openAnimation.Complete();
    }

    public override void PlayClose(bool isInstant = false)
    {
        openAnimation.Pause();

        var closeAnimation = DOTween.Sequence()
            .Join(BackgroundImage.DOFade(0, alphaTween.Elapsed(true) * .5f).SetEase(Ease.Linear))
            .OnComplete(OnEndCloseAnimation);

        if (isInstant) closeAnimation.Complete();
    }

}
