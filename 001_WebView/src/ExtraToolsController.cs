/*
 * Drives the sidebar's extra tools panel. Most buttons open a dialog, while the digital
 * instruments and lessons buttons toggle sub-panels that exclude each other: opening one hides the
 * other, clears its switch and restores its button alpha to 1. The blocker closes the whole panel
 * and marks it hidden on SidebarController before the sidebar restores its extra buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtraToolsController : MonoBehaviour
{
    [Header("General GameObjects")]
    [SerializeField] public GameObject digitalInstruments;
    [SerializeField] public GameObject lessonsLevels;
    [SerializeField] private SidebarController SidebarController;

    [Header("Buttons")]
    [SerializeField] private Button buttonAudioRecorder;
    [SerializeField] private Button buttonTuner;
    [SerializeField] private Button buttonMetronome;
    [SerializeField] private Button buttonDigitalInstruments;
    [SerializeField] private Button buttonLessons;
    [SerializeField] private Button buttonSpreadSheet;
    [SerializeField] private Button blocker;

    public bool digitalInstrumentsSwitch;
    public bool lessonsLevelsSwitch;
    public bool isLessonsBarVisible;
    float alphaValue;


    void Start()
    {
        blocker.onClick.AddListener(delegate {
            // LabelsController reads this flag to choose between its main and tools label sets.
            SidebarController.isExtraToolsVisible = false;
            gameObject.SetActive(false);
            SidebarController.RestoreExtraButtonsState();
        });
        
        buttonAudioRecorder.onClick.AddListener(delegate
        {
            AudioRecorderDialog.Create();
        });

        buttonTuner.onClick.AddListener(delegate
        {
            TunerDialog.Create();
        });

        buttonDigitalInstruments.onClick.AddListener(delegate
        {
            // Example: from closed, one click gives switch true, the panel shown and the button at
            // 0.5 alpha. A second click gives false, the panel hidden and alpha 1.
            digitalInstrumentsSwitch = !digitalInstrumentsSwitch;
            digitalInstruments.SetActive(digitalInstrumentsSwitch);
            if(digitalInstrumentsSwitch)
            {
                alphaValue = 0.5f;
            }
            else
            {
                alphaValue = 1f;
            }
            buttonDigitalInstruments.gameObject.GetComponent<Image>().SetAlpha(alphaValue);
            // Closing lessons here keeps at most one sub-panel open at a time.
            lessonsLevels.SetActive(false);
            buttonLessons.gameObject.GetComponent<Image>().SetAlpha(1);
            lessonsLevelsSwitch = false;
        });

        buttonMetronome.onClick.AddListener(delegate
        {
            MetronomeDialog.Create();
        });

        buttonLessons.onClick.AddListener(delegate
        {
            // Set to true on every click, including the click that closes the lessons panel.
            isLessonsBarVisible = true;

            lessonsLevelsSwitch = !lessonsLevelsSwitch;
            lessonsLevels.SetActive(lessonsLevelsSwitch);
            if(lessonsLevelsSwitch)
            {
                alphaValue = 0.5f;
            }
            else
            {
                alphaValue = 1f;
            }
            buttonLessons.gameObject.GetComponent<Image>().SetAlpha(alphaValue);
            digitalInstruments.SetActive(false);
            buttonDigitalInstruments.gameObject.GetComponent<Image>().SetAlpha(1);
            digitalInstrumentsSwitch = false;
        });

        buttonSpreadSheet.onClick.AddListener(delegate
        {
            BrowserDialog.Create();
        });
    }
}
