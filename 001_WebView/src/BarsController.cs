/*
 * Drives two gauges. While the alarm is active, a masked filler follows GameController's beat
 * value every frame. Once a muji starts waking, the alarm fades out and the microphone bar takes
 * over; its fill follows the muji's awakening animation time, mapped in straight-line segments
 * onto the separator positions. ToggleClockAndMicrophone switches between the two modes, and
 * SetCurrentMujiController must be called before waking, because Update reads that controller
 * whenever the alarm is off. StartMicrophoneSecondPhase makes the fill follow the beat value
 * again. Two looping punch-scale sequences pulse the separator bounds until the fill passes them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BarsController : MonoBehaviour {
	/// <summary>
	/// Fill amounts from 0 to 1 where the bar's two separators sit; they are the y endpoints of the
	/// fill segments.
	/// </summary>
	public static readonly float[] microphoneSeparatorLocations = new float[] { 0.291f, 0.603f };
	[SerializeField]
	private SpriteRenderer alarmFillerSpriteRenderer;
	[SerializeField]
	private Transform alarmFillerMask;
	[SerializeField]
	private Image microphoneFillerImage;
	[SerializeField]
	private Transform microphoneLowerBoundTransform;
	[SerializeField]
	private Transform microphoneUpperBoundTransform;
	[SerializeField]
	private Transform alarmClockTransform;
	[SerializeField]
	private SpriteRenderer alarmClockWhiteThing;
	[SerializeField]
	private CanvasGroup microphoneCanvasGroup;
	[SerializeField]
	private ParticleSystem microphoneParticleSystem;
	[SerializeField]
	private Animator alarmClockAnimator;
	/// <summary>
	/// Assigned through SetCurrentMujiController and read every frame while the alarm is off.
	/// </summary>
	private MujiController currentMujiController;

	private const float mujiToggleScaleDuration = .5f;
	private const float mujiToggleScaleStrength = .05f;
	private const int mujiToggleScaleVibrato = 2;
	private const float mujiToggleScaleElasticity = 0f;
	/// <summary>
	/// Seconds of pause in each bound-sequence loop, added on top of two punch durations.
	/// </summary>
	private const float timeBetweenPunches = 1f;

	/// <summary>
	/// Starts true, so Update moves only the alarm mask until ToggleClockAndMicrophone(true) clears
	/// it.
	/// </summary>
	private bool isAlarmActive = true;

	//Fill Bar
	private AudioClip boundsParticleSystemSound;
	private AudioClip[] microphoneBoundsSoundsArray;

	/// <summary>
	/// Two normalized animation times from the current MujiType that mark where the first and
	/// second fill segments end; PrepareMicrophone sets them.
	/// </summary>
	private float[] currentMujiTypeAwakeningAnimationPhasesTimes;
	private DG.Tweening.Sequence toggleClockAndMicSequence;
	private DG.Tweening.Sequence microphoneLowerBoundSequence;
	private DG.Tweening.Sequence microphoneUpperBoundSequence;

	/// <summary>
	/// Mask local Y at beat value 0; at beat value 1 it sits at -6.59 + 6.19 = -0.40.
	/// </summary>
	private const float maskInitialPosY = -6.59f;
	private const float alarmMaskFinalInitialPosDiffY = 6.19f;

	/// <summary>
	/// Lets the first-segment branch run once after a wake-up, even though stopMicrophoneLowerBound
	/// is still false.
	/// </summary>
	private bool enterFirstMicrophonePhase = true;
	private bool isMicrophoneSecondPhase = false;

	private void Awake () {
		float transitionDuration = 2f;
		// Kept alive and paused so it can play forward on wake-up and backward on the return to
		// the alarm. Forward completion deactivates the alarm clock, which is why the reverse path
		// reactivates it before playing backwards.
		toggleClockAndMicSequence = DOTween.Sequence()
			.SetAutoKill(false)
			.Pause()
			.Append(
				alarmClockWhiteThing.DOFade(1, transitionDuration)
			)
			.Join(
				microphoneCanvasGroup.DOFade(1, transitionDuration)
			)
			.OnComplete(() =>
				EnableDisableAlarm(false)
			);

		// Paused and not auto-killed, so the bound sequences can Restart these punches again and
		// again.
		Tween lowerBoundScaleTween = microphoneLowerBoundTransform
			.DOPunchScale(new Vector2(mujiToggleScaleStrength, mujiToggleScaleStrength), mujiToggleScaleDuration, mujiToggleScaleVibrato, mujiToggleScaleElasticity)
			.Pause()
			.SetAutoKill(false);

		Tween upperBoundScaleTween = microphoneUpperBoundTransform
			.DOPunchScale(new Vector2(mujiToggleScaleStrength, mujiToggleScaleStrength), mujiToggleScaleDuration, mujiToggleScaleVibrato, mujiToggleScaleElasticity)
			.Pause()
			.SetAutoKill(false);

		microphoneLowerBoundSequence = DOTween.Sequence();
		microphoneUpperBoundSequence = DOTween.Sequence();

		initializeMicrophoneBoundsSequence(microphoneLowerBoundSequence, lowerBoundScaleTween, true);
		initializeMicrophoneBoundsSequence(microphoneUpperBoundSequence, upperBoundScaleTween, false);

		loadMicrophoneFillAudioClips();
	}

	/// <summary>
	/// Builds an endless loop whose callback plays the punch twice back to back, the second run
	/// chained from OnComplete, and then waits timeBetweenPunches beyond both runs. The stop flag
	/// is read through a closure on every pass, so setting it silences the pulses without killing
	/// the sequence.
	/// </summary>
	private void initializeMicrophoneBoundsSequence (DG.Tweening.Sequence sequence, DG.Tweening.Tween tween, bool isLowerBound)
	{
		System.Func<bool> isBoundStopped = () => {
			return isLowerBound ? stopMicrophoneLowerBound : stopMicrophoneUpperBound;
		};

		sequence.AppendCallback(() =>
		{
			if (isBoundStopped())
				return;

			tween.Restart();
			tween.OnComplete(() => {
				// Clears the handler first so the restarted punch does not chain a third time.
				tween.OnComplete(() => { });

				if (isBoundStopped())
					return;

				tween.Restart();
			});
		})
			.AppendInterval(timeBetweenPunches + (tween.Duration() * 2f))
			.Pause()
			.SetAutoKill(false)
			.SetLoops(-1);
	}

	private void Update () {
		CalculateFillAmountAndManageMicrophoneAnimations();
	}

	private float xValue;
	private float xInitial;
	private float xFinal;
	private float yInitial;
	private float yFinal;
	private bool stopMicrophoneLowerBound;
	private bool stopMicrophoneUpperBound;

	private void CalculateFillAmountAndManageMicrophoneAnimations () {
		// Used both for the alarm mask and for the beat-driven microphone fill.
		var beatValue = GameController.GetBeatSystemValue();

		if (isAlarmActive) {
			// Zero duration places the mask at once; for example, beat 0.5 gives -6.59 + 3.095 =
			// -3.495.
			alarmFillerMask.DOLocalMoveY(maskInitialPosY + beatValue * alarmMaskFinalInitialPosDiffY, 0);
			return;
		}
		else {
			// Fill follows the muji's animation only before the second phase and while the muji
			// object is active; otherwise it follows the beat value.
			if (!isMicrophoneSecondPhase && currentMujiController.gameObject.activeInHierarchy) {
				xValue = currentMujiController.GetCurrentMujiAnimationNormalizedTime();
				// xValue can't go below limits that don't make sense
				// first phase after alarm covers with a generic fill value until Mass of Mujis animation
				if (xValue < currentMujiTypeAwakeningAnimationPhasesTimes[0] && (stopMicrophoneLowerBound || enterFirstMicrophonePhase)) {
					// Reached on the first frame after wake-up, or when the time falls back below
					// phase[0] after the lower bound was passed; time 0..phase[0] maps to fill
					// 0..0.291.
					stopMicrophoneLowerBound = false;
					enterFirstMicrophonePhase = false;
					xInitial = 0f;
					xFinal = currentMujiTypeAwakeningAnimationPhasesTimes[0];
					yInitial = 0f;
					yFinal = microphoneSeparatorLocations[0];
				}
				// after before Mass of Mujis animation fill goes from first separator to second separator
				else if (xValue >= currentMujiTypeAwakeningAnimationPhasesTimes[0] && xValue < currentMujiTypeAwakeningAnimationPhasesTimes[1] && stopMicrophoneLowerBound == false) {
					// The flag both stops the lower pulse and keeps this branch from running again
					// each frame; particles and two sounds mark the crossing.
					stopMicrophoneLowerBound = true;
					microphoneParticleSystem.Play();

					SoundsPlayer.PlaySound(clip: microphoneBoundsSoundsArray[0], volume: .3f);
					SoundsPlayer.PlaySound(clip: boundsParticleSystemSound, volume: .3f);

					xInitial = currentMujiTypeAwakeningAnimationPhasesTimes[0];
					xFinal = currentMujiTypeAwakeningAnimationPhasesTimes[1];
					yInitial = microphoneSeparatorLocations[0];
					yFinal = microphoneSeparatorLocations[1];
				}
				else if (xValue >= currentMujiTypeAwakeningAnimationPhasesTimes[1] && stopMicrophoneUpperBound == false) {
					// The last segment maps phase[1]..1 onto fill 0.603..1, and both pulse loops
					// are rewound so neither separator pulses any more.
					stopMicrophoneUpperBound = true;
					microphoneLowerBoundSequence.Rewind(true);
					microphoneUpperBoundSequence.Rewind(true);
					microphoneParticleSystem.Play();

					SoundsPlayer.PlaySound(clip: microphoneBoundsSoundsArray[1], volume: .3f);
					SoundsPlayer.PlaySound(clip: boundsParticleSystemSound, volume: .3f);

					xInitial = currentMujiTypeAwakeningAnimationPhasesTimes[1];
					xFinal = 1f;
					yInitial = microphoneSeparatorLocations[1];
					yFinal = 1f;
				}
			}
			else {
				// Two halves: beat 0..0.5 maps to fill 0..0.603, and 0.5..1 maps to 0.603..1.
				// Comparing xInitial shows which half is already set, so endpoints change only
				// when the beat crosses 0.5.
				xValue = beatValue;
				if (xValue < 0.5f && xInitial != 0f) {
					xInitial = 0f;
					xFinal = 0.5f;
					yInitial = 0f;
					yFinal = microphoneSeparatorLocations[1];
				}
				else if (xValue >= 0.5f && xInitial != 0.5f) {
					xInitial = 0.5f;
					xFinal = 1f;
					yInitial = microphoneSeparatorLocations[1];
					yFinal = 1f;
				}
			}
		}

		// Never reached while the alarm is active, because that branch returns early.
		microphoneFillerImage.fillAmount = CalculateFillAmountForMicrophoneFirstPhase(xInitial, xFinal, yInitial, yFinal, xValue);
	}

	private void EnableDisableAlarm (bool shouldEnable) {
		alarmClockTransform.SetActive(shouldEnable);
	}

	/// <summary>
	/// Straight-line interpolation on the current segment; for example, segment 0.2..0.6 onto
	/// 0.291..0.603 at x = 0.4 gives 0.78 × 0.2 + 0.291 = 0.447.
	/// </summary>
	private float CalculateFillAmountForMicrophoneFirstPhase (float xInitial, float xFinal, float yInitial, float yFinal, float animationTime) {
		return (((yFinal - yInitial) / (xFinal - xInitial)) * (animationTime - xInitial) + yInitial);
	}

	/// <summary>
	/// Loads the phase times and colors for the current type before the bar is driven;
	/// ToggleClockAndMicrophone(true) calls it first.
	/// </summary>
	private void PrepareMicrophone () {
		MujiType currentMujiType = GameController.GetCurrentMujiType();
		currentMujiTypeAwakeningAnimationPhasesTimes = currentMujiType.MujiAwakeningAnimationPhasesTimes();
		microphoneFillerImage.color = currentMujiType.MujiTypeToComplemetaryColors()[0];
		microphoneParticleSystem.ChangeColor(currentMujiType.MujiTypeToComplemetaryColors());
	}

	/// <summary>
	/// Clips load only once; index 0 and index 1 play at the two separator crossings, and index 2
	/// plays when the second phase starts.
	/// </summary>
	private void loadMicrophoneFillAudioClips () {
		if (microphoneBoundsSoundsArray == null) {
			microphoneBoundsSoundsArray = new AudioClip[3];
			microphoneBoundsSoundsArray[0] = Resources.Load<AudioClip>("Audio/Emotions/Microphone Fill 1");
			microphoneBoundsSoundsArray[1] = Resources.Load<AudioClip>("Audio/Emotions/Microphone Fill 2");
			microphoneBoundsSoundsArray[2] = Resources.Load<AudioClip>("Audio/Emotions/Microphone Fill 3");

			boundsParticleSystemSound = Resources.Load<AudioClip>("Audio/Emotions/Microphone Bounds Particle System");
		}
	}

	//-------------------

	public void ToggleClockAndMicrophone (bool mujiWakingUp) {
		// Fades the microphone in, hands Update over to the microphone bar and starts both bound
		// pulse loops.
		if (mujiWakingUp) {
			PrepareMicrophone();
			toggleClockAndMicSequence.PlayForward();
			isAlarmActive = false;
			microphoneUpperBoundSequence.Play();
			microphoneLowerBoundSequence.Play();
		}
		else {
			// Resets the flags so the next wake-up starts again from the first segment, and
			// reactivates the clock before the reverse fade.
			stopMicrophoneLowerBound = false;
			stopMicrophoneUpperBound = false;
			enterFirstMicrophonePhase = true;
			EnableDisableAlarm(true);
			toggleClockAndMicSequence.PlayBackwards();
			isAlarmActive = true;

			if (isMicrophoneSecondPhase)
				isMicrophoneSecondPhase = false;
		}
	}

	public void StartMicrophoneSecondPhase () {
		// Stays on until ToggleClockAndMicrophone(false) clears it.
		isMicrophoneSecondPhase = true;
		SoundsPlayer.PlaySound(clip: microphoneBoundsSoundsArray[2], volume: .3f);
	}

	public void SetAlarmColor (Color color, float transitionDuration) {
		alarmFillerSpriteRenderer.DOColor(color, transitionDuration);
	}

	public void SetCurrentMujiController (MujiController mujiController) {
		currentMujiController = mujiController;
	}

	public void EnableAlarmClockRinging () {
		// Only sets the animator flag; nothing here clears it.
		alarmClockAnimator.SetBool("ShouldWakeUp", true);
	}
}
