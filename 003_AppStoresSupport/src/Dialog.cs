using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour {
    public Action OnConfirm;
    public Action OnCancel;
    public Action OnEndAnimationAfterConfirm;
    public Action OnEndAnimationAfterCancel;
    public Action OnShow;
    public Action OnHide;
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

    protected bool destroyOnEnd = true;

    /// <summary>
    /// Loads the prefab from Resources, wires callbacks and builds the paused entrance sequence. By
    /// default the sequence plays after nFramesToWait frames rather than in the creating frame.
    /// </summary>
    protected static Dialog create(string prefabPath, Action onConfirm = null, Action onCancel = null, bool doAutoAnimate = true, int nFramesToWait = 1)
    {
        Dialog prefab = Resources.Load<Dialog>(prefabPath);
        Dialog dialog = Instantiate(prefab);
        dialog.graphicRaycaster = dialog.GetComponentInChildren<CustomGraphicRaycaster>();
        dialog.setupActions(onConfirm, onCancel);
        dialog.createForwardsAnimation();
        if (doAutoAnimate)
            dialog.StartCoroutine(dialog.delayPlayAnimation(nFramesToWait));
        return dialog;
    }

    protected void setupActions(Action onConfirm = null, Action onCancel = null)
    {   
        OnConfirm = onConfirm;
        OnCancel = onCancel;
    }

    /// <summary>
    /// Only for dialogs kept disabled after a Hide without destroy; logs and does nothing if
    /// already active.
    /// </summary>
    public virtual void Show() 
    {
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
        
        // Each Hide overwrites destroyOnEnd, so the default false disables rather than destroys.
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
    /// Ignored until the entrance starts and after any close begins, so a double click cannot
    /// confirm twice. The close animation starts before the callback runs.
    /// </summary>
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
        isInteractive = false;
        forwardsAnimationImplementation();
        isInteractive = true;
    }

    protected void animateBackwards() 
    {
        isInteractive = false;
        // Blocks further clicks for the rest of the closing fade.
        graphicRaycaster.enabled = false;
        backwardsAnimationImplementation();
    }

    protected virtual void createForwardsAnimation() 
    {
        // From() fades in from alpha 0. AutoKill is off so the same tween can be rewound and
        // replayed when the dialog is reused.
        alphaTween = canvasGroup.DOFade(0, animationDuration).From().SetEase(Ease.Linear, 3f).SetAutoKill(false);
        entranceAnimation = DOTween.Sequence().Join(alphaTween).SetAutoKill(false).Pause().OnComplete(() => {
            OnEndForwardAnimation?.Invoke();
        });
    }

    /// <summary>
    /// Completion callbacks run after the destroy or disable, chosen by the last button that closed
    /// the dialog; Hide leaves the previous reason in place.
    /// </summary>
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

        float alphaAlreadyElapsedProportion = (float) alphaTween.Elapsed(true) / (float) alphaTween.Elapsed(true);

        DOTween.Sequence().Join(
            canvasGroup.DOFade(0, alphaAlreadyElapsedProportion * animationDuration).SetEase(Ease.Linear)
        ).OnComplete(() => {
            endDialog();
        });
        entranceAnimation.Pause();
    }

    protected virtual void forwardsAnimationImplementation() 
    {
        entranceAnimation.Restart();
    }

    /// <summary>
    /// Rewinds to the start and re-enables input so a disabled dialog can be shown again.
    /// </summary>
    protected virtual void resetAnimationImplementation() 
    {
        entranceAnimation.Rewind();
        graphicRaycaster.enabled = true;
    }

    private IEnumerator delayPlayAnimation(int nFramesToWait) {
        // Waits the given number of frames, so the default of one starts the entrance on the next
        // frame.
        while (nFramesToWait-- > 0) {
            yield return null;
        }
        isInteractive = false;
        forwardsAnimationImplementation();
        isInteractive = true;
    }
}
