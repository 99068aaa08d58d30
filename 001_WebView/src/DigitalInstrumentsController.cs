/*
 * Wires the digital instruments panel. The blocker button closes the panel and asks the sidebar to
 * restore its extra buttons, and each instrument button opens its own dialog through a static
 * Create call.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigitalInstrumentsController : MonoBehaviour
{
    [SerializeField] private Button blocker;
    [SerializeField] private SidebarController SidebarController;

    [SerializeField] public Button tubeJammerButton, xyloJammerButton, drumsSequencerButton, instrumentLibraryButton;

    void Start()
    {
        blocker.onClick.AddListener(delegate {
            gameObject.SetActive(false);
            SidebarController.RestoreExtraButtonsState();
        });

        tubeJammerButton.onClick.AddListener(delegate {
            TubeJammerDialog.Create();
        });

        xyloJammerButton.onClick.AddListener(delegate {
            XyloJammerDialog.Create();
        });

        drumsSequencerButton.onClick.AddListener(delegate {
            DrumsSequencerDialog.Create();
        });

        instrumentLibraryButton.onClick.AddListener(delegate {
            PercussionLibraryDialog.Create();  
        });

        // Runs only on the panel's first activation, since Start is not repeated when the panel is
        // reopened.
        SoundProfileController.CheckSoundProfileState();
    }
}
