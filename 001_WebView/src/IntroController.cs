/*
 * Runs the intro as a chain of callbacks: a language dialog for new settings, the privacy policy
 * on a first run, the full-version check, the microphone start, and then the logo fades, which end
 * by loading the Game scene. Each step passes control to the next through dialog or controller
 * callbacks, so those hand-offs fix the order. Backing out of the unlock screen sends a new user
 * back to the language dialog. While the logos play, a coroutine lets keys or touches jump ahead.
 */
using DG.Tweening;
using UnityEngine;

public class IntroController : MonoBehaviour
{
	[SerializeField]
	private RectTransform logosParent;
	[SerializeField]
	private float logoDuration;
	[SerializeField]
	private float logoIntervalDuration;

	private Sequence logosSequence;

	private bool isNewUserSettings;
	private LanguageDialog languageDialog;
	private bool hasBackedOutOfUnlockScreen;

	private void Start() {
		prepareLogosSequence();
		// A false result from Initialize is treated as new-user settings.
		isNewUserSettings = !UserSettings.Initialize(false);

		if (isNewUserSettings) {
			languageDialog = LanguageDialog.Create(
				onConfirm: () => onLanguageChosen()
			);
		}
		else {
			acceptPrivacyPolicy();
		}
	}

	private void onLanguageChosen () {
		languageDialog.Hide(false);

		// To be safe, we explicitly set their note names for that language to the international note names.
		if (UserSettings.Active.Language == LanguageType.it) {
			UserSettings.Active.NoteNames = NoteNames.International;
		}

		acceptPrivacyPolicy();
	}

	private void acceptPrivacyPolicy () {
		// Shown only when no version file existed; the flow continues after the dialog's closing
		// animation.
		if (InitialSetup.LastRunVersion == 0) {
			PrivacyPolicyDialog.Create(null)
				.OnEndAnimationAfterConfirm += checkFullVersion;
		}
		else {
			checkFullVersion();
		}
	}

	private void checkFullVersion () {
		// Only new users get the back-button hook, and the instrument dialog after the unlock
		// check.
		if (isNewUserSettings) {
			hasBackedOutOfUnlockScreen = false;
			UnlockFullVersionChecks.CheckFullVersion(
				isStartOfGame: true,
				showChildProofDialog: false,
				onContinue: onExitUnlockFullVersionDialog,
				onCancel: onExitUnlockFullVersionDialog,
				onShowUnlockFullVersionDialog: onShowUnlockFullVersionDialog
			);
		}
		else {
			UnlockFullVersionChecks.CheckFullVersion(
				isStartOfGame: true,
				showChildProofDialog: false,
				onContinue: preAskMicrophonePermission,
				onCancel: preAskMicrophonePermission
			);
		}
	}

	private void onShowUnlockFullVersionDialog (UnlockFullVersionDialogBase dialog) {
		AnchoringPanelController.ShowBackButton(
			onButtonPress: () => {
				// Read in onExitUnlockFullVersionDialog to reopen the language dialog instead of
				// moving on.
				hasBackedOutOfUnlockScreen = true;
				dialog.OnCancelButtonClick();
			}
		);
	}

	private void onExitUnlockFullVersionDialog () {
		AnchoringPanelController.HideBackButton();
		if (hasBackedOutOfUnlockScreen) {
			// languageDialog exists here because this handler is wired only in the new-user
			// branch, where Start created it.
			languageDialog.Show();
		}
		else {
			InstrumentDialog.Create(
				text: Language.Get("choose-instrument"),
				onConfirm: preAskMicrophonePermission
			);
		}
	}

	private void preAskMicrophonePermission () {
		startMicrophone();
	}

	private void startMicrophone () {
		MicrophoneController.StartListening(runLogos);
	}

	private void runLogos () {
		StartCoroutine(runLogosRoutine());
	}

	private System.Collections.IEnumerator runLogosRoutine () {
		yield return Yielders.WaitForSeconds(.5f);
		logosSequence.Play();
		StartCoroutine(checkInputForSkips());
	}

	private void prepareLogosSequence () {
		logosSequence = DOTween.Sequence();

		// Each child logo starts transparent and gets a fade in, a hold and a fade out, so each
		// logo lasts 2 × logoDuration + logoIntervalDuration.
		foreach (RectTransform logoRect in logosParent) {
			var logoImage = logoRect.GetComponent<UnityEngine.UI.Image>();
			var color = logoImage.color;
			color.a = 0;
			logoImage.color = color;

			logosSequence.Append(
				logoImage.DOFade(1, logoDuration)
			);
			logosSequence.AppendInterval(logoIntervalDuration);
			logosSequence.Append(
				logoImage.DOFade(0, logoDuration)
			);
		}
		logosSequence.AppendCallback(goToNextScene);
		// Stays paused until runLogosRoutine plays it after the microphone starts.
		logosSequence.Pause();
	}

	// -------------------------------------------------------------------------
	// Skipping logos
	// -------------------------------------------------------------------------

	private System.Collections.IEnumerator checkInputForSkips () {
		while (true) {
			bool isSkipInputReceived = Input.GetKeyDown(KeyCode.Space)
				|| Input.GetKeyDown(KeyCode.Return)
				|| Input.GetKeyDown(KeyCode.KeypadEnter)
				|| Input.GetKeyDown(KeyCode.Escape)
				|| Input.GetKeyDown(KeyCode.JoystickButton7);

			if (!isSkipInputReceived) {
				for (int i = 0; i < Input.touchCount; ++i) {
					if (Input.GetTouch(i).phase == TouchPhase.Began) {
						isSkipInputReceived = true;
						break;
					}
				}
			}

			if (isSkipInputReceived) {
				float elapsedTime = logosSequence.Elapsed(true);
				float logoTime = logosSequence.Duration(true) / logosParent.childCount;
				// Jumps to the start of the next logo. For example, 3 logos in 9 s give logoTime
				// 3; at 4.2 s, (int)(1.4 + 1) = 2, so the sequence skips to 6 s. From the last
				// logo the target reaches the full duration, so the sequence completes and
				// goToNextScene runs.
				float skipTime = (int)(elapsedTime / logoTime + 1) * logoTime;
				if (skipTime < logosSequence.Duration(true)) {
					logosSequence.Goto(skipTime, true);
				}
				else {
					logosSequence.Complete(true);
				}
			}

			yield return null;
		}
	}

	private void goToNextScene () {
		var fadeInDuration = 0.15f;
		var fadeOutDuration = 0.4f;
		SceneTransitioner.LoadLevel("Game", fadeInDuration, fadeOutDuration);
	}
}
