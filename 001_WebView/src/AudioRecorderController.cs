/*
 * Runs the recorder screen. One button toggles between starting and ending an AudioRecorder
 * capture, and Update shows the elapsed time as mm:ss and spins the loading image. The finished
 * clip is saved in the recordings folder under its start timestamp, and the file list is rebuilt.
 * Awake fills an empty recordings path with a default. A folder picker can replace the path, and
 * then the dialog reopens. The loading overlay covers the list until 1.5 s after start and after
 * each save, then the list slider is moved to its end.
 */
using SFB;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AudioRecorderController : MonoBehaviour
{
    [SerializeField] private AudioRecorderDialog recorderDialog;

    public List<string> microphoneDevicesList;

    [SerializeField] Button buttonRec;
    [SerializeField] GameObject onOffGlow;
    [SerializeField] GameObject microphonePrefab;
    [SerializeField] AudioPlayer audioPlayer;
    [SerializeField] AudiofileLister audiofileLister;
    [SerializeField] TextMeshProUGUI audioTimeText;
    [SerializeField] Text textRecording;
    [SerializeField] Slider sliderFileList;
    [SerializeField] GameObject loadingOverlay;
    [SerializeField] GameObject loadingImage;
    [SerializeField] private Button buttonSetRecordingFolder;
    [SerializeField] private TextMeshProUGUI textPath;
    [SerializeField] private GameObject infoMessage;
    [SerializeField] private Button buttonMessageOk;
    [SerializeField] private GameObject emptySpace1;
    [SerializeField] private GameObject emptySpace2;
    [SerializeField] private GameObject textPressAgain;
    [SerializeField] private GameObject recordingPathObj;
    [SerializeField] private RectTransform scrollViewObj;

    AudioRecorder recorderMain;
    [SerializeField] AudioSource audioSource;

    public string pathSave;
    bool isRecording;
    string dateRecordingStart;

    float seconds, minutes;
    string min, sec;
    float roundSec;

    string path;

    private void Awake()
    {
        // Created in Awake, so it exists before Start wires the record button.
        recorderMain = new AudioRecorder();

        // An empty path gets a default folder under the user's Documents and is saved to the
        // profile at once, so code reading the path in Start sees it.
        if (ProfileHandler.loadedProfileData.recordingsPath == "")
        {
            ProfileHandler.loadedProfileData.recordingsPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Cyrolia/World of Music Recordings");
            ProfileHandler.SaveDataToJson();
        }
    }

    private void Start()
    {
        textPath.text = ProfileHandler.loadedProfileData.recordingsPath;

        // Shown once per profile. The flag is saved as soon as the message appears, not when it is
        // dismissed.
        if (!ProfileHandler.loadedProfileData.showedRecorderWarning)
        {
            infoMessage.SetActive(true);
            ProfileHandler.loadedProfileData.showedRecorderWarning = true;
            ProfileHandler.SaveDataToJson();
        }

        buttonMessageOk.onClick.AddListener(delegate
        {
            infoMessage.SetActive(false);
        });

        // isRecording flips after the branch runs, so the glow and the next click follow the new
        // state.
        buttonRec.onClick.AddListener(delegate
        {
            if (!isRecording)
            {
                StartRecording();

                Debug.Log("Recording Start.");

                minutes = 0;
                seconds = 0;

                textRecording.gameObject.SetActive(true);
                emptySpace1.SetActive(true);
                emptySpace2.SetActive(true);
                textPressAgain.SetActive(true);

                textRecording.text = "<AT>" + Language.Get("recording");
            }
            else
            {
                Debug.Log("Recording Stop");

                textRecording.gameObject.SetActive(false);
                emptySpace1.SetActive(false);
                emptySpace2.SetActive(false);
                textPressAgain.SetActive(false);

                EndRecording();

                textRecording.text = "";
            }

            isRecording = !isRecording;
            onOffGlow.SetActive(isRecording);
        });

        // A cancelled picker returns an empty array and nothing changes. A chosen folder is saved,
        // then the dialog is closed and created again so new instances read the new path.
        buttonSetRecordingFolder.onClick.AddListener(delegate
        {
            string[] paths = new string[] { "" };
            paths = StandaloneFileBrowser.OpenFolderPanel("Set Recordings Folder", ProfileHandler.loadedProfileData.recordingsPath, false);

            if (paths.Length > 0)
            {
                ProfileHandler.loadedProfileData.recordingsPath = paths[0];
                ProfileHandler.SaveDataToJson();

                recorderDialog.Close();
                AudioRecorderDialog.Create();
            }
        });

        loadingOverlay.SetActive(true);

        StartCoroutine(restoreSlider());
    }

    public void Update()
    {
        if (isRecording)
        {
            // Seconds reset once they reach 60, and whole seconds are shown. For example, 59.6 s
            // displays as 00:59.
            seconds = seconds + Time.deltaTime;
            if (seconds >= 60)
            {
                minutes++;
                seconds = 0;
            }

            // Values under 10 get a leading zero; for example, 7 minutes and 3 seconds shows as
            // 07:03.
            if (minutes < 10)
                min = "0" + minutes;
            else
                min = "" + minutes;

            roundSec = Mathf.FloorToInt(seconds);
            if (Mathf.FloorToInt(seconds) < 10)
                sec = "0" + roundSec;
            else
                sec = "" + roundSec;

            audioTimeText.text = min + ":" + sec;
        }

        if (loadingOverlay.activeSelf)
        {
            // Turns the image 150 degrees per second clockwise about Z while the overlay is up.
            loadingImage.transform.Rotate(new Vector3(0, 0, -150 * Time.deltaTime));
        }
    }

    public void StartRecording()
    {
        // The timestamp taken at start becomes the file name in FinishRecording.
        dateRecordingStart = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
        // FinishRecording is the callback that receives the captured clip.
        recorderMain.StartRecording(FinishRecording, 99);
    }

    public void EndRecording()
    {
        audioTimeText.text = "00:00";
        recorderMain.EndRecording();
    }

    void FinishRecording(AudioClip clip)
    {
        loadingOverlay.SetActive(true);
        // The file is named by the start timestamp, and SavWav.Save gets the name without an
        // extension.
        pathSave = System.IO.Path.Combine(ProfileHandler.loadedProfileData.recordingsPath + "/" + dateRecordingStart);
        SavWav.Save(pathSave, clip);
        // Passing true highlights the newest row, which the lister puts first.
        audiofileLister.InstantiateAudioFiles(true);

        StartCoroutine(restoreSlider());
    }

    /// <summary>
    /// Waits 1.5 s, then moves the file list slider to 1 and hides the overlay.
    /// </summary>
    IEnumerator restoreSlider()
    {
        yield return new WaitForSeconds(1.5f);
        sliderFileList.value = 1;
        loadingOverlay.SetActive(false);
    }
}
