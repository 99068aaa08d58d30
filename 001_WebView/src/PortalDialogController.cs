/*
 * Fills the portal dialog's title and text with localized strings chosen by the loaded profile's
 * user type. It also wires the two buttons to open the portal's signup and login pages.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PortalDialogController : MonoBehaviour {
    [SerializeField]
    private Button buttonCreateAccount;
    [SerializeField]
    private Button buttonLogin;
    [SerializeField]
    private TextMeshProUGUI dialogTitle;
    [SerializeField]
    private TextMeshProUGUI dialogText;

    private void Start() {
        // loadedProfileData is dereferenced without a check, so a profile must be loaded before
        // this runs. User types other than Educator and Student keep the prefab's text.
        switch (ProfileHandler.loadedProfileData.userType) {
            case "Educator":
                dialogTitle.text = Language.Get("portal-dialog-educator-title");
                dialogText.text = Language.Get("portal-dialog-educator-text");
                break;
            case "Student":
                dialogTitle.text = Language.Get("portal-dialog-student-title");
                dialogText.text = Language.Get("portal-dialog-student-text");
                break;
        }

        buttonCreateAccount.onClick.AddListener(() => {
            Application.OpenURL("https://portal.example/signup");
        });

        buttonLogin.onClick.AddListener(() => {
            Application.OpenURL("https://portal.example/login");
        });
    }
}
