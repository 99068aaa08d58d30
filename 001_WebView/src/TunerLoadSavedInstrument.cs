/*
 * On start, loads the profile's last tuner instrument into the tuner dialog and the label.
 * Clicking either arrow saves the label text to the profile half a second later, so whatever the
 * label shows at that moment is stored.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TunerLoadSavedInstrument : MonoBehaviour
{
    [SerializeField] ProfileHandler ProfileHandler;

    [SerializeField] TunerDialog tunerDialog;

    [SerializeField] TextMeshProUGUI currentInstrument;

    [SerializeField] Button buttonLeft;
    [SerializeField] Button buttonRight;

    public string lastUsedInstrument;


    private void Start()
    {
        lastUsedInstrument = ProfileHandler.loadedProfileData.tuner;
        tunerDialog.LoadSavedInstrument(lastUsedInstrument);
        currentInstrument.text = lastUsedInstrument;
        buttonLeft.onClick.AddListener(delegate { StartCoroutine(Save()); });
        buttonRight.onClick.AddListener(delegate { StartCoroutine(Save()); });
    }

    IEnumerator Save()
    {
        yield return new WaitForSeconds(0.5f);

        ProfileHandler.loadedProfileData.tuner = currentInstrument.text;
        ProfileHandler.SaveDataToJson();
    }
}
