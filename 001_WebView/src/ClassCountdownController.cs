/*
 * Runs a countdown timer whose canvas survives scene loads, re-checking its layout on each load.
 * After a start, Update counts the remaining seconds down per frame and writes them to the large
 * and small readouts. The final ten seconds play a looping tick, and the last second triggers the
 * finish clip, a clock shake and FinishClockRoutine. That routine blinks the readout for five
 * seconds and then calls StopCountDown, the same reset the confirmed stop uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClassCountdownController : MonoBehaviour
{

    [SerializeField] private GameObject clockObj;
    [SerializeField] private Sprite clockNormal;
    [SerializeField] private Sprite clockShake;
    [SerializeField] private Sprite buttonGreen;
    [SerializeField] private Sprite buttonRed;
    [SerializeField] private TextMeshProUGUI countdownText;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip audioClock;
    [SerializeField] private AudioClip audioClockFinish;
    [SerializeField] private Button buttonMain;
    [SerializeField] private Button buttonStartStop;
    [SerializeField] private Button buttonSetTimer30;
    [SerializeField] private Button buttonSetTimer45;
    [SerializeField] private Button buttonSetTimer60;
    [SerializeField] private GameObject[] allTimerButtons;
    [SerializeField] private Image baseCountdown;
    [SerializeField] private GameObject classBaseGlow;
    [SerializeField] private GameObject optionsObj;
    [SerializeField] private GameObject optionsGlowObj;
    [SerializeField] private TMP_InputField inputSelectedTimer;
    [SerializeField] private GameObject canvasParent;
    [SerializeField] private GameObject smallCountdownObj;
    [SerializeField] private GameObject smallClockObj;
    [SerializeField] private TextMeshProUGUI smallCountdownText;

    private static GameObject instance;
    /// <summary>
    /// Both values are seconds: timerValue is what remains of the current run, selectedTimerValue
    /// the length each start copies in.
    /// </summary>
    private float timerValue = 30;
    private float selectedTimerValue = 30;
    private bool isOptionsVisible = false;
    private System.TimeSpan timeSpan;

    private bool isCountdownRunning = false;
    /// <summary>
    /// startedClockTicking and startedEndAlarm latch so the tick loop and the finish alarm each
    /// start only once per run.
    /// </summary>
    private bool startedClockTicking = false;
    private bool startedEndAlarm = false;

    private void Awake()
    {
        // Unity keeps only root objects across loads, so canvasParent must be a scene root for the
        // timer to keep running in other scenes.
        DontDestroyOnLoad(this.canvasParent.gameObject);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        CheckCoundownByScene();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    // Start is called before the first frame update
    void Start()
    {
        // A scene that contains its own copy of the canvas adds a second tagged object; Start runs
        // only on that newer copy, so it removes its own canvas and the running one stays.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("CountdownCanvas");

        if (objs.Length > 1)
        {
            Destroy(canvasParent);
        }

        CheckCoundownByScene();

        SceneManager.sceneLoaded += OnSceneLoaded;

        inputSelectedTimer.text = selectedTimerValue.ToString();

        CheckOptionsState();

        buttonMain.onClick.AddListener(() =>
        {
            optionsObj.SetActive(!isOptionsVisible);

            isOptionsVisible = !isOptionsVisible;
        });

        buttonStartStop.onClick.AddListener(() =>
        {
            // Stopping is confirmed first; StopCountDown runs only from the dialog's accept
            // callback, and the second callback is null.
            if(isCountdownRunning)
            {
                AppConfirmationDialog.Create(
                            "Are you sure you want to stop?",
                            () =>
                            {
                                StopCountDown();
                            },
                            null
                            );
            }
            else
            {
                timerValue = selectedTimerValue;

                isCountdownRunning = true;

                    buttonStartStop.GetComponent<Image>().sprite = buttonRed;
                    buttonStartStop.GetComponentInChildren<TextMeshProUGUI>().text = "Stop";

                    optionsObj.SetActive(false);

                    isOptionsVisible = false;

                    // SetSelectedTimer also overwrites timerValue, so the presets and the input
                    // are locked while counting to keep a running count from being reset.
                    for (int i = 0; i < allTimerButtons.Length; i++)
                    {
                         allTimerButtons[i].GetComponent<Button>().interactable = false;
                    }

                    inputSelectedTimer.interactable = false;

            }

            // Runs on both paths; after a start isOptionsVisible is false, so this hides the glow
            // and restores the dim colours.
            CheckOptionsState();
        });

        buttonSetTimer30.onClick.AddListener(() =>
        {
            // Presets only put minutes into the field's text; selectedTimerValue changes only when
            // SetSelectedTimer receives that text.
            inputSelectedTimer.text = "30";
        });

        buttonSetTimer45.onClick.AddListener(() =>
        {
            inputSelectedTimer.text = "45";
        });

        buttonSetTimer60.onClick.AddListener(() =>
        {
            inputSelectedTimer.text = "60";
        });

    }


    // Update is called once per frame
    void Update()
    {
        if (isCountdownRunning)
        {
            // Clamped at zero so a large frame delta cannot make the remaining time negative.
            timerValue = Mathf.Max(0, timerValue - Time.deltaTime);

            timeSpan = System.TimeSpan.FromSeconds(timerValue);

            // Seconds are truncated for display, e.g. 125.4 remaining shows 00:02:05.
            countdownText.text = timeSpan.ToString(@"hh\:mm\:ss");

            smallCountdownText.text = timeSpan.ToString(@"hh\:mm\:ss");

            // Seconds is just the seconds component, so TotalMinutes < 1 limits this to the final
            // ten seconds.
            if (timeSpan.Seconds < 10 && !startedClockTicking && timeSpan.TotalMinutes < 1)
            {
                startedClockTicking = true;

                audioSource.clip = audioClock;

                audioSource.loop = true;

                audioSource.Play();
            }

            // Under one minute with a zero seconds component means less than one second remains,
            // so the alarm fires as soon as the readout reaches 00:00:00, before timerValue itself
            // hits zero.
            if (timeSpan.Seconds == 0 && !startedEndAlarm && isCountdownRunning && timeSpan.TotalMinutes < 1)
            {
                buttonMain.interactable = false;

                optionsObj.SetActive(false);
                isOptionsVisible = false;

                isCountdownRunning = false;
                startedEndAlarm = true;

                clockObj.GetComponent<Image>().sprite = clockShake;
                audioSource.Stop();

                audioSource.loop = false;

                audioSource.clip = audioClockFinish;

                audioSource.Play();

                ClockShake();

                StartCoroutine(FinishClockRoutine());

            }
        }
    }

    private void ClockShake()
    {

        clockObj.transform.DOKill();
        clockObj.transform.DOComplete();

        // Arguments: 5 s duration, strength 3, vibrato 20, randomness 30, no snapping, no
        // fade-out; the 5 s matches the wait in FinishClockRoutine.
        clockObj.transform.DOShakePosition(5, 3, 20, 30, false, false);

        smallClockObj.transform.DOKill();
        smallClockObj.transform.DOComplete();

        smallClockObj.transform.DOShakePosition(5, 3, 20, 30, false, false);
    }

    private IEnumerator FinishClockRoutine()
    {
        StartCoroutine(TimeBlink());

        yield return new WaitForSeconds(5);

        // StopCountDown's StopAllCoroutines also ends the TimeBlink loop started above.
        StopCountDown();

        clockObj.GetComponent<Image>().sprite = clockNormal;
        StopCoroutine("TimeBlink");

        countdownText.text = "00:00:00";


        startedEndAlarm = false;
        startedClockTicking = false;

        buttonMain.interactable = true;
    }

    /// <summary>
    /// Loops until its coroutine is stopped, toggling both readouts every 0.25 s, so two blinks per
    /// second.
    /// </summary>
    private IEnumerator TimeBlink()
    {
        while (true)
        {
            countdownText.text = "";
            smallCountdownText.text = "";

            yield return new WaitForSeconds(0.25f);

            countdownText.text = "00:00:00";
            smallCountdownText.text = "00:00:00";

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Treats the text as whole minutes, e.g. "45" gives 2700 seconds; text that fails to parse
    /// keeps the previous selection, which is still copied into timerValue.
    /// </summary>
    public void SetSelectedTimer(string value)
    {
        try
        {
            selectedTimerValue = int.Parse(value) * 60;
        }
        catch { }

        timerValue = selectedTimerValue;

    }

    /// <summary>
    /// Resets the timer to its idle state; it is called from the stop confirmation and at the end
    /// of FinishClockRoutine.
    /// </summary>
    public void StopCountDown()
    {
        CheckOptionsState();

        StopAllCoroutines();
        audioSource.Stop();

        timerValue = selectedTimerValue;

        isCountdownRunning = false;
        startedClockTicking = false;
        startedEndAlarm = false;

        countdownText.text = "00:00:00";
        clockObj.GetComponent<Image>().sprite = clockNormal;
        buttonMain.interactable = true;

        buttonStartStop.GetComponent<Image>().sprite = buttonGreen;
        buttonStartStop.GetComponentInChildren<TextMeshProUGUI>().text = "Start";

        for (int i = 0; i < allTimerButtons.Length; i++)
        {
            allTimerButtons[i].GetComponent<Button>().interactable = true;
        }

        inputSelectedTimer.interactable = true;
    }

    /// <summary>
    /// Open: opaque white base and black text; closed: black base at alpha 107 of 255 and white
    /// text.
    /// </summary>
    private void CheckOptionsState()
    {
        if(isOptionsVisible)
        {
            optionsObj.SetActive(true);
            optionsGlowObj.SetActive(true);

            baseCountdown.color = new Color32(255, 255, 255, 255);
            countdownText.color = new Color32(0, 0, 0, 255);
        }
        else
        {
            optionsObj.SetActive(false);
            optionsGlowObj.SetActive(false);

            baseCountdown.color = new Color32(0, 0, 0, 107);
            countdownText.color = new Color32(255, 255, 255, 255);
        }

        
    }


    #region Events

    /// <summary>
    /// Only the WorldOfMusic scene shows the full panel and accepts input; elsewhere the options
    /// are closed and only the small readout may show.
    /// </summary>
    private void CheckCoundownByScene()
    {

        Debug.Log(SceneManager.GetActiveScene().name.ToString());

        if (SceneManager.GetActiveScene().name.ToString() == "WorldOfMusic")
        {
            smallCountdownObj.SetActive(false);

            classBaseGlow.SetActive(true);
            baseCountdown.gameObject.SetActive(true);
            // With the raycaster off, this canvas's controls take no pointer events in other
            // scenes.
            canvasParent.GetComponent<GraphicRaycaster>().enabled = true;
        }
        else
        {
            // Shows the small readout only if a count is running at the time of this check.
            smallCountdownObj.SetActive(isCountdownRunning);

            classBaseGlow.SetActive(false);
            baseCountdown.gameObject.SetActive(false);
            optionsGlowObj.SetActive(false);
            optionsObj.SetActive(false);
            isOptionsVisible = false;
            canvasParent.GetComponent<GraphicRaycaster>().enabled = false;
        }
    }



    #endregion


}
