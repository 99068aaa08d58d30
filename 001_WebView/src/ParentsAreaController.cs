/*
 * Drives a settings screen that sits behind a ChildProofSystemDialog and reads and writes
 * UserSettings.Active directly. Start fills the labels and builds two reusable tweens: one fades
 * the settings group out before the credits view, and one flashes a beat indicator. The arrow
 * buttons cycle enum settings with wrap-around through getNextEnumValue and then redraw the labels
 * they affect; OnDestroy saves the result. Update polls MicrophoneController every frame for the
 * level bar and the beat flash. The credits view is built only once the fade-out finishes, and its
 * back action destroys it and runs the fade backwards.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ParentsAreaController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI languageValue = default;
	[SerializeField] TextMeshProUGUI versionLabel = default;
	[SerializeField] TextMeshProUGUI instrumentValue = default;
    [SerializeField] TextMeshProUGUI noteNamesValue = default;
    [SerializeField] TextMeshProUGUI microphoneSensitivityValue = default;
	[SerializeField] Slider microphoneSensitivitySlider = default;
    [SerializeField] Image microphoneIntensityBar = default;
    [SerializeField] GameObject parentsAreaParentObject = default;
    [SerializeField] Transform canvasTransform = default;
	[SerializeField] CanvasGroup parentsAreaCanvasGroup = default;
    [SerializeField] GameObject unlockButtonObject = default;

	[Space]
    [SerializeField] Transform rowButtonsParent = default;
    
	Tween parentsAreaFadeTween;

	[SerializeField] Image beatDetectorImage = default;
	Color beatDetectorOriginalColor = default;
	Sequence tweenBeatDetectorImageSequence;
    
    void Start()
    {
		// Read before the beat sequence is built, because that sequence's last step fades back to
		// this colour.
		beatDetectorOriginalColor = beatDetectorImage.color;

		SoundsPlayer.ChangeMixerGroupOfSources();

		ChildProofSystemDialog dialog = null;
		// Cancelling the dialog leaves this screen for the Game scene.
		dialog = ChildProofSystemDialog.Create(
			text: Language.Get("unlock-parent-area-question"),
			onConfirm: () => AnchoringPanelController.ShowBackButton(OnBackButtonClick),
			onCancel: () => SceneTransitioner.LoadLevel("Game")
		);
		// While the dialog is up, the back button cancels it. The dialog's confirm action swaps the
		// back button to OnBackButtonClick once it closes.
		AnchoringPanelController.ShowBackButton(() => { AnchoringPanelController.HideBackButton(); dialog.OnCancel?.Invoke(); });

		// Paused and kept alive so that the same tween runs forward on the credits button and
		// backwards when the credits close.
		parentsAreaFadeTween =
			parentsAreaCanvasGroup.DOFade(0, 0.15f)
				.Pause()
				.SetAutoKill(false)
				.OnComplete(() =>
				{
					// Hides the group:
					parentsAreaParentObject.SetActive(false);
					// Credits are created only after the fade-out completes, so they appear once
					// the group is already hidden.
					instantiateCredits();
				});
		
		versionLabel.text = "Hello Music " + Version.AsString;

	    setLanguageText();
	    setInstrumentText();
        setNoteNamesValueText();
        // Sensitivity is stored per instrument, so the value for the current instrument is read.
        setMicrophoneSensitivityValue(UserSettings.Active.GetSensitivityForInstrument());
        setMicrophoneValue();

		// Built once, paused and not auto-killed, so every detected beat can Restart it. It
		// punches the scale while tinting to the colour of MujiType.Re, then fades back to the
		// colour read in Start.
		tweenBeatDetectorImageSequence = DOTween.Sequence()
			.SetAutoKill(false)
			.Pause()
			.Append(
				beatDetectorImage.transform.DOPunchScale(new Vector3(0.35f, 0.35f, 1), 0.35f, 1)
			)
			.Join(
				beatDetectorImage.DOColor(MujiType.Re.MujiTypeToColor(), 0.35f)
			)
			.Append(
				beatDetectorImage.DOColor(beatDetectorOriginalColor, 0.35f)
			);

        // The unlock button is shown only while the full version is not owned.
        unlockButtonObject.SetActive(!Userdata.HasFullVersion());
	}
    
    void Update()
    {
        setMicrophoneValue();

		// Restart rewinds a flash that is still running, so each detected beat starts the punch
		// from the beginning.
		if (MicrophoneController.GetInstantBeat())
			tweenBeatDetectorImageSequence.Restart(true);
    }

	void OnDestroy()
    {
	    // The handlers in this class write to UserSettings.Active without calling Save, so changes
	    // persist through this single save when the screen is destroyed.
	    UserSettings.Active.Save();
    }

    void setMicrophoneValue()
    {
        // InverseLerp clamps to the 0–1 fill range: -90 or lower gives 0, -40 or higher gives 1,
        // and -65 gives 0.5.
        microphoneIntensityBar.fillAmount = Mathf.InverseLerp(-90, -40, MicrophoneController.GetInstantAmplitude());
    }
    
    void setMicrophoneSensitivityValue(float value)
    {
        // Settings hold a fraction, while the slider and label use whole hundredths; for example,
        // 0.456 becomes 45.6 and then 46.
        value = Mathf.Round(value * 100);
        microphoneSensitivitySlider.value = value;
        setSensitivityText(value);
    }
	
	void setLanguageText()
    {
        languageValue.text = UserSettings.Active.Language.ToLocalizedName() + " (" + UserSettings.Active.Language.ToZone() + ")";
    }

    void setInstrumentText()
    {
        instrumentValue.text = UserSettings.Active.Instrument.ToLocalizedName();
    }

    void setNoteNamesValueText()
    {
        noteNamesValue.text = UserSettings.Active.NoteNames.ToLocalizedName();
    }

    void setSensitivityText(float value)
    {
        microphoneSensitivityValue.text = "(" + value + ")";
    }

    /// <summary>
    /// Steps through an enum by position with wrap-around. This treats the enum's values as 0 to
    /// length-1, with no gaps.
    /// </summary>
    int getNextEnumValue(Type type, int value, int inc = 1)
    {
        int enumValueLength = Enum.GetValues(type).Length;
        // Adding the length before the modulo keeps negative steps in range; with 4 values, value
        // 0 and inc -1 give (0-1+4)%4 = 3. The result stays valid only while value+inc+length is
        // not negative.
        return (value + inc + enumValueLength) % enumValueLength;
    }

    /// <summary>
    /// Loads the credits prefab, places it under the canvas, and sets its back action so that the
    /// settings screen comes back.
    /// </summary>
    void instantiateCredits()
    {
		// Loads the prefab:
		GameObject creditsPrefab = Resources.Load<GameObject>("Prefabs/Credits Prefab");

        // Instantiates the prefab:
        CreditsController creditsController = GameObject.Instantiate(creditsPrefab).GetComponent<CreditsController>();

        // Gets the transform and sets its parent to the canvas transform:
        Transform creditsTransform = creditsController.transform;
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        creditsTransform.SetParent(canvasTransform, false);

        // Sets its index to 0:
        creditsTransform.SetSiblingIndex(0);

        // Creates the action to destroy the prefab:
		Action action = () =>
        {
            // The group is reactivated before the fade runs backwards, so it is visible while it
            // fades back in.
            parentsAreaParentObject.SetActive(true);
            Destroy(creditsController.gameObject);
	        AnchoringPanelController.ShowBackButton(OnBackButtonClick);
	        parentsAreaFadeTween.PlayBackwards();
	        // Every row button is set back to a scale of (1,1,1) when returning from the credits.
	        for (int i = 0; i < rowButtonsParent.childCount; i++)
	        {
		        rowButtonsParent.GetChild(i).transform.localScale = new Vector3(1, 1, 1);
	        }
        };

        // Sets the action:
        creditsController.OnBackButtonClick = action;
    }

    /// <summary>
    /// Moves the note-name setting into the set each language accepts: German keeps H or C, Spanish
    /// keeps Do or D, and every other language keeps Do or C. For example, switching to German with
    /// Do selected gives H.
    /// </summary>
    void setCurrentNoteNamesForLanguage()
    {
        if (UserSettings.Active.Language == LanguageType.German)
        {
            if (UserSettings.Active.NoteNames == NoteNames.Do)
            {
                UserSettings.Active.NoteNames = NoteNames.H;
            }
            else if (UserSettings.Active.NoteNames == NoteNames.D)
            {
                UserSettings.Active.NoteNames = NoteNames.C;
            }
        }
        else if (UserSettings.Active.Language == LanguageType.Spanish)
        {
            if (UserSettings.Active.NoteNames == NoteNames.H)
            {
                UserSettings.Active.NoteNames = NoteNames.Do;
            }
            else if (UserSettings.Active.NoteNames == NoteNames.C)
            {
                UserSettings.Active.NoteNames = NoteNames.D;
            }
        }
        else //English
        {
            // Any language that is neither German nor Spanish is handled by this branch.
            if (UserSettings.Active.NoteNames == NoteNames.H)
            {
                UserSettings.Active.NoteNames = NoteNames.Do;
            }
            else if (UserSettings.Active.NoteNames == NoteNames.D)
            {
                UserSettings.Active.NoteNames = NoteNames.C;
            }
        }
    }
    
    public void OnLanguageLeftButtonClick()
    {
        UserSettings.Active.Language = (LanguageType) getNextEnumValue(typeof(LanguageType), (int) UserSettings.Active.Language, -1);
        setLanguageText();
        // The remap runs before the labels are redrawn, so the note-name label shows the adjusted
        // value.
        setCurrentNoteNamesForLanguage();
        setInstrumentText();
        setNoteNamesValueText();
    }

    public void OnLanguageRightButtonClick()
    {
        UserSettings.Active.Language = (LanguageType) getNextEnumValue(typeof(LanguageType), (int) UserSettings.Active.Language);
        setLanguageText();
        setCurrentNoteNamesForLanguage();
        setInstrumentText();
        setNoteNamesValueText();
    }
	
    public void OnInstrumentLeftButtonClick()
    {
        UserSettings.Active.Instrument = (Instrument) getNextEnumValue(typeof(Instrument), (int) UserSettings.Active.Instrument, -1);
        // Each instrument keeps its own sensitivity, so the slider and its label reload after the
        // switch.
        setMicrophoneSensitivityValue(UserSettings.Active.GetSensitivityForInstrument());
        setInstrumentText();
    }
	
    public void OnInstrumentRightButtonClick()
    {
        UserSettings.Active.Instrument = (Instrument) getNextEnumValue(typeof(Instrument), (int) UserSettings.Active.Instrument);
        setMicrophoneSensitivityValue(UserSettings.Active.GetSensitivityForInstrument());
        setInstrumentText();
    }

    public void OnMicrophoneSensitivitySliderValueChanged(float value)
    {
        // Rounds to a whole step before showing and storing it; for example, 45.7 becomes 46 and
        // is stored as 0.46.
        value = (float) Math.Round(value);
        setSensitivityText(value);
        value = value / 100;
        UserSettings.Active.SetSensitivityForInstrument(value);
    }
    
    public void OnNoteNamesLeftButtonClick()
    {
        // The step size depends on the language and the current name, and getNextEnumValue wraps
        // it around the enum.
        int direction = -1;
        
        if (UserSettings.Active.Language == LanguageType.German && UserSettings.Active.NoteNames == NoteNames.H ||
            UserSettings.Active.Language == LanguageType.Spanish && UserSettings.Active.NoteNames == NoteNames.D)
        {
            // German starting from H and Spanish starting from D move three positions back.
            direction = -3;
        }
        else if (UserSettings.Active.Language == LanguageType.English)
        {
            // Only LanguageType.English moves two positions; German and Spanish in other states,
            // and any other language, move one.
            direction = -2;
        }
        
        UserSettings.Active.NoteNames = (NoteNames) getNextEnumValue(typeof(NoteNames), (int) UserSettings.Active.NoteNames, direction);
        setNoteNamesValueText();
    }

    public void OnNoteNamesRightButtonClick()
    {
        int direction = 1;
        
        if (UserSettings.Active.Language == LanguageType.German && UserSettings.Active.NoteNames == NoteNames.C ||
            UserSettings.Active.Language == LanguageType.Spanish && UserSettings.Active.NoteNames == NoteNames.Do)
        {
            // These are the mirror cases of the left button: German from C and Spanish from Do
            // move three positions forward.
            direction = 3;
        }
        else if (UserSettings.Active.Language == LanguageType.English)
        {
            direction = 2;
        }
        
        UserSettings.Active.NoteNames = (NoteNames) getNextEnumValue(typeof(NoteNames), (int) UserSettings.Active.NoteNames, direction);
        setNoteNamesValueText();
    }

    public void OnResetButtonClick()
    {
        // The settings are reset only after confirmation, and afterwards only the instrument label
        // and the sensitivity are redrawn.
        ConfirmationDialog.Create(Language.Get("question-reset-settings-to-default"),
            () =>
            {
                UserSettings.Active.ResetSettings();

                setInstrumentText();
                setMicrophoneSensitivityValue(UserSettings.Active.GetSensitivityForInstrument());
            });
    }

    public void OnCreditsButtonClick()
    {
		// This only starts the fade-out; the credits view is created by the tween's OnComplete.
		parentsAreaFadeTween.PlayForward();
    }

    public void OnCyroliaWebsiteButtonClick()
    {
        Application.OpenURL("https://www.music-studio.example");
    }

    public void OnLanvelioWebsiteButtonClick()
    {
        Application.OpenURL("http://www.music-publisher.example/index.php/home.html");
    }

    public void OnBackButtonClick()
    {
		// The back button is hidden before the scene change so that it does not linger over the
		// next scene.
		AnchoringPanelController.HideBackButton();
		SceneTransitioner.LoadLevel("Game");
    }
}
