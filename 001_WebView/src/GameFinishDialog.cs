/*
 * Builds the end-of-round dialog, fills in the points and percentage strings, and passes the
 * change-track callback to its controller.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class GameFinishDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;
    [SerializeField] UnityEngine.UI.Text scorePoints;
    [SerializeField] UnityEngine.UI.Text scorePointsShadow;
    [SerializeField] TMPro.TextMeshProUGUI scorePercentage;
    [SerializeField] GameFinishController gameFinishController;

    public static GameFinishDialog Create(string scorePoints, string scorePercentage, Action onTrackChange=null)
    {
        GameFinishDialog dialog = (GameFinishDialog)Dialog.Create("Dialogs/GameFinishDialog", null, null, true, 1);
         // Appends the unit, so a score string of 130 shows as 130 pt.
         dialog.scorePoints.text = scorePoints + " pt";
         dialog.scorePercentage.text = scorePercentage;
         // When the change-track button is clicked, the callback runs before the dialog closes.
         dialog.gameFinishController.SetChangeTrackAction(onTrackChange);
         return dialog;
    }
}
