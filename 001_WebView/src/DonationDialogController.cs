/*
 * Wires the dialog's two buttons to open the account sign-up page and the login page in the system
 * browser through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

public class DonationDialogController : MonoBehaviour
{
    [SerializeField] private Button buttonCreateAccount;
    [SerializeField] private Button buttonLogin;

    void Start()
    {
        buttonCreateAccount.onClick.AddListener(() => {
            Application.OpenURL("https://portal.example/signup");
        });

        buttonLogin.onClick.AddListener(() => {
            Application.OpenURL("https://portal.example/login");
        });
    }
}
