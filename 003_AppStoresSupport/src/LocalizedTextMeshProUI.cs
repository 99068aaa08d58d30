using TMPro;
using UnityEngine;

/// <summary>
/// Shows the text of a localisation key in the TextMeshProUGUI on the same object, and shows it
/// again in the new language whenever a language loads.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextMeshProUI : MonoBehaviour
{
    [SerializeField]
    private string id;

    private void OnEnable()
    {
        Events.AddListener<LanguageChangeEvent>(onLanguageChange);
        refresh();
    }

    private void OnDisable()
    {
        Events.RemoveListener<LanguageChangeEvent>(onLanguageChange);
    }

    /// <summary>
    /// Switches to another key and shows its text at once.
    /// </summary>
    public void SetID(string id)
    {
        this.id = id;
        refresh();
    }

    private void onLanguageChange(LanguageChangeEvent ev)
    {
        refresh();
    }

    /// <summary>
    /// With no key set, the text stays as the prefab has it.
    /// </summary>
    private void refresh()
    {
        if (!string.IsNullOrEmpty(id))
        {
            GetComponent<TextMeshProUGUI>().text = Language.Get(id);
        }
    }
}
