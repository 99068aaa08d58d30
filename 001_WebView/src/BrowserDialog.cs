/*
 * Opens the browser dialog by passing its resource path to Dialog.Create and casting the result.
 */
using UnityEngine;

public class BrowserDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    [SerializeField] BrowserController BrowserController;

    public static BrowserDialog Create()
    {
        return (BrowserDialog)Create("Dialogs/Browser");
    }
}
