/*
 * Drives license unlocking. UnlockFullVersionChecks decides whether to show an expiry notice, a
 * child-proof prompt and the unlock dialog. The unlock dialog opens InsertLicenseDialog, which
 * posts the entered ID and key to a server and decodes the reply into LicenseCheckResponse. On an
 * Ok result the license is saved to Userdata and a confirmation request is sent. The unlock dialog
 * then stacks an information dialog, closes itself and the license dialog, and raises
 * FullGameUnlockEvent for listeners registered through Events. UnlockFullVersionDialog fills in
 * the texts and the button layout for the abstract base.
 */
using System;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Deserialized by Json.NET from the check server's reply. The license check below reads only
/// Result, Features, ExpirationDate, MinProductVersion and ServerMessage.
/// </summary>
public class LicenseCheckResponse
{
    public LicenseCheckResponseType Result;
    public LicenseFeatures Features;
    /// <summary>
    /// Nullable fields stay null when the reply omits them or sends null.
    /// </summary>
    public int? UsesLeft;
    public int Uses;
    public DateTime? ExpirationDate;
    public int MinProductVersion;
    public DateTime? DlcExpirationDate;
    public string ServerMessage;
    public DateTime ServerDateTime;
}

/// <summary>
/// Dialog with two input fields for a license ID and key. While the server check runs, the confirm
/// button shows a spinning loading image; when the check ends, it shows a check mark again.
/// </summary>
public class InsertLicenseDialog : Dialog
{
    [SerializeField]
    private TMP_InputField idInput = null;

    [SerializeField]
    private TMP_InputField keyInput = null;

    [SerializeField]
    private TextMeshProUGUI descriptionLabel = null;

    [SerializeField]
    private TextMeshProUGUI statusLabel = null;

    [SerializeField]
    private GameObject blockerObject = null;

    [SerializeField]
    private Image checkImage = null;

    [SerializeField]
    private Image loadingImage = null;

    /// <summary>
    /// These callbacks are assigned only when Create receives a non-null action.
    /// </summary>
    private Action onSuccess;
    private Action onCancel;

    /// <summary>
    /// Built paused and with auto-kill off, so each check can restart it and pause it again without
    /// rebuilding it.
    /// </summary>
    private Tween rotateLoadingTween;

    private int startingDepth;

    public static InsertLicenseDialog Create(Action onSuccess = null, Action onCancel = null)
    {
        var dialog = create("Dialogs/Insert License Dialog", onSuccess, onCancel) as InsertLicenseDialog;

        if (onSuccess != null)
            dialog.onSuccess = onSuccess;

        if (onCancel != null)
            dialog.onCancel = onCancel;

        // Puts the caret in the ID field so typing can start at once.
        dialog.idInput.ActivateInputField();

        // Adds one full turn (-360 degrees) to the current local rotation every 1.5 seconds,
        // eased, and loops forever (-1).
        dialog.rotateLoadingTween = dialog.loadingImage.transform
            .DOLocalRotate(new Vector3(0, 0, -360), 1.5f, RotateMode.LocalAxisAdd)
            .SetEase(Ease.InOutQuad)
            .Pause()
            .SetAutoKill(false)
            .SetLoops(-1);

        return dialog;
    }

    private void Update()
    {
        // Only while this dialog holds focus, Tab moves focus to the ID field from anywhere else,
        // and from the ID field to the key field.
        if (Input.GetKeyDown(KeyCode.Tab) && FocusSystem.IsFocusedObject(gameObject))
        {
            if (!idInput.isFocused)
                idInput.ActivateInputField();
            else
                keyInput.ActivateInputField();
        }
    }


    private void Start()
    {
        descriptionLabel.text = Language.Get("key-checker/insert");
    }

    public override void OnConfirmButtonClick()
    {
        if (!isInteractive)
            return;

        // Both fields must be non-empty; otherwise the click is ignored without any feedback.
        if (string.IsNullOrEmpty(idInput.text) || string.IsNullOrEmpty(keyInput.text))
            return;

        // Shows the spinner before the request starts; each path through checkSerialWithServer
        // that runs to its end switches back to the check mark.
        toggleConfirmButtonSprites(false);

        StartCoroutine(checkSerialWithServer());
    }

