/*
 * Builds the donation dialog from its prefab with only an exit callback; no cancel callback is
 * passed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class DonationDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    new public static DonationDialog Create(Action onExit=null)
    {
        return (DonationDialog)Dialog.Create("Dialogs/DonationDialog", onExit, null, true, 1);
    }
}
