using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class InstrumentDialog : Dialog
{
    #region SHOW_ON_INSPECTOR
    [SerializeField]
    private GameObject instrumentButtonPrefab;
    [SerializeField]
    private Transform buttonsParent;
    [SerializeField]
    private TextMeshProUGUI dialogText;
    #endregion


    /// <summary>
    /// Used to create a new Instrument Dialog loading its prefab from the Resources fodler.
    /// </summary>
    /// <param name="text">The text to show (only show this version).</param>
    /// <param name="onConfirm">Action called when you confirm the dialog.</param>
    /// <param name="onCancel">Action called when you cancel the dialog.</param>
    /// <param name="backButtonAnimationCallback">Action called is going to play the back button animtion.</param>
    /// <param name="exitButtonAnimationCallback">Action called is going to play the exit button animtion.</param>
    /// <returns></returns>
    public static InstrumentDialog Create(string text, Action onConfirm = null, Action onCancel = null,
        Action<bool> backButtonAnimationCallback = null, Action<bool> exitButtonAnimationCallback = null)
    {
        // The dialog prefab is loaded from Resources under this path, so renaming or moving it
        // breaks creation.
        InstrumentDialog instrumentDialog = (InstrumentDialog)Dialog.create("Dialogs/Instrument Dialog",
            onConfirm,
            onCancel,
            backButtonAnimationCallback,
            exitButtonAnimationCallback,
            true,
            1);

        // The text is set before the buttons are built; both need the instance returned by create.
        instrumentDialog.dialogText.text = text;
        instrumentDialog.setUpDialog();
        return instrumentDialog;
    }

    /// <summary>
    /// Method used to set up the dialog
    /// </summary>
    private void setUpDialog()
    {
        // One button is created per Instrument enum value, in declaration order, so adding a value
        // adds a button and needs matching icon and localization entries.
        var enumValues = Enum.GetValues(typeof(Instrument));
        foreach (Instrument instrument in enumValues)
        {
            GameObject buttonGameObject = Instantiate(instrumentButtonPrefab, buttonsParent);
            TextMeshProUGUI textMeshProUGUI = buttonGameObject.GetComponentInChildren<TextMeshProUGUI>();
            Button button = buttonGameObject.GetComponentInChildren<Button>();
            button.transform.GetChild(0).GetComponent<Image>().sprite = instrument.ToInstrumentImage();
            textMeshProUGUI.text = instrument.ToLocalizedName();
            // Copies the loop variable so each click handler keeps its own instrument.
            Instrument instrumentForCallback = instrument;
            button.onClick.AddListener(() =>
            {
                // The choice is stored before the dialog confirms, so confirm handlers already see
                // the new instrument.
                UserSettings.Active.Instrument = instrumentForCallback;
                OnConfirmButtonClick();
            });
        }
    }

    /// <summary>
    /// Method used to exit the game, connect this to the exit button
    /// </summary>
    public void OnExitButtonClick()
    {
        // Exiting is deferred until the cancel animation has finished.
        OnEndAnimationAfterCancel = UnityUtils.ExitApplication;
        OnCancelButtonClick();
    }

    /// <summary>
    /// Method used to close the dialog, connect this to the back button.
    /// </summary>
    public void OnBackButtonClick()
    {
        OnCancelButtonClick();
    }
}