    public void OnBackButtonClick()
    {
        if (!isInteractive)
            return;

        // Stopping the coroutine means no later step of a pending check runs, so onSuccess cannot
        // fire after a cancel.
        StopAllCoroutines();
        animateBackwards();
        onCancel?.Invoke();
    }

    /// <summary>
    /// true shows the check mark and pauses the spinner; false shows the spinner and restarts its
    /// rotation from the beginning.
    /// </summary>
    private void toggleConfirmButtonSprites(bool enableCheck)
    {
        if (enableCheck)
            rotateLoadingTween.Pause();
        else
            rotateLoadingTween.Restart(true);

        checkImage.enabled = enableCheck;
        loadingImage.enabled = !enableCheck;
    }

    /// <summary>
    /// Posts the trimmed ID and key with the language zone, product version, platform, client UTC
    /// ticks and a hashed device ID. It then maps the server's Result to a status message. Results
    /// other than Ok, a null response and transport errors all end with the status text turned red.
    /// </summary>
    private System.Collections.IEnumerator checkSerialWithServer()
    {
        string id = idInput.text.Trim();
        string key = keyInput.text.Trim();

        statusLabel.color = Color.white;
        statusLabel.text = Language.Get("key-checker/connecting");

        // The platform name is both sent to the server and reused in the incompatible-OS message.
        string platformString = "Windows";

        WWWForm form = new WWWForm();
        form.AddField("UserId", id);
        form.AddField("UserKey", key);
        form.AddField("LanguageZone", Language.Zone);
        form.AddField("ProductVersion", 10003);
        form.AddField("Platform", platformString);
        // Ticks count 100-nanosecond intervals since year 1 and are sent as a decimal string.
        form.AddField("ClientDateTimeTicks", DateTime.UtcNow.Ticks.ToString());
        form.AddField("DeviceId", getDeviceId());

        WWW wwwResponse = new WWW(ProtectedData.WebserverCheckURL, form);

        // Yielding the WWW object suspends the coroutine until the request finishes.
        yield return wwwResponse;

        // An empty error means the transfer succeeded; the body may still be malformed or carry a
        // rejection.
        if (string.IsNullOrEmpty(wwwResponse.error))
        {
            Debug.Log(wwwResponse.text);
            string responseJson = wwwResponse.text;

            // A parse failure shows a format message and stops here, so the status text keeps its
            // white color.
            LicenseCheckResponse response = null;
            try
            {
                response = JsonConvert.DeserializeObject<LicenseCheckResponse>(responseJson);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError($"response was:\n{responseJson}");
                statusLabel.text = Language.Get("key-checker/wrong-format-from-server");
                toggleConfirmButtonSprites(true);
                yield break;
            }

            // A body that deserializes to null is reported as a generic error.
            if (response != null)
            {
                switch (response.Result)
                {
                    case LicenseCheckResponseType.Ok:
                        // The license is stored before the confirmation request, and Save's result
                        // decides whether that request is sent.
                        Userdata.Instance.LicenseID = id;
                        Userdata.Instance.LicenseKey = key;
                        Userdata.Instance.LicenseFeatures = response.Features;
                        Userdata.Instance.LicenseExpirationDate = response.ExpirationDate;
                        bool res = Userdata.Save();
                        if(res)
                        {
                            // Posts the same form, with the same ticks and device ID, to the
                            // confirmation endpoint. Its reply is only logged and does not change
                            // the outcome.
                            wwwResponse = new WWW(ProtectedData.WebserverConfirmURL, form);
                            yield return wwwResponse;

                            if (!string.IsNullOrEmpty(wwwResponse.error))
                            {
                                Debug.Log(wwwResponse.error);
                            }
                            else if (!string.IsNullOrEmpty(wwwResponse.text))
                            {
                                Debug.Log(wwwResponse.text);
                            }
                        }
                        statusLabel.text = string.Empty;
                        Debug.Log("User data save was " + (res ? string.Empty : "not ") + "successful");
                        toggleConfirmButtonSprites(true);
                        // onSuccess runs whether or not the save succeeded.
                        onSuccess?.Invoke();
                        yield break;

                    case LicenseCheckResponseType.DoesNotExist:
                        statusLabel.text = Language.Get("key-checker/invalid");
                        break;

                    case LicenseCheckResponseType.UsedTooMuch:
                    // Both usage limits share one message.
                    case LicenseCheckResponseType.UsedTooMuchInPeriod:
                        statusLabel.text = Language.Get("key-checker/limit");
                        break;

                    case LicenseCheckResponseType.Expired:
                        // The expiration date is inserted into the localized template as
                        // year/month/day.
                        statusLabel.text = string.Format(Language.Get("key-checker/expired-on-date"), response.ExpirationDate.Value.ToString("yyyy/MM/dd"));
                        break;

                    case LicenseCheckResponseType.NeedsUpdatedProduct:
                        // Shows the minimum version the server requires next to the running
                        // version.
                        statusLabel.text = string.Format(Language.Get("key-checker/needs-update"), Version.GetVersionAsString(response.MinProductVersion), Version.AsString);
                        break;

                    case LicenseCheckResponseType.ServerMessage:
                        statusLabel.text = string.Format("{0}\n{1}", Language.Get("key-checker/server-message"), response.ServerMessage);
                        break;

                    case LicenseCheckResponseType.WrongFormat:
                        statusLabel.text = string.Format("{0} {1}", Language.Get("key-checker/wrong-format"),  string.Format(Language.Get("key-checker/one-time-mistake-contact"), Version.AsString));
                        break;

                    case LicenseCheckResponseType.IncompatibleOS:
                        statusLabel.text = string.Format(Language.Get("key-checker/incompatible-os"), platformString);
                        break;

                    default:
                        statusLabel.text = Language.Get("key-checker/error");
                        break;
                }
            }
            else
            {
                statusLabel.text = Language.Get("key-checker/error");
            }
        }
        else
        {
            // For transport failures, the WWW error text is inserted into the localized message.
            statusLabel.text = Language.Get("key-checker/error") + "\n" + string.Format(Language.Get("key-checker/html-error-code"), wwwResponse.error);
        }

        statusLabel.color = Color.red;

        toggleConfirmButtonSprites(true);
    }

