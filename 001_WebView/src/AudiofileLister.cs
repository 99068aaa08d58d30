/*
 * Rebuilds the on-screen list of recordings from the profile's folder. Start makes sure the folder
 * exists. Each call to InstantiateAudioFiles destroys the tagged rows, creates one row per .wav
 * file from oldest to newest, and gives each row its file name. A delayed check then shows or
 * hides the "EmptyList" object by scaling it.
 */
using System.Collections;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AudiofileLister : MonoBehaviour
{
    [SerializeField] GameObject parentObject;
    [SerializeField] GameObject prefabFileObject;
    [SerializeField] Sprite uiBaseHightlight;
    string pathRecordings;

    private void Start()
    {
        pathRecordings = System.IO.Path.Combine(ProfileHandler.loadedProfileData.recordingsPath);
        // CreateDirectory does nothing if the folder already exists, so GetFiles below always has
        // a folder to read.
        Directory.CreateDirectory(pathRecordings);

        InstantiateAudioFiles(false);
    }

    public void InstantiateAudioFiles(bool highlightNew)
    {
        GameObject.Find("EmptyList").transform.localScale = new Vector2(0, 0);

        int count = 0;

        // deleting what's already instantiated to avoid repeats when updating this list
        GameObject[] objToDestroy = GameObject.FindGameObjectsWithTag("RecorderAudioFile");

        foreach (GameObject obj in objToDestroy)
        {
            // DestroyImmediate removes the old rows in this frame, so GetChild(0) below only sees
            // new rows.
            DestroyImmediate(obj);
        }

        // allowed formats to search
        string supportedExtensions = "*.wav";

        // adding files to new list in order from oldest to newest

        foreach (string f in Directory.GetFiles(pathRecordings, "*.*", SearchOption.TopDirectoryOnly).Where(s => supportedExtensions.Contains(Path.GetExtension(s).ToLower())).OrderBy(d => new FileInfo(d).CreationTime))
        {
            count++;

            string filenameDisplay = Path.GetFileName(f);

            GameObject go = Instantiate(prefabFileObject, transform.position, transform.rotation, parentObject.transform);
            go.GetComponent<AudioFileController>().audioFilename = filenameDisplay;
            go.GetComponent<AudioFileController>().textFilename.text = filenameDisplay;

            // Rows are created oldest first and each one moves to the top, so the newest file ends
            // up as child 0.
            go.transform.SetAsFirstSibling();
        }

        StartCoroutine(CheckEmptyFolder());

        // Highlights child 0, the most recently created file.
        if (highlightNew)
        {
            parentObject.transform.GetChild(0).Find("Base").GetComponent<Image>().sprite = uiBaseHightlight;
        }
    }

    /// <summary>
    /// Checks the child count one second later, and then scales the empty-list message up or down
    /// to match.
    /// </summary>
    IEnumerator CheckEmptyFolder()
    {
        yield return new WaitForSeconds(1f);

        if (parentObject.transform.childCount == 0)
        {
            var noFilesText = GameObject.Find("EmptyList");
            noFilesText.transform.localScale = new Vector2(1, 1);
            Debug.Log("No files...");
        }
        else
        {
            var noFilesText = GameObject.Find("EmptyList");
            noFilesText.transform.localScale = new Vector2(0, 0);
        }

    }
}
