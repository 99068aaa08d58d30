/*
 * Drives a row of toggles, one per Muji type other than None, that pick the current Muji through
 * GameController. setMujiToggles wires each toggle. Playable types switch the current Muji and
 * lock the chosen toggle, while trial-locked types are dimmed and open the features dialog
 * instead. A coroutine shakes the unchosen toggles in random order on a loop. FadeToggles, called
 * from outside, fades the whole group out when the Muji sleeps and back in when it wakes, moving
 * the note name and particles to the chosen toggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System;

public class UIController : MonoBehaviour {
    /// <summary>
    /// Holds per-toggle references plus a paused punch-rotation tween that is restarted for each
    /// shake.
    /// </summary>
    private struct MujiToggleData {
        public AwesomeToggle Toggle;
        public RectTransform ToggleRectTransform;
        public ButtonScale ToggleScale;
        public Tweener ShakeTween;
        public Tweener ScaleTween;
    }

    [SerializeField] private RectTransform togglesParent;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private TextMeshProUGUI togglesText;
    [SerializeField] private ParticleSystem togglesParticleSystem;
    [SerializeField] private Button parentsAreaButton;
    [SerializeField] private Image helpMujiImage;

    const float parentsAreaButtonFinalAlpha = 0.16f;
    const float trialMujiButtonsFinalAlpha = 0.2f;
    /// <summary>
    /// In seconds; used alike for the note text fade, the toggle group fade and the parents area
    /// button fade.
    /// </summary>
    const float noteTextFadeDuration = 2f;

    Tween mujiTogglesGroupTween;
    Sequence noteTextSequence;

    /// <summary>
    /// The Muji type whose name and color the note text shows; compared on wake to skip
    /// repositioning when nothing changed.
    /// </summary>
    MujiType lastLoadedMujiType;
    AudioClip textParticleSystemSound;

    const float mujiToggleShakingDuration = 0.5f;
    const float mujiToggleShakingStrength = -10f;
    const int mujiToggleShakingVibrato = 6;
    const float mujiToggleShakingElasticity = 1f;
    const float mujiToggleScaleDuration = mujiToggleShakingDuration;
    const float mujiToggleScaleStrength = 0.2f;
    const int mujiToggleScaleVibrato = 3;
    const float mujiToggleScaleElasticity = 0f;
    const float timeBetweenCycles = 3f;
    const float timeBetweenShakes = 0.2f;
    IEnumerator mujiToggleAnimationRoutine;
    MujiToggleData[] mujiTogglesDataArray;
    /// <summary>
    /// Holds the toggle indexes and is shuffled in place each animation cycle to vary the shake
    /// order.
    /// </summary>
    int[] mujiTogglesDataIndexesArray;

    /// <summary>
    /// The toggles fade out as a group while the Muji sleeps; the note name fades in over the
    /// chosen toggle when the Muji wakes; each wake completes the note text sequence, and a new
    /// one is built for the next wake.
    /// </summary>
    void Start() {
        // Kept alive and paused so the same fade can be played forward to hide and backward to
        // show, any number of times.
        mujiTogglesGroupTween = canvasGroup.DOFade(0f, noteTextFadeDuration).SetAutoKill(false).Pause();
        void buildNoteTextSequence() =>
            noteTextSequence = DOTween.Sequence().Append(togglesText.DOFade(1f, noteTextFadeDuration)).Pause().OnComplete(buildNoteTextSequence);
        buildNoteTextSequence();
        textParticleSystemSound = Resources.Load<AudioClip>("Audio/Emotions/Muji Particle System");
        setMujiToggles();
        startMujiTogglesAnimation();
    }

    void setMujiToggles() {
        lastLoadedMujiType = GameController.GetCurrentMujiType();

        Array mujiTypesValues = Enum.GetValues(typeof(MujiType));
        int mujiTypesValuesLastIndex = mujiTypesValues.Length - 1;
        // One slot per enum value less one for None, indexed by the enum's integer value, so every
        // type other than None must have a value below that count.
        mujiTogglesDataArray = new MujiToggleData[mujiTypesValuesLastIndex];
        mujiTogglesDataIndexesArray = new int[mujiTypesValuesLastIndex];

        foreach (MujiType mujiType in mujiTypesValues) {
            if (mujiType == MujiType.None)
                continue;

            // Relies on the child order under togglesParent matching the MujiType values.
            RectTransform mujiTransform = (RectTransform) togglesParent.GetChild((int) mujiType);
            AwesomeToggle mujiToggle = mujiTransform.GetComponent<AwesomeToggle>();
            ButtonScale mujiToggleScale = mujiTransform.GetComponent<ButtonScale>();
            Image mujiImage = (Image) mujiToggle.targetGraphic;

            mujiTogglesDataArray[(int) mujiType] = new MujiToggleData {
                Toggle = mujiToggle,
                ToggleRectTransform = mujiTransform,
                ToggleScale = mujiToggleScale,
                ShakeTween = mujiTransform
                                .DOPunchRotation(new Vector3(0f, 0f, mujiToggleShakingStrength), mujiToggleShakingDuration, mujiToggleShakingVibrato, mujiToggleShakingElasticity)
                                .SetAutoKill(false)
                                .Pause()
            };
            mujiTogglesDataIndexesArray[(int) mujiType] = (int) mujiType;

            Action<bool> onValueChangeCallback;
            MujiType callbackMujiType = mujiType;
            
            // Playable types get the real switch; the others get a callback that undoes the press.
            if (Userdata.HasFullVersion() || GameController.TrialMujis.Contains(callbackMujiType)) {
                onValueChangeCallback = (value) => onTogglePressAction(value, callbackMujiType, mujiToggle, mujiToggleScale);
                
                if (callbackMujiType == lastLoadedMujiType) {
                    mujiToggle.isOn = true;
                    // As onTogglePressAction does for a chosen toggle, so it cannot be switched off.
                    mujiToggle.targetGraphic.raycastTarget = false;
                    mujiToggleScale.enabled = false;
                    // Waits to the end of the frame so layout has placed the toggle before its
                    // position is read. Alpha 0 keeps the note text hidden until the wake fade.
                    StartCoroutine(positionInitialParticleAndTextObjects(callbackMujiType, 0f));
                }
            }
            else
                onValueChangeCallback = returnCallbackForTrialModeAndChangeAlpha(mujiToggle, mujiImage);

            mujiToggle.onValueChanged.AddListener((value) => onValueChangeCallback(value));
        }
    }

    IEnumerator animateMujiTogglesRoutine() {
        while(true) {
            // Example: with four unchosen toggles, a cycle shakes each one 0.2 s apart, about 0.8
            // s, then pauses 3 s before reshuffling.
            mujiTogglesDataIndexesArray.Shuffle();

            foreach(int mujiTypeIndex in mujiTogglesDataIndexesArray) {
                // The current Muji is read on each pass, so a toggle chosen mid-cycle stops
                // shaking from then on.
                if (mujiTypeIndex == (int) GameController.GetCurrentMujiType())
                    continue;

                MujiToggleData mujiTypeData = mujiTogglesDataArray[mujiTypeIndex];
                mujiTypeData.ShakeTween.Restart();
                // The scale punch is a new tween each time, unlike the stored rotation tween.
                mujiTypeData.ToggleRectTransform.DOPunchScale(new Vector2(mujiToggleScaleStrength, mujiToggleScaleStrength), mujiToggleScaleDuration, mujiToggleScaleVibrato, mujiToggleScaleElasticity);

                yield return Yielders.WaitForSeconds(timeBetweenShakes);
            }

            yield return Yielders.WaitForSeconds(timeBetweenCycles);
        }
    }

    void onTogglePressAction(bool value, MujiType newMujiType, AwesomeToggle toggle, ButtonScale toggleScale) {
        // Only a switch to on does anything here.
        if (value) {
            // Read before SetCurrentMujiType below, since afterwards it would return the new type.
            MujiToggleData lastMujiData = mujiTogglesDataArray[(int) GameController.GetCurrentMujiType()];

            AwesomeToggle lastMujiToggle = lastMujiData.Toggle;
            lastMujiToggle.targetGraphic.raycastTarget = true;
            lastMujiToggle.isOn = false;
            lastMujiData.ToggleScale.enabled = true;

            // With raycasts off, the chosen toggle cannot be pressed again, so it cannot be
            // switched off or chosen twice.
            toggle.targetGraphic.raycastTarget = false;
            toggleScale.enabled = false;

            GameController.SetCurrentMujiType(newMujiType);
        }
    }

    Action<bool> returnCallbackForTrialModeAndChangeAlpha(AwesomeToggle toggle, Image toggleImage) {
        Action<bool> onValueChanged = (value) => {
            // Opens the features dialog and turns the toggle back off, so a locked type never
            // stays selected.
            if (value) {
                GameController.CallFeaturesDialog();
                toggle.isOn = false;
            }
        };

        Color imageColor = toggleImage.color;
        imageColor.a = trialMujiButtonsFinalAlpha;
        toggleImage.color = imageColor;

        return onValueChanged;
    }

    IEnumerator positionInitialParticleAndTextObjects(MujiType newMujiType, float noteTextAlphaValue) {
        yield return Yielders.EndOfFrame;

        setParticleAndTextObjects(newMujiType, noteTextAlphaValue);
    }

    /// <summary>
    /// Places the note text and particle system at the toggle's position plus a per-type offset. It
    /// also sets the text's color and alpha and its localized note name from the type and the
    /// user's note naming setting.
    /// </summary>
    void setParticleAndTextObjects(MujiType newMujiType, float noteTextAlphaValue) {
        Vector2 newPositionForParticleAndText =
            mujiTogglesDataArray[(int) newMujiType].ToggleRectTransform.anchoredPosition +
            newMujiType.MujiTypeToTextDisplacement();

        togglesText.rectTransform.anchoredPosition = newPositionForParticleAndText;
        togglesText.color = newMujiType.MujiTypeToColor(noteTextAlphaValue);
        togglesText.text = newMujiType.MujiTypeToLocalizedName(UserSettings.Active.NoteNames);

        togglesParticleSystem.ChangeColor(newMujiType.MujiTypeToComplemetaryColors());
        ((RectTransform) togglesParticleSystem.transform).anchoredPosition = newPositionForParticleAndText;
    }

    /// <summary> Called with true to enable and false to disable </summary>
    public void EnableAndDisableMujiToggles(bool enableMujiToggle) {
        foreach (int mujiTypeIndex in mujiTogglesDataIndexesArray) {
            // The chosen toggle is skipped so it stays locked.
            if (mujiTypeIndex == (int) GameController.GetCurrentMujiType())
                continue;

            MujiToggleData mujiTypeData = mujiTogglesDataArray[mujiTypeIndex];
            mujiTypeData.Toggle.targetGraphic.raycastTarget = enableMujiToggle;
            mujiTypeData.ToggleScale.enabled = enableMujiToggle;
        }
    }

    /// <summary> Called with false to fade out and with true to fade back in </summary>
    public void FadeToggles(bool mujiWakingUp) {
        if (mujiWakingUp) {
            // Shaking stops once the Muji wakes.
            if (mujiToggleAnimationRoutine != null) {
                StopCoroutine(mujiToggleAnimationRoutine);
                mujiToggleAnimationRoutine = null;
            }

            MujiType mujiType = GameController.GetCurrentMujiType();
            if (lastLoadedMujiType != mujiType) {
                setParticleAndTextObjects(mujiType, 0f);
                lastLoadedMujiType = mujiType;
            }

            // Snaps the note text to full alpha at once instead of fading it.
            noteTextSequence.Complete();
            togglesParticleSystem.Play();
            SoundsPlayer.PlaySound(textParticleSystemSound, 0.3f);
            // Backwards runs the paused fade toward the group's starting alpha, showing the
            // toggles again.
            mujiTogglesGroupTween.PlayBackwards();
        }
        else {
            // Fades the group to alpha 0 over two seconds and restores input on every unchosen
            // toggle.
            mujiTogglesGroupTween.PlayForward();
            EnableAndDisableMujiToggles(enableMujiToggle: true);
        }
    }

    public void FadeParentsAreaButton() {
        parentsAreaButton.gameObject.SetActive(true);
        parentsAreaButton.targetGraphic.DOFade(parentsAreaButtonFinalAlpha, noteTextFadeDuration);
    }

    public void OnParentsAreaButtonClick() {
        // Stops beats and tucks the Muji away before loading the parents area scene.
        GameController.EnableDisableBeatSystem(false, -1);
        GameController.TuckMujiBeforeDestroyingScene();
        SceneTransitioner.LoadLevel("Parents Area", 0.15f, 0.4f, false);
    }

    void startMujiTogglesAnimation() {
        mujiToggleAnimationRoutine = animateMujiTogglesRoutine();
        StartCoroutine(mujiToggleAnimationRoutine);
    }
}
