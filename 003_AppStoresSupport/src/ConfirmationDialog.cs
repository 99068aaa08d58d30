/*
 * Creates a yes/no dialog with the given question; a null button label falls back to the localized
 * "yes" or "no", while an empty string is kept as given.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmationDialog : Dialog
{
	[SerializeField]
	private TextMeshProUGUI questionText;
	[SerializeField]
	private TextMeshProUGUI confirmLabel;
	[SerializeField]
	private TextMeshProUGUI cancelLabel;

	#region Creation
	public static ConfirmationDialog Create(string text, Action onConfirm = null, Action onCancel = null, string confirmText = null, string cancelText = null)
	{
		ConfirmationDialog dialog = (ConfirmationDialog) create("Dialogs/Confirmation Dialog", onConfirm, onCancel);
		dialog.questionText.text = text;
		dialog.confirmLabel.text = confirmText ?? Language.Get("yes");
		dialog.cancelLabel.text = cancelText ?? Language.Get("no");
		return dialog;
	}
	#endregion
}
