/*
 * Builds the blocking privacy policy dialog from a prefab and fills in the localized title, the
 * acceptance message, the link text and the OK label. The same callback serves both confirm and
 * cancel, so closing the dialog either way continues the caller's flow.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicyDialog : Dialog
{
	private const string PP_URL = "https://www.cyrolia.com/privacy";

	[Header("Privacy Policy Dialog")]
	[SerializeField]
	private TextMeshProUGUI titleText;
	[SerializeField]
	private TextMeshProUGUI acceptText;
	[SerializeField]
	private TextMeshProUGUI linkText;
	[SerializeField]
	private Toggle toggle;
	[SerializeField]
	private Button confirmButton;
	[SerializeField]
	private TextMeshProUGUI confirmLabel;

	public static PrivacyPolicyDialog Create (Action onConfirm = null) {
		string title = Language.Get("privacy-policy-dialog-title");
		string message = Language.Get("privacy-policy-dialog-accept");
		string link = PP_URL;
		PrivacyPolicyDialog dialog = (PrivacyPolicyDialog)create(
			"Dialogs/Privacy Policy Dialog",
			onConfirm:  onConfirm,
			onCancel:  onConfirm,
			isBlockingBackground: true
		);

		dialog.titleText.text = title;
		dialog.acceptText.text = message;
		dialog.linkText.text = link;
		dialog.confirmLabel.text = Language.Get("ok");

		// The button's active state mirrors the toggle, so the dialog can be confirmed only while
		// the toggle is checked.
		dialog.toggle.onValueChanged.AddListener((isOn) => {
			dialog.confirmButton.gameObject.SetActive(isOn);
		});
		// Set after the listener is attached, so a change to unchecked also hides the button.
		dialog.toggle.isOn = false;

		return dialog;
	}
}
