/*
 * Shows the splash dialog with the app version and animates the logo in. After three seconds it
 * makes the dialog clickable and starts a blinking prompt. Both animations run as coroutines on
 * the dialog itself, so they stop when its object is destroyed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WelcomeSplashDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;
    [SerializeField] TMPro.TextMeshProUGUI appVersion;
    [SerializeField] TMPro.TextMeshProUGUI pressAnywhereText;
    [SerializeField] UnityEngine.UI.Image logoBlackWhite;
    [SerializeField] UnityEngine.UI.Image logoColored;
    [SerializeField] EventTrigger buttonBlocker;
    [SerializeField] UnityEngine.UI.Button buttonDialog;

    public static WelcomeSplashDialog Create(System.Action OnConfirm=null)
    {

        WelcomeSplashDialog dialog = (WelcomeSplashDialog)Dialog.Create("Dialogs/WelcomeSplashDialog", OnConfirm, null, true, 1);
        dialog.appVersion.text = $"v{Application.version} Beta";
        dialog.StartCoroutine(dialog.BlinkClickAnywhereText());
        dialog.StartCoroutine(dialog.FadeInLogo());
        return dialog;
    }

    /// <summary>
    /// Timeline: both logos grow to 1.2 over 4 s. The black-and-white one fades in over 3 s and the
    /// colored one over 1 s starting at 2 s. At 3 s the black-and-white copy is hidden and the
    /// colored one is punched.
    /// </summary>
    IEnumerator FadeInLogo()
    {
        logoBlackWhite.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 4);
        logoColored.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 4);
        logoBlackWhite.DOFade(1, 3);
        yield return new WaitForSeconds(2);          
        logoColored.DOFade(1, 1);
        yield return new WaitForSeconds(1);
        logoBlackWhite.gameObject.SetActive(false);
        logoColored.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.75f, 5, 0.6f);
        
    }

    IEnumerator BlinkClickAnywhereText()
    {
        yield return new WaitForSeconds(3);
        buttonDialog.interactable = true;
        pressAnywhereText.gameObject.SetActive(true);
        // Loops until the dialog object is destroyed or deactivated, toggling the prompt's
        // visibility every 0.25 s.
        while (true)
        {
            pressAnywhereText.enabled = !pressAnywhereText.enabled;
            yield return new WaitForSeconds(0.25f); 
        }
    }
}
