/*
 * Turns one step button of a drum sequencer into a toggle. Each click flips isBeatOn, sets the
 * button's opacity to match, and writes the new state into step thisBeatNumber of the sequencer
 * picked by the GameObject's name. When a step is switched on while the drum sequencer is stopped,
 * the drum's sample also plays once as a preview.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeatButtonsController : MonoBehaviour
{
    [SerializeField] private SequencerDriver sequencerDriver;
    [SerializeField] private DrumsSequencerController drumsSequencerController;
    [SerializeField] private Sequencer sequencerHiHat;
    [SerializeField] private Sequencer sequencerSnare;
    [SerializeField] private Sequencer sequencerKick;
    /// <summary>
    /// Step index written into the chosen sequencer's sequence on each toggle.
    /// </summary>
    [SerializeField] private int thisBeatNumber;
    [SerializeField] public bool isBeatOn;

    Button thisButton;
    Image thisButtonImage;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip soundHiHat;
    [SerializeField] private AudioClip soundSnare;
    [SerializeField] private AudioClip soundKick;

    void Start()
    {
        thisButton = gameObject.GetComponent<Button>();
        thisButtonImage = gameObject.GetComponent<Image>();
        // Applies the serialized initial state to the image before any click.
        CheckBeatState();
        thisButton.onClick.AddListener(delegate
        {
            isBeatOn = !isBeatOn;
            CheckBeatState();
            if (isBeatOn)
            {
                // The sequencer is chosen by exact GameObject name. Any other name changes neither
                // a sequence nor the clip, so switching on would preview whatever clip audioSource
                // last held.
                switch (this.gameObject.name)
                {
                    case "Hi-Hat Beat":
                        audioSource.clip = soundHiHat;
                        sequencerHiHat.sequence[thisBeatNumber] = true;
                        break;
                    case "Snare Beat":
                        audioSource.clip = soundSnare;
                        sequencerSnare.sequence[thisBeatNumber] = true;
                        break;
                    case "Kick Beat":
                        audioSource.clip = soundKick;
                        sequencerKick.sequence[thisBeatNumber] = true;
                        break;
                }

                // The preview is skipped while the drum sequencer is playing.
                if (!drumsSequencerController.isPlaying)
                    audioSource.Play();                
            }
            else
            {
                switch (this.gameObject.name)
                {
                    case "Hi-Hat Beat":
                        sequencerHiHat.sequence[thisBeatNumber] = false;
                        break;
                    case "Snare Beat":
                        sequencerSnare.sequence[thisBeatNumber] = false;
                        break;
                    case "Kick Beat":
                        sequencerKick.sequence[thisBeatNumber] = false;
                        break;
                }
            }
        });
    }
    private void CheckBeatState()
    {
        // Full opacity marks an active step and 0.2 alpha an inactive one.
        if (isBeatOn)
        {
            thisButtonImage.SetAlpha(1f);
        } else
        {
            thisButtonImage.SetAlpha(0.2f);
        }
    }
}
