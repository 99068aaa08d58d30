/*
 * Base for the modal dialogs: a prefab is loaded and instantiated, then fades in through a paused
 * DOTween sequence and closes through confirm, cancel, Close or Hide. Closing disables input and
 * fades out. endDialog then destroys the object, or rewinds and deactivates it for reuse, and
 * fires the end callback that matches the completion reason. isInteractive gates the button
 * handlers, and subclasses override the three animation hooks.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour {
    /// <summary>
    /// OnConfirm and OnCancel fire when closing starts; OnEndAnimationAfterConfirm and
    /// OnEndAnimationAfterCancel fire after the fade-out ends.
    /// </summary>
    public Action OnConfirm;
    public Action OnCancel;
    public Action OnEndAnimationAfterConfirm;
    public Action OnEndAnimationAfterCancel;
    public Action OnShow;
    public Action OnHide;
    /// <summary>
    /// Invoked from the entrance sequence's OnComplete.
    /// </summary>
    public Action OnEndForwardAnimation;
    public Graphic BackgroundImage;
    
    [SerializeField]
    protected Transform DialogTransform;

    protected bool isInteractive;
    protected Tweener alphaTween;
    protected Sequence entranceAnimation;
    protected CustomGraphicRaycaster graphicRaycaster;
    private DialogCompletionReason completionReason;
    protected const float animationDuration = 0.15f;

    [SerializeField]
    protected CanvasGroup canvasGroup;

    /// <summary>
    /// When false, endDialog keeps the object for a later Show instead of destroying it.
    /// </summary>
    protected bool destroyOnEnd = true;

    private Action<bool> backButtonAnimationCallback;
    private Action<bool> exitButtonAnimationCallback;

    /// <summary>
    /// The public form of create, for callers outside the dialog classes.
    /// </summary>
    public static Dialog Create(string prefabPath, Action onConfirm = null, Action onCancel = null, bool doAutoAnimate = true, int nFramesToWait = 1)
    {
        return create(prefabPath, onConfirm, onCancel, doAutoAnimate, nFramesToWait);
    }

    public static T Create<T>(string prefabPath, Action onConfirm = null, Action onCancel = null, bool doAutoAnimate = true, int nFramesToWait = 1) where T : Dialog
    {
        return (T)create(prefabPath, onConfirm, onCancel, doAutoAnimate, nFramesToWait);
    }

    /// <summary>
    /// Loads the prefab from Resources, wires callbacks and builds the paused entrance sequence. By
    /// default the sequence plays after nFramesToWait frames rather than in the creating frame. With
    /// isBlockingBackground the background takes every click, so nothing behind the dialog can be
    /// pressed while it is open.
    /// </summary>
    protected static Dialog create(string prefabPath, Action onConfirm = null, Action onCancel = null, bool doAutoAnimate = true, int nFramesToWait = 1, bool isBlockingBackground = false)
    {
        Dialog prefab = Resources.Load<Dialog>(prefabPath);
        Dialog dialog = Instantiate(prefab);
        // animateBackwards and resetAnimationImplementation toggle this raycaster, so the prefab
        // needs one among its children.
        dialog.graphicRaycaster = dialog.GetComponentInChildren<CustomGraphicRaycaster>();
        if (isBlockingBackground)
            dialog.BackgroundImage.raycastTarget = true;
        dialog.setupActions(onConfirm, onCancel);
        // Built before the coroutine starts so forwardsAnimationImplementation has a sequence to
        // restart.
        dialog.createForwardsAnimation();
        if (doAutoAnimate)
            dialog.StartCoroutine(dialog.delayPlayAnimation(nFramesToWait));
        return dialog;
    }

    /// <summary>
    /// The back and exit callbacks get true when the dialog animates in and false when it animates
    /// out, to show and hide those buttons with it.
    /// </summary>
    protected static Dialog create(string prefabPath, Action onConfirm, Action onCancel, Action<bool> backButtonAnimationCallback, Action<bool> exitButtonAnimationCallback, bool doAutoAnimate = true, int nFramesToWait = 1)
    {
        Dialog dialog = create(prefabPath, onConfirm, onCancel, doAutoAnimate, nFramesToWait);
        dialog.backButtonAnimationCallback = backButtonAnimationCallback;
        dialog.exitButtonAnimationCallback = exitButtonAnimationCallback;
        return dialog;
    }

    protected void setupActions(Action onConfirm = null, Action onCancel = null)
    {   
        OnConfirm = onConfirm;
        OnCancel = onCancel;
    }

    public virtual void Show() 
    {
        // Show is meant for a dialog that Hide deactivated with destroying turned off; on an
        // already active dialog it only logs.
        if (gameObject.activeSelf)
        {
            Debug.LogError(gameObject.name + " is already enabled. Should not be calling Show again.");
            return;
        }

        gameObject.SetActive(true);
        animateForwards();
        OnShow?.Invoke();
    }

    public virtual void Hide(bool destroyInsteadOfDisabling = false) 
    {
        if (!gameObject.activeSelf)
        {
            Debug.LogError(gameObject.name + " is already disabled. Should not be calling Hide again.");
            return;
        }
        
        // Stored here because endDialog reads it only after the fade-out ends.
        destroyOnEnd = destroyInsteadOfDisabling;
        animateBackwards();
        OnHide?.Invoke();
    }

    public virtual void Kill() 
    {
        Destroy(gameObject);
    }

    public void SetDestroyOnEnd(bool destroyOnEnd) {
        this.destroyOnEnd = destroyOnEnd;
    }

    /// <summary>
    /// Closes the dialog as a confirm does; with false the confirm callback is left out, for
    /// callers that run their own after closing.
    /// </summary>
    public void Close(bool invokeOnConfirm = true)
    {
        // Ignored once closing has begun, since animateBackwards clears isInteractive, so a second
        // click cannot close twice.
        if (!isInteractive)
            return;
        completionReason = DialogCompletionReason.Confirm;
        animateBackwards();
        if (invokeOnConfirm)
            OnConfirm?.Invoke();
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void OnConfirmButtonClick()
    {
        if (!isInteractive)
            return;
        completionReason = DialogCompletionReason.Confirm;
        animateBackwards();
        OnConfirm?.Invoke();
    }

    public virtual void OnCancelButtonClick()
    {
        if (!isInteractive)
            return;
        completionReason = DialogCompletionReason.Cancel;
        animateBackwards();
        OnCancel?.Invoke();
    }

    protected void animateForwards() 
    {
        // isInteractive is set back to true right after the entrance starts, so buttons work
        // during the fade-in; only the closing path leaves it false.
        isInteractive = false;
        forwardsAnimationImplementation();
        playButtonsAnimations(true);
        isInteractive = true;
    }

    protected void animateBackwards() 
    {
        isInteractive = false;
        // Stops clicks reaching the dialog while it fades out; resetAnimationImplementation
        // enables it again for reuse.
        graphicRaycaster.enabled = false;
        backwardsAnimationImplementation();
        playButtonsAnimations(false);
    }

    private void playButtonsAnimations(bool isForwardAnimation)
    {
        backButtonAnimationCallback?.Invoke(isForwardAnimation);
        exitButtonAnimationCallback?.Invoke(isForwardAnimation);
    }

    protected virtual void createForwardsAnimation() 
    {
        // From() fades from alpha 0 to the canvas group's current alpha in 0.15 seconds; auto-kill
        // is off so both tweens survive for Restart, Rewind and the Elapsed read when closing.
        alphaTween = canvasGroup.DOFade(0, animationDuration).From().SetEase(Ease.Linear, 3f).SetAutoKill(false);
        entranceAnimation = DOTween.Sequence().Join(alphaTween).SetAutoKill(false).Pause().OnComplete(() => {
            OnEndForwardAnimation?.Invoke();
        });
    }

    protected void endDialog() 
    {
        if (destroyOnEnd)
        {
            Destroy (gameObject);
        }
        else
        {
            resetAnimationImplementation();
            gameObject.SetActive(false);
        }
        // Runs after the destroy call as well, since Destroy takes effect only at the end of the
        // frame.
        if (completionReason == DialogCompletionReason.Confirm) {
            OnEndAnimationAfterConfirm?.Invoke();
        }
        else {
            OnEndAnimationAfterCancel?.Invoke();
        }
    }

    protected virtual void backwardsAnimationImplementation() {
        if (alphaTween == null) {
            endDialog();
            return;
        }

        // The fade-out lasts as long as the fade-in has run: at 0.075 of 0.15 seconds it lasts
        // 0.075 seconds, and after a finished fade-in it lasts the full 0.15.
        float alphaAlreadyElapsedProportion = alphaTween.Elapsed(true) / alphaTween.Duration(true);

        DOTween.Sequence().Join(
            canvasGroup.DOFade(0, alphaAlreadyElapsedProportion * animationDuration).SetEase(Ease.Linear)
        ).OnComplete(() => {
            endDialog();
        });
        // Pausing keeps the entrance fade from competing with the new fade-out over the canvas
        // alpha.
        entranceAnimation.Pause();
    }

    protected virtual void forwardsAnimationImplementation() 
    {
        entranceAnimation.Restart();
    }

    protected virtual void resetAnimationImplementation() 
    {
        // Rewinding returns the alpha to the From() start value of 0, ready for the next Show.
        entranceAnimation.Rewind();
        graphicRaycaster.enabled = true;
    }

    private IEnumerator delayPlayAnimation(int nFramesToWait) {
        // The post-decrement waits exactly nFramesToWait frames: 1 yields once and plays on the
        // next frame, while 0 or less plays inside create, because a coroutine runs synchronously
        // up to its first yield.
        while (nFramesToWait-- > 0) {
            yield return null;
        }
        isInteractive = false;
        forwardsAnimationImplementation();
        playButtonsAnimations(true);
        isInteractive = true;
    }
}
