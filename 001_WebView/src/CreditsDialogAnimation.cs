using DG.Tweening;
using TMPro;
using UnityEngine;

/* this code controls window credits animation */

public class CreditsDialogAnimation : DialogAnimation
	{
		/// <summary>
		/// The background fade runs from alpha 0 to the background's own alpha and is paused until
		/// PlayOpen, which calls OnEndOpenAnimation when it finishes.
		/// </summary>
		public override void SetupAnimations(System.Action onEndOpenAnimation, System.Action onEndCloseAnimation)
		{
			this.onEndOpenAnimation = onEndOpenAnimation;
			this.onEndCloseAnimation = onEndCloseAnimation;

			alphaTween = BackgroundImage.DOFade(0, alphaAnimationTime)
				.From()
				.SetEase(Ease.InSine)
				.SetAutoKill(false);

			openAnimation = DOTween.Sequence()
				.Join(alphaTween)
				.SetAutoKill(false)
				.Pause()
				.OnComplete(OnEndOpenAnimation);
		}

		public override void PlayOpen(bool isInstant = false)
		{
			// Restart with delay included replays the open from the beginning on each call.
			openAnimation.Restart(true);
			if (isInstant)
				openAnimation.Complete();
		}

		public override void PlayClose(bool isInstant = false)
		{
			openAnimation.Pause();

			// The close fade lasts half of the open fade's elapsed time; for example, 0.4 seconds
			// of opening gives a 0.2 second close.
			var closeAnimation = DOTween.Sequence()
				.Join(BackgroundImage
					.DOFade(0, alphaTween.Elapsed(true) * 0.5f)
					.SetEase(Ease.InSine))
				.OnComplete(OnEndCloseAnimation);

			if (isInstant)
				closeAnimation.Complete();
		}
	}