    /// <summary>
    /// Derives a short device fingerprint: the SHA-1 hash of the UTF-8 device identifier, keeping
    /// its first 5 bytes as 10 lowercase hex characters. Any exception is logged and the method
    /// returns null.
    /// </summary>
    private static string getDeviceId()
    {
        try
        {
            byte[] buffer = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier);
            byte[] hash = new SHA1Managed().ComputeHash(buffer);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Mathf.Min(hash.Length, 5); i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return null;
        }
    }
}

/// <summary>
/// Entry point that continues directly when the full version is present and otherwise leads the
/// user to the unlock dialog.
/// </summary>
public class UnlockFullVersionChecks
{
    public static void CheckFullVersion(bool isStartOfGame, bool showChildProofDialog, Action onContinue = null, Action onCancel = null,
        Action<UnlockFullVersionDialogBase> onShowUnlockFullVersionDialog = null)
    {
        // A local function, so the same check can run either at once or after the expiry notice is
        // confirmed.
        void checkFullGame()
        {
            if (!Userdata.HasFullVersion())
            {
                // The unlock dialog opens only after the child-proof prompt is confirmed.
                if (showChildProofDialog)
                {
                    ChildProofSystemDialog.Create(Language.Get("unlock-area-question"), onConfirm: () =>
                    {
                        showUnlockFullVersionDialog(isStartOfGame, onContinue, onCancel, onShowUnlockFullVersionDialog); // confirm starts at child proof
                    });
                }
                else
                {
                    showUnlockFullVersionDialog(isStartOfGame, onContinue, onCancel, onShowUnlockFullVersionDialog);
                }
            }
            else
            {
                onContinue?.Invoke();
            }
        }

        // An expired license is announced first; the full-version check runs only after the user
        // confirms that notice.
        if (Userdata.HasLicenseExpired())
        {
            string message = string.Format(Language.Get("key-checker/expired-on-date"), Userdata.Instance.LicenseExpirationDate.Value.ToString("yyyy/MM/dd"));
            InformationDialog.Create(message, onConfirm: () =>
            {
                checkFullGame();
            });
        }
        else
        {
            checkFullGame();
        }
    }

