/*
 * Drives one row of the recordings list. Start builds the file path from the profile's recordings
 * folder, loads the file as an AudioClip through UnityWebRequest, and wires the play/stop and
 * delete buttons. Update moves the progress bar while playing and seeks when the mouse goes down.
 * AudioStart resets the row once a clip length has passed. The isThisAudioPlaying flag ties the
 * button, Update and AudioStart together.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AudioFileController : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI textFilename;
    [SerializeField] AudioSource audioSource;
    [SerializeField] Button buttonPlay;
    [SerializeField] Sprite spritePlay;
    [SerializeField] Sprite spriteStop;
    [SerializeField] Button buttonDeleteFile;
    [SerializeField] Slider progressBar;

    /// <summary>
    /// AudiofileLister sets this right after Instantiate, before Start runs, so Start reads the
    /// real name.
    /// </summary>
    public string audioFilename = "Filename here.wav";

    AudioClip audioClip;

    public bool isThisAudioPlaying;

    string path;

    Coroutine audioStartRoutine;

    private void Start()
    {
        textFilename.text = audioFilename;
        // Path.Combine receives one already-joined string, so the path is the recordings folder, a
        // forward slash and the file name.
        path = System.IO.Path.Combine(ProfileHandler.loadedProfileData.recordingsPath + "/" + audioFilename);

        StartCoroutine(GetAudioClip());

        buttonPlay.onClick.AddListener(delegate
        {
            // Until GetAudioClip has finished, or if it failed, clicks are ignored.
            if (audioClip == null)
            {
                return;
            }
            if (!isThisAudioPlaying)
            {
                buttonPlay.gameObject.GetComponent<Image>().sprite = spriteStop;
                audioSource.Play();
                isThisAudioPlaying = !isThisAudioPlaying;
                progressBar.gameObject.SetActive(true);

                // The handle is kept so that a stop click can cancel the pending reset.
                audioStartRoutine = StartCoroutine(AudioStart());
            }
            else
            {
                buttonPlay.gameObject.GetComponent<Image>().sprite = spritePlay;
                audioSource.Stop();
                isThisAudioPlaying = !isThisAudioPlaying;
                progressBar.gameObject.SetActive(false);

                if (audioStartRoutine != null)
                {
                    StopCoroutine(audioStartRoutine);
                    audioStartRoutine = null;
                }
            }

        });

        buttonDeleteFile.onClick.AddListener(delegate
        {
            ConfirmDialog.Create(Language.Get("recorder-delete-confirm"),
            () =>
            {
                DeleteCurrentFile();
            });
        });
    }

    /// <summary>
    /// Deletes the file from disk, then has the lister rebuild the whole list without a highlight.
    /// </summary>
    void DeleteCurrentFile()
    {
        Debug.Log("Deleting file: " + path);
        System.IO.File.Delete(path);

        AudiofileLister audiofileLister = GameObject.Find("File List Controller").GetComponent<AudiofileLister>();
        audiofileLister.InstantiateAudioFiles(false);
    }

    void Update()
    {
        if (isThisAudioPlaying && !Input.GetMouseButtonDown(0))
        {
            // Play does nothing until GetAudioClip has loaded the clip, so audioClip is set here.
            float progress = audioSource.time / audioClip.length;
            progressBar.value = progress;
        }
        else if (Input.GetMouseButtonDown(0) && audioClip != null)
        {
            // On the frame the mouse goes down, playback jumps to the slider's position. For
            // example, a value of 0.5 on a 10 s clip seeks to 5 s. This happens on any click, not
            // only on the slider.
            audioSource.time = progressBar.value * audioClip.length;
        }

        // A full bar at value 1 hides the slider.
        if (progressBar.value == 1)
        {
            progressBar.gameObject.SetActive(false);
        }
    }

    IEnumerator GetAudioClip()
    {
        using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + path, AudioType.UNKNOWN);
        yield return www.SendWebRequest();

        if (www.isNetworkError)
        {
            Debug.Log(www.error);
        }
        else
        {
            // A null or destroyed clip converts to false, so audioClip and the source's clip are
            // assigned only a live clip.
            if (DownloadHandlerAudioClip.GetContent(www))
            {
                audioClip = DownloadHandlerAudioClip.GetContent(www);
                audioSource.clip = audioClip;
            }
        }
    }

    /// <summary>
    /// Waits one full clip length of scaled time after play, then resets the flag, icon and bar.
    /// The while re-checks the flag, so it exits after one pass. Seeking does not shorten this
    /// wait.
    /// </summary>
    IEnumerator AudioStart()
    {
        while (isThisAudioPlaying)
        {
            yield return new WaitForSeconds(audioClip.length);
            isThisAudioPlaying = false;
            buttonPlay.gameObject.GetComponent<Image>().sprite = spritePlay;
            progressBar.value = 0;
            progressBar.gameObject.SetActive(false);
        }
    }
}
