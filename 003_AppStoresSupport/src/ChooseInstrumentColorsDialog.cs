/*
 * Opens a dialog holding one instantiated note colors display, and shows the locked notes warning
 * only when the user lacks the full version.
 */
using System;
using TMPro;
using UnityEngine;

public class ChooseInstrumentColorsDialog : Dialog
{
	#region Members
	[SerializeField]
	private NoteColorsDisplay noteColorsDisplayPrefab;
	[SerializeField]
    private Transform noteColorsDisplayParent;
	[SerializeField]
	private TextMeshProUGUI lockedNotesWarning;
    
	#endregion

    #region Creation
    public static ChooseInstrumentColorsDialog Create(Action onConfirm = null, Action onCancel = null)
	{
		var dialog = (ChooseInstrumentColorsDialog) create("Dialogs/Choose Instrument Colors Dialog",
			onConfirm, onCancel);
        dialog.setup();
		return dialog;
	}

    #endregion

    #region Helper Methods
    private void setup() {
        NoteColorsDisplay noteColorsDisplay = Instantiate(noteColorsDisplayPrefab);
        // Passing false keeps the prefab's local position, rotation and scale relative to the new
        // parent instead of preserving its world placement.
        noteColorsDisplay.transform.SetParent(noteColorsDisplayParent, false);
        lockedNotesWarning.gameObject.SetActive(!Userdata.HasFullVersion());
    }
	#endregion
}
