/*
 * Chains three dialogs: confirming the features dialog opens a child-proof check, and solving that
 * opens the unlock dialog, with the caller's confirm and cancel passed through. The back button
 * points at whichever of the later two dialogs is open and is hidden when either cancels or the
 * unlock dialog confirms.
 */
using System;
using TMPro;
using UnityEngine;

public class FullGameFeaturesDialog : Dialog
{
    [SerializeField]
    private TextMeshProUGUI title;
    #region Creation
    public static FullGameFeaturesDialog Create(Action onConfirm = null, Action onCancel = null)
	{
		FullGameFeaturesDialog fullGameFeaturesDialog = null;
		fullGameFeaturesDialog = (FullGameFeaturesDialog) create("Dialogs/Full Game Features Dialog", () =>
		{
			onFullGameFeaturesConfirm(onConfirm, onCancel, fullGameFeaturesDialog);

		}, onCancel);
		return fullGameFeaturesDialog;
	}

	private static void onFullGameFeaturesConfirm(Action onConfirm, Action onCancel, FullGameFeaturesDialog fullGameFeaturesDialog) {

		Dialog childProofDialog = null;
		childProofDialog = ChildProofSystemDialog.Create(Language.Get("unlock-area-question"), () => {
			onChildProofDialogConfirm(onConfirm, onCancel);
		}, () => {
			AnchoringPanelController.HideBackButton();
			onCancel?.Invoke();
		}, skipEntranceAnimation: false);
		// Assigned in the same frame as Create, before the delayed entrance plays, so this dialog
		// fades out once the child-proof dialog has fully appeared.
		childProofDialog.OnEndForwardAnimation = fullGameFeaturesDialog.animateBackwards;
        AnchoringPanelController.ShowBackButton(childProofDialog.OnCancelButtonClick);
	}

	private static void onChildProofDialogConfirm(Action onConfirm, Action onCancel) {
		Dialog d = UnlockFullVersionDialogBase.Create(false, () => {
			onConfirm?.Invoke();
			AnchoringPanelController.HideBackButton();
		}, () => {
			onCancel?.Invoke();
			AnchoringPanelController.HideBackButton();
		});
		AnchoringPanelController.ShowBackButton(d.OnCancelButtonClick);
	}

	/// <summary>
	/// Confirm runs the callback without animating backwards; this dialog closes only when the
	/// child-proof dialog's entrance ends.
	/// </summary>
	public override void OnConfirmButtonClick() {
		if (!isInteractive)
			return;
        OnConfirm?.Invoke();
	}

	#endregion

}
