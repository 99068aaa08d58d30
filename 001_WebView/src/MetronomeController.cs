/*
 * Runs a metronome screen in which a slider holds the tempo. ChangeMetronome pushes that value to
 * the SequencerDriver, the tic and tac Sequencers, the stick's animator and the shared project
 * tempo. MetronomeStartStop toggles playback and locks the slider while playing. Tap tempo
 * collects five taps within a six-second window, averages the four gaps into a BPM, writes it to
 * the slider and restarts playback. SetDynamicElements names the tempo with an Italian term and
 * picks a slow, medium or fast sprite for the slider handle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class MetronomeController : MonoBehaviour
{

    [SerializeField]
    private Slider sliderMetronome;
    [SerializeField]
    private TextMeshProUGUI textBPM;
    [SerializeField]
    private TextMeshProUGUI textTempo;

    [SerializeField]
    private Animator animatorStick;

    [SerializeField]
    private RectTransform rectStick;

    [SerializeField]
    private SequencerDriver sequenceMetronome;
    [SerializeField]
    private Sequencer sequenceTic;
    [SerializeField]
    private Sequencer sequenceTac;

    [SerializeField]
    private Button buttonStartStop;
    [SerializeField]
    private Button buttonTapTempo;
    [SerializeField]
    private Button buttonTempoPlus;
    [SerializeField]
    private Button buttonTempoMinus;

    [SerializeField]
    private Image imageStartStop;

    [SerializeField]
    private Image tapFill;
    [SerializeField]
    private Image imageSliderButton;
    [SerializeField]
    private Sprite spriteSlow;
    [SerializeField]
    private Sprite spriteMedium;
    [SerializeField]
    private Sprite spriteFast;

    [SerializeField]
    private GameObject buttonGlow;

    [SerializeField]
    private Button buttonResetTap;

    /// <summary>
    /// Tempo read in Awake; later changes go through the slider, not this field.
    /// </summary>
    public float globalBpmValue;

    /// <summary>
    /// Beats per second, used as the stick animator's speed; 120 BPM gives 2.
    /// </summary>
    private float speed;

    private bool isMetronomePlaying;

    /// <summary>
    /// Time.time of each tap in the current round. There are five slots because the fifth tap
    /// completes a measurement.
    /// </summary>
    private float[] tapTimmings = new float[5];

    private float sumTimmings;
    /// <summary>
    /// Taps in the current round, 0 to 4 between taps. It is reset to 0 on the fifth tap, by
    /// ResetTap, or when the window expires.
    /// </summary>
    private int tapCount = 0;
    private float calculatedBpm = 0f;

    private float dif1 = 0f;
    private float dif2 = 0f;
    private float dif3 = 0f;
    private float dif4 = 0f;

    /// <summary>
    /// Kept so that a new round's first tap can stop a window timer that is still running.
    /// </summary>
    private Coroutine tapWindowCoroutine;

    void Awake()
    {
        globalBpmValue = CommonProjectVariables.projectTempo;
        speed = globalBpmValue / 60;
        sliderMetronome.value = globalBpmValue;
    }

    void Start()
    {

        animatorStick.speed = speed;
        textBPM.text = sliderMetronome.value.ToString();

        buttonStartStop.onClick.AddListener(() =>
        {
            MetronomeStartStop(false);
        });

        SetDynamicElements(globalBpmValue);

        SoundProfileController.CheckSoundProfileState();

        buttonTapTempo.onClick.AddListener(() =>
        {
            TapTempo();
        });
        buttonTempoPlus.onClick.AddListener(() =>
        {
            // ChangeMetronome then pushes the slider's value, which the slider keeps within its
            // own range, to the text, the animator and the sequencers.
            sliderMetronome.value += 1;
            ChangeMetronome();

        });
        buttonTempoMinus.onClick.AddListener(() =>
        {
            sliderMetronome.value -= 1;
            ChangeMetronome();
        });
        buttonResetTap.onClick.AddListener(() =>
        {
            ResetTap();
        });
    }

    public void ChangeMetronome()
    {
        float bpmValueLocal = sliderMetronome.value;
        textBPM.text = bpmValueLocal.ToString();
        // Same beats-per-second conversion as in Awake, e.g. 90 BPM gives 1.5.
        animatorStick.speed = sliderMetronome.value / 60f;

        // The float slider value is cast to int, so any fraction is dropped for the sequencers and
        // the stored tempo.
        sequenceMetronome.bpm = (int)bpmValueLocal;
        sequenceTic.bpm = (int)bpmValueLocal;
        sequenceTac.bpm = (int)bpmValueLocal;

        SetDynamicElements(bpmValueLocal);

        CommonProjectVariables.projectTempo = (int)bpmValueLocal;
    }

    public void MetronomeStartStop(bool forcePlay)
    {
        // The non-short-circuit | evaluates both sides. A forcePlay of true always takes the play
        // branch, even when already playing.
        if (isMetronomePlaying == false | forcePlay == true)
        {
            sliderMetronome.enabled = false;
            sequenceMetronome.Play();
            animatorStick.enabled = true;
            // Rebind returns the stick animation to its default pose, so each start begins from
            // the same position.
            animatorStick.Rebind();
            isMetronomePlaying = true;

            buttonGlow.SetActive(true);
        }
        else
        {
            sliderMetronome.enabled = true;
            sequenceMetronome.Stop();
            animatorStick.enabled = false;
            isMetronomePlaying = false;
            // Stopping disables the animator, so the stick is set upright by hand.
            rectStick.rotation = Quaternion.Euler(0, 0, 0);

            buttonGlow.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the tap round and hides the fill. StopAllCoroutines also cancels the window timer,
    /// along with any other coroutine this component runs.
    /// </summary>
    private void ResetTap()
    {
        tapCount = 0;
        tapFill.fillAmount = 0.0f;
        tapFill.gameObject.SetActive(false);
        dif1 = 0;
        dif2 = 0; dif3 = 0; dif4 = 0;
        for (int i = 0; i < tapTimmings.Length; i++)
        {
            tapTimmings[i] = 0f;
        }
        StopAllCoroutines();
    }

    private void SetDynamicElements(float bpm)
    {
        // The ranges don't overlap, so at most one name is set. Below 20 the text is left as it
        // was. For example, 100 BPM gives Andante with the medium sprite.
        if (bpm >= 20 && bpm < 40)
        {
            textTempo.text = "Grave";
        }

        if (bpm >= 40 && bpm < 60)
        {
            textTempo.text = "Largo";
        }
        if (bpm >= 60 && bpm < 66)
        {
            textTempo.text = "Larghetto";
        }
        if (bpm >= 66 && bpm < 76)
        {
            textTempo.text = "Adagio";
        }
        if (bpm >= 76 && bpm < 80)
        {
            textTempo.text = "Adagietto";
        }
        if (bpm >= 80 && bpm < 108)
        {
            textTempo.text = "Andante";
        }
        if (bpm >= 108 && bpm < 120)
        {
            textTempo.text = "Moderato";
        }
        if (bpm >= 120 && bpm < 156)
        {
            textTempo.text = "Alegro";
        }
        if (bpm >= 156 && bpm < 168)
        {
            textTempo.text = "Vivace";
        }
        if (bpm >= 168 && bpm < 200)
        {
            textTempo.text = "Presto";
        }
        if (bpm >= 200)
        {
            textTempo.text = "Prestissimo";
        }

        // The sprite bands are coarser: under 80 is slow, 80 to 119 is medium, and 120 and up is
        // fast.
        if (bpm >= 20 && bpm < 80)
        {
            imageSliderButton.sprite = spriteSlow;
        }
        if (bpm >= 80 && bpm < 120)
        {
            imageSliderButton.sprite = spriteMedium;
        }
        if (bpm >= 120)
        {
            imageSliderButton.sprite = spriteFast;
        }
    }


    private void TapTempo()
    {

        // tapCount is 0 to 4 here because the fifth tap resets it, which keeps the index inside
        // the five-slot array.
        tapTimmings[tapCount] = Time.time;

        tapCount++;
        // The first tap of a round starts the six-second window; if it expires before the fifth
        // tap, the round is discarded.
        if (tapCount == 1)
        {
            if (tapWindowCoroutine != null)
            {
                StopCoroutine(tapWindowCoroutine);
            }
            tapWindowCoroutine = StartCoroutine(TapWindowLimiter());
            tapFill.gameObject.SetActive(true);
        }
        // Taps one to four set isMetronomePlaying so the call below takes its stop branch,
        // silencing the metronome while tapping. Each tap adds a fifth of the fill, reaching 0.8
        // after four.
        if (tapCount != 5)
        {
            isMetronomePlaying = true;
            MetronomeStartStop(false);
            tapFill.fillAmount += 0.2f;
        }
        if (tapCount == 5)
        {
            dif1 = tapTimmings[1] - tapTimmings[0];
            dif2 = tapTimmings[2] - tapTimmings[1];
            dif3 = tapTimmings[3] - tapTimmings[2];
            dif4 = tapTimmings[4] - tapTimmings[3];
            // BPM is 60 over the mean gap. Taps at 0, 0.5, 1.0, 1.5 and 2.0 s give a 0.5 s mean
            // and 120 BPM.
            calculatedBpm = 60 / ((dif1 + dif2 + dif3 + dif4) / 4);

            tapCount = 0;
            sumTimmings = 0f;
            
            // Restart and kill before the punch so that repeated rounds don't stack scale.
            buttonTapTempo.DORestart(true);
            buttonTapTempo.DOKill();
            buttonTapTempo.gameObject.transform.DOPunchScale(new Vector2(-0.03f, -0.03f), 0.2f, 0, 1);

            // Truncated to an int: a 0.47 s mean gives 127.66, which is set as 127, and the slider
            // then keeps it within its range.
            int bpmToSet = (int)calculatedBpm;
            sliderMetronome.value = bpmToSet;

            textBPM.text = sliderMetronome.value.ToString();
            tapFill.fillAmount = 0f;
            tapFill.gameObject.SetActive(false);

            // The first call stops if playing or starts if not, and the forced call then plays.
            // Either way, the pair leaves the metronome running with the stick rebound.
            MetronomeStartStop(false);
            MetronomeStartStop(true);
        }
    }


    private System.Collections.IEnumerator TapWindowLimiter()
    {
        // Six seconds after a round's first tap, the taps and fill are cleared. A later first tap
        // replaces this timer with a new one.
        yield return new WaitForSeconds(6);
        tapCount = 0;
        tapFill.fillAmount = 0.0f;
        tapFill.gameObject.SetActive(false);
        dif1 = 0;
        dif2 = 0; dif3 = 0; dif4 = 0;
        for (int i = 0; i < tapTimmings.Length; i++)
        {
            tapTimmings[i] = 0f;
        }
    }

}
