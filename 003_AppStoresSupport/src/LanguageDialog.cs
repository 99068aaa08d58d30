using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI;

public class LanguageDialog : Dialog
{
    [SerializeField]
    private GameObject languageButtonPrefab = null;

    [SerializeField]
    private GameObject languageTextPrefab = null;

    [SerializeField]
    private Transform buttonsParent = null;

    [SerializeField]
    private Transform textParent = null;

    public static LanguageDialog Create(Action onConfirm = null, Action onCancel = null)
    {
        LanguageDialog dialog = create("Dialogs/Language Dialog", onConfirm, onCancel) as LanguageDialog;
        dialog.setUpDialog();
        return dialog;
    }

    /// <summary>
    /// Builds one prompt and one button per LanguageType, and each prompt is shown in its own
    /// language.
    /// </summary>
    private void setUpDialog()
    {
        // Saved so that the user's setting can be restored after the loop.
        LanguageType chosenLanguage = UserSettings.Active.Language;
        foreach (LanguageType language in (LanguageType[])Enum.GetValues(typeof(LanguageType)))
        {
            // Switch to each language so the prompt below is shown in that language
            UserSettings.Active.Language = language;

            // Prompts and buttons are added in enum order, so the two lists line up.
            GameObject chooseDialogGameObject = Instantiate(languageTextPrefab, textParent);
            TextMeshProUGUI chooseDialogText = chooseDialogGameObject.GetComponent<TextMeshProUGUI>();
            chooseDialogText.text = Language.Get("choose-language");

            GameObject buttonInstance = Instantiate(languageButtonPrefab, buttonsParent);
            TextMeshProUGUI btnText = buttonInstance.GetComponentInChildren<TextMeshProUGUI>();
            UI.Button btn = buttonInstance.GetComponent<UI.Button>();

            btnText.text = language.ToNativeName() + " (" + language.ToZoneName() + ')'; // Set text to the native name of language
            LanguageType languageForCallback = language; // We have to do this because otherwise the language for the callback will always be the last item of the language enum
            btn.onClick.AddListener(() => {
                UserSettings.Active.Language = languageForCallback; // set the language to the new language
                OnConfirm?.Invoke();
            });
        }
        // Back to the user's language until a button is clicked
        UserSettings.Active.Language = chosenLanguage;
    }
}
