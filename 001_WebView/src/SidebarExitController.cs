/*
 * Runs the slide-to-exit control. Update watches the slider, snapping it back to zero when the
 * mouse is released short of the end; once the value reaches 0.98, it plays a shutdown sound and
 * starts a scene exit through SceneTransitions. BlackOutFade darkens an overlay as the slider
 * moves, and the blocker button closes the panel and clears the sidebar's flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SidebarExitController : MonoBehaviour
{
    [SerializeField]
    private SceneTransitions SceneTransitions;

    [SerializeField]
    private GameObject blackOverlay;

    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip audioClipShutdown;

    [SerializeField]
    private Button blocker;

    [SerializeField]
    private Slider sliderExit;

    [SerializeField]
    private SidebarController SidebarController;

    private bool isPlayingSound = false;

    void Awake()
    {
        // Keeps the audio object across scene loads, so the shutdown clip can keep playing during
        // the exit transition.
        DontDestroyOnLoad(audioSource.gameObject);
    }

    void Start()
    {
        blocker.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            SidebarController.isExitSliderVisible = false;
        });
    }

    void Update()
    {
        if (sliderExit.value >= 0.98f)
        {
            if (!isPlayingSound)
            {
                audioSource.enabled = true;
                audioSource.clip = audioClipShutdown;
                audioSource.Play();

                // This flag is never reset, so the sound and the exit start only once per
                // instance.
                isPlayingSound = true;

                SceneTransitions.ExitSceneTo(false, null, blackOverlay, "Goodbye");
            }
        }
        else
        {
            if (!Input.GetMouseButton(0))
            {
                // Restore slider to 0 state
                sliderExit.value = 0.00f;
            }
        }
    }

    public void BlackOutFade()
    {
        if (sliderExit.value != 0f)
        {
            blackOverlay.SetActive(true);
            // The overlay alpha is the slider value minus 0.5; for example, 0.8 gives 0.3, and
            // values at or below 0.5 give zero or less.
            blackOverlay.GetComponent<Image>().SetAlpha(sliderExit.value - 0.50f);
        }
        else
        {
            blackOverlay.SetActive(false);
            blackOverlay.GetComponent<Image>().SetAlpha(0);
        }
    }
}
