/*
 * Makes a track-list entry load its numbered MIDI file from streaming assets, record the choice in
 * AppConfig, and switch the screen from the list to the score view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AstroTrackFile : MonoBehaviour
{
    [SerializeField] public Button buttonTrack;
    [SerializeField] public TextMeshProUGUI trackTitle;
    public int trackNumber;
    
    void Start()
    {
        buttonTrack.onClick.AddListener(() => {
            AppController appController = GameObject.Find("Controller").GetComponent<AppController>();
            // The import coroutine runs on this entry's component; trackNumber 3 gives .../Astro
            // Whacker/Tracks/3.mid.
            StartCoroutine(appController.ImportMidiFile(Application.streamingAssetsPath + "/Astro Whacker/Tracks/" + trackNumber + ".mid"));
            AppConfig.libraryFileNumber = trackNumber;
            // Scaling to zero hides the list while its objects stay active.
            GameObject.Find("Track List").GetComponent<RectTransform>().localScale = new Vector3(0,0,0);
            appController.SetAllChildrenAlpha(appController.scoreObj, 1);
            appController.textFileName.transform.SetPositionY(150);
        });
    }
}
