/*
 * Opens the lessons dialog by passing its resource path to Dialog.Create and casting the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class LessonsDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject dialogBase;

    [Header("Buttons")]
    [SerializeField] Button okButton;

    public static LessonsDialog Create()
    {
        return (LessonsDialog)Create("Dialogs/Lessons");
    }
}
