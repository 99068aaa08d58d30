/*
 * Fills the track picker at Start with one button per .mid file under StreamingAssets/Astro
 * Whacker/Tracks, placed between two spacer objects, and wires the close and blocker buttons to
 * Close, which hides the panel and restores the score display.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class TrackListController : MonoBehaviour
{
    [SerializeField]
    Button buttonClose;
    [SerializeField]
    Button buttonBlocker;
    [SerializeField]
    GameObject trackButtonObj;
    [SerializeField]
    GameObject emptySpaceObj;
    [SerializeField]
    Transform tracksContentObj;
    [SerializeField]
    AppController appController;




    // Start is called before the first frame update
    void Start()
    {
        buttonClose.onClick.AddListener(() =>
        {
            Close();
        });

        buttonBlocker.onClick.AddListener(() =>
        {
            Close();
        });


        DirectoryInfo dir = new DirectoryInfo(Application.streamingAssetsPath + "/Astro Whacker/Tracks/");
        FileInfo[] fileInfo = dir.GetFiles("*.mid");

        int tracksCount = fileInfo.Length;

        Instantiate(emptySpaceObj, new Vector3(0, 0, 0), this.transform.rotation, tracksContentObj);

        for (int i = 0; i < tracksCount; i++)
        {
            var trackButton = Instantiate(trackButtonObj, new Vector3(0, 0, 0), this.transform.rotation, tracksContentObj);

            // Titles are matched to files by position, so more files than AstroTracks titles would
            // index past the list.
            trackButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = AstroTracks.Tracks[i];

            AstroTrackFile astroTrackFile = trackButton.GetComponent<AstroTrackFile>();
            // Numbers are 1-based: the first file gets 1.
            astroTrackFile.trackNumber = i + 1;
        }

        Instantiate(emptySpaceObj, new Vector3(0, 0, 0), this.transform.rotation, tracksContentObj);
    }

    void Close()
    {
        gameObject.SetActive(false);

        // The score object is shown again only in game mode, but its alpha is reset to 1 in either
        // mode.
        if(AppConfig.gameMode)
        {
            appController.scoreObj.SetActive(true);
        }

        appController.SetAllChildrenAlpha(appController.scoreObj, 1f);
        appController.textFileName.transform.SetPositionY(150f);
    }
}
