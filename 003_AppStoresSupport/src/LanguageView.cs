/*
 * Plain component exposing an image, a text label and a button assigned in the inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageView : MonoBehaviour
{
    [SerializeField]
    public Image Image = null;

    [SerializeField]
    public TextMeshProUGUI Name = null;

    [SerializeField]
    public Button Button = null;
}