    /// <summary>
    /// Creates the unlock dialog, passes it to the optional hook and returns it.
    /// </summary>
    private static UnlockFullVersionDialogBase showUnlockFullVersionDialog(bool isStartOfGame, Action onContinue, Action onCancel,
        Action<UnlockFullVersionDialogBase> onShowUnlockFullVersionDialog = null)
    {
        UnlockFullVersionDialogBase dialog = UnlockFullVersionDialogBase.Create(isStartOfGame, onContinue, onCancel);

        if (onShowUnlockFullVersionDialog == null)
        {
        }
        else
            onShowUnlockFullVersionDialog(dialog);

        return dialog;
    }
}

/// <summary>
/// Concrete unlock dialog. It fills the title and trial texts from the language table and hides the
/// purchase button's parent. Its success message includes the expiry date when one is stored.
/// </summary>
public class UnlockFullVersionDialog : UnlockFullVersionDialogBase
{
    [SerializeField]
    protected TextMeshProUGUI titleText = null;

    [SerializeField]
    protected TextMeshProUGUI trialText = null;

    /// <summary>
    /// Opened by OnPurchaseClick after the user confirms the redirection prompt.
    /// </summary>
    protected override string standalonePurchaseUrl
    {
        get
        {
            return "https://www.cyrolia.com/babycomposer/iap-purchase/babycomposer";
        }
    }

    protected override string urlRedirectionText => Language.Get("url-redirection");

    protected override void setTitle()
    {
        // The app name is inserted into the localized template.
        titleText.text = string.Format(Language.Get("how-to-unlock-app"), "Baby Composer");
    }

    protected override void setTrialText()
    {
        trialText.text = Language.Get("trial-run");
    }

    protected override string buildFullVersionUnlockedText()
    {
        string text = Language.Get("full-app-unlocked");

        // A license without an expiration date shows only the unlocked line.
        if(Userdata.Instance.LicenseExpirationDate.HasValue)
        {
            text += "\n" + string.Format(Language.Get("key-checker/license-expires-on"), Userdata.Instance.LicenseExpirationDate.Value.ToString("yyyy/MM/dd"));
        }

        return text;
    }

    protected override void setup()
    {
        // Hides the whole container of the purchase button, not just the button.
        purchaseButton.parent.gameObject.SetActive(false);
    }
}

/// <summary>
/// Event with no payload, raised through Events after a license is accepted.
/// </summary>
public class FullGameUnlockEvent
{
}

/// <summary>
/// Dialog showing full game version info
/// </summary>
public abstract class UnlockFullVersionDialogBase : Dialog
{
    [SerializeField]
    protected Transform purchaseButton = null;

    [SerializeField]
    protected Transform unlockButton = null;

    [SerializeField]
    protected Transform trialButton = null;

    [SerializeField]
    protected GameObject restorePurchasesButton = null;

    /// <summary>
    /// Decides whether the trial button confirms or cancels this dialog, and whether the back
    /// button is hidden after an unlock or a cancel.
    /// </summary>
    private bool isStartOfGame;

    protected abstract string standalonePurchaseUrl { get; }

    protected abstract string urlRedirectionText { get; }


    public static UnlockFullVersionDialogBase Create(bool isStartOfGame, Action onUnlock = null, Action onCancel = null)
    {
        UnlockFullVersionDialogBase dialog = create("Dialogs/Unlock Full Version Dialog", onUnlock, onCancel) as UnlockFullVersionDialogBase;
        dialog.isStartOfGame = isStartOfGame;
        return dialog;
    }

    /// <summary>
    /// Sets the texts through the subclass hooks, then greys out the trial and purchase buttons
    /// when the app is already unlocked. setup runs last, so any change it makes to these buttons
    /// wins over the ones made above.
    /// </summary>
    private void Start()
    {
        setTitle();
        setTrialText();

        // restore Purchase Button is disabled for now
        restorePurchasesButton.SetActive(false);

        if (Userdata.HasFullVersion())
        {
            disableCanvasGroup(trialButton.GetComponent<CanvasGroup>());
            disableCanvasGroup(purchaseButton.GetComponent<CanvasGroup>());
        }

        setup();
    }

