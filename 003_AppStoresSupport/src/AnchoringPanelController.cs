/*
 * Shows and hides a back button and an exit button through static calls on one shared instance,
 * fading each with a paused, reusable tween. Showing a button plays its tween forward from alpha
 * zero, replaces its click listeners with the given action and stores that action, so other code
 * can read it back and restore it later. Hiding plays the tween backwards, and its rewind handler
 * deactivates the button when the fade-out reaches the start. Awake must run before any static
 * call, since every call goes through the instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AnchoringPanelController : MonoBehaviour {
    /// <summary>
    /// Shared instance read by every static method; it is set by the first Awake to run.
    /// </summary>
    private static AnchoringPanelController instance;

    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button exitButton;

    Tween backButtonTween;
    Tween exitButtonTween;

    Action backButtonCallback;
    Action exitButtonCallback;

    Action savedBackButtonCallback;
    Action savedExitButtonCallback;

    const float ANIMATION_DURATION = .15f;

    private void Awake() {
        if (instance == null) {
            instance = this;
        }

        // From() animates from alpha zero up to the graphic's current alpha. Auto-kill is off and
        // the tween starts paused, so the same tween can be restarted and reversed any number of
        // times. Reaching the start while running backwards fires the rewind handler, which
        // deactivates the button.
        instance.backButtonTween = instance.backButton.targetGraphic.DOFade(0f, ANIMATION_DURATION).From().SetEase(Ease.Linear, 3f).SetAutoKill(false).Pause()
            .OnRewind(() => {
                instance.backButton.gameObject.SetActive(false);
            });

        instance.exitButtonTween = instance.exitButton.targetGraphic.DOFade(0f, ANIMATION_DURATION).From().SetEase(Ease.Linear, 3f).SetAutoKill(false).Pause()
             .OnRewind(() => {
                 instance.exitButton.gameObject.SetActive(false);
             });
    }

    public static Action GetBackButtonCallback() {
        return instance.backButtonCallback;
    }

    public static Action GetExitButtonCallback() {
        return instance.exitButtonCallback;
    }

    public static void ShowBackButton(Action onButtonPress) {
        instance.fadeButtons(true, instance.backButtonTween, instance.backButton);
        instance.setButtonsCallbacks(instance.backButton, onButtonPress);
        instance.backButtonCallback = onButtonPress;
    }

    public static void HideBackButton() {
        instance.fadeButtons(false, instance.backButtonTween, instance.backButton);
        // Cleared so that GetBackButtonCallback returns null while the button is hidden; callers
        // rely on that to tell whether to restore or hide it.
        instance.backButtonCallback = null;
    }

    public static void ShowExitButton(Action onButtonPress) {
        instance.fadeButtons(true, instance.exitButtonTween, instance.exitButton);
        instance.setButtonsCallbacks(instance.exitButton, onButtonPress);
        instance.exitButtonCallback = onButtonPress;
    }

    public static void HideExitButton() {
        instance.fadeButtons(false, instance.exitButtonTween, instance.exitButton);
        instance.exitButtonCallback = null;
    }

    void setButtonsCallbacks(Button button, Action onButtonPress) {
        // Old listeners are removed first, so a click runs only the action from the latest Show
        // call.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => { onButtonPress(); });
    }

    void fadeButtons(bool isForwardAnimation, Tween tween, Button button) {
        if (isForwardAnimation) {
            // The tween restarts only when the button is inactive or still fading out. A button
            // that is fading in or fully shown is left as it is, so repeated Show calls don't make
            // it flicker.
            if (!button.gameObject.activeSelf || tween.IsBackwards()) {
                button.gameObject.SetActive(true);
                tween.Restart(true);
            }
        } else if (button.gameObject.activeSelf) {

            // Reversing, rather than deactivating at once, lets the fade-out play; the rewind
            // handler set in Awake deactivates the button when it ends.
            tween.PlayBackwards();
        }
    }
}