    /// <summary>
    /// Asks for confirmation before opening the purchase page outside the app.
    /// </summary>
    public void OnPurchaseClick()
    {
        ConfirmationDialog.Create(urlRedirectionText, onConfirm: () =>
        {
            Application.OpenURL(standalonePurchaseUrl);
        });
    }

    /// <summary>
    /// Keeps the current back-button callback so it can be put back if the license dialog is
    /// cancelled.
    /// </summary>
    public void OnUnlockButtonClick()
    {
        var backupCallback = AnchoringPanelController.GetBackButtonCallback();
        // Declared before it is assigned so the callbacks below can refer to the dialog being
        // created.
        InsertLicenseDialog dialog = null;
        // On success an information dialog is stacked on top, and the callback below is handed to
        // it as its end-of-forward-animation action. That callback fades this dialog back, closes
        // the license dialog and raises FullGameUnlockEvent. Confirming the information dialog
        // runs this dialog's confirm callback.
        dialog = InsertLicenseDialog.Create(onSuccess: () => { // this activation happened before play and purchase dialog
            
            // fade out all dialogs before info dialog and the upper most dialog
            fadeDialogsBehindUpperMostDialog(() =>
            {
                animateBackwards(); // play backwards animation for Play and Purchase dialog
                dialog.Close(false); // cleanup Activate full game key dialog
                // Raised after both dismiss calls have been made.
                Events.Raise(new FullGameUnlockEvent());
            }, buildFullVersionUnlockedText(), OnConfirm);

            // At the start of the game, the back button is hidden once the license is accepted.
            if (isStartOfGame)
            {
                AnchoringPanelController.HideBackButton();
            }
        }, onCancel: () =>
        {
            if (dialog.OnEndAnimationAfterCancel != null)
                Destroy(gameObject);

            AnchoringPanelController.ShowBackButton(backupCallback); // because insert dialog clears all actions, and the backbutton is not hidden...
            if (isStartOfGame)
            {
                AnchoringPanelController.HideBackButton(); // but at the start of the game, it would show at the end again, so hide it again
            }
        });
        AnchoringPanelController.ShowBackButton(dialog.OnBackButtonClick); // close the insert license dialog is when back is clicked
    }

    /// <summary>
    /// At the start of the game, choosing the trial confirms this dialog; anywhere else, it cancels
    /// it.
    /// </summary>
    public void OnTrialButtonClick()
    {
        if (isStartOfGame)
            OnConfirmButtonClick();
        else
            OnCancelButtonClick();
    }

    public void OnRestorePurchasesButtonClick()
    {
    }

    /// <summary>
    /// Greys the group out to half opacity and stops it from taking clicks or raycasts.
    /// </summary>
    private void disableCanvasGroup(CanvasGroup canvasGroup)
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.5f;
    }

    /// <summary>
    /// Shows an information dialog on top and runs the given callback once its forward animation has ended,
    /// so the caller can choose how to fade the dialogs behind it.
    /// </summary>
    private void fadeDialogsBehindUpperMostDialog(Action callbackWithDialogsFadeOrder, string dialogText, Action onConfirm = null, bool fadeOutDialog = true)
    {
        // fadeOutDialog is passed through, so the information dialog fades itself out when
        // confirmed unless told not to.
        var unlockSuccessfulDialog = InformationDialog.Create(dialogText, onConfirm: onConfirm, fadeOutDialog: fadeOutDialog);

            // forward the dialog order to the handle fade function in the InformationDialog Script
        unlockSuccessfulDialog.OnEndForwardAnimation = callbackWithDialogsFadeOrder;
    }

    /// <summary>
    /// Subclass hooks: setTitle, setTrialText and setup are called from Start, and
    /// buildFullVersionUnlockedText from the unlock success path.
    /// </summary>
    protected abstract void setTitle();
    protected abstract void setTrialText();
    protected abstract string buildFullVersionUnlockedText();
    protected abstract void setup();
}
