/*
 * Runs a three-row drum step sequencer panel. It seeds the tempo from the shared project tempo and
 * wires the start/stop button, the tempo buttons and a window-move toggle. It also subscribes to
 * each row's beat event. On every beat, a row's handler looks up that row's pad for the current
 * step and passes it to HighlightCurrentBeat. That method pulses the pad and the identifiers of
 * the rows whose sequences are on at that step. Tempo changes from the buttons or the text field
 * go to the SequencerDriver and are kept within 40 to 240 BPM.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using CGTespy.UI;

public class DrumsSequencerController : MonoBehaviour
{

    [SerializeField]
    private SequencerDriver sequencerDriver;
    [SerializeField]
    private Sequencer sequencerHiHat;
    [SerializeField]
    private Sequencer sequencerSnare;
    [SerializeField]
    private Sequencer sequencerKick;

    [SerializeField]
    private Button buttonStartStop;

    [SerializeField]
    private TMP_InputField bpmValue;

    

    

    [SerializeField]
    private Button buttonMetronomeIncrease;
    [SerializeField]
    private Button buttonMetronomeDecrease;
    [SerializeField]
    private GameObject onGlow;

    [SerializeField]
    private GameObject identifierHiHat;
    [SerializeField]
    private GameObject identifierSnare;
    [SerializeField]
    private GameObject identifierKick;

    [SerializeField]
    private GameObject[] beatsHiHat;
    [SerializeField]
    private GameObject[] beatsSnare;
    [SerializeField]
    private GameObject[] beatsKick;

    [SerializeField]
    private GameObject progressLine;
    [SerializeField]
    private GameObject progressGuideStart;
    [SerializeField]
    private GameObject progressGuideEnd;

    /// <summary>
    /// Mirrors the driver's tempo. The +/- buttons step from this value, so it has to match what
    /// SetBpm was last given.
    /// </summary>
    public int sequenceBPM = 60;

    [SerializeField]
    private RectTransform dialogBase;
    [SerializeField]
    private Button buttonMoveWindow;
    /// <summary>
    /// True while the dialog sits in its centred position; flipped by the move button on every
    /// press.
    /// </summary>
    private bool windowDefaultPosition = true;

    public bool isPlaying = false;

    private float speedFromBpm;

    // Start is called before the first frame update
    void Start()
    {
        // The driver and the local tempo both start from CommonProjectVariables.projectTempo, so a
        // tempo written by other screens such as the metronome carries over here.
        sequencerDriver.bpm = CommonProjectVariables.projectTempo;
        sequenceBPM = CommonProjectVariables.projectTempo;
        bpmValue.text = sequencerDriver.bpm.ToString();
        buttonStartStop.onClick.AddListener(() =>
        {
            // Decides by the driver's own IsPlaying, not the isPlaying field, so the toggle
            // follows the driver's actual state.
            if (!sequencerDriver.IsPlaying)
            {
                sequencerDriver.Play();
                onGlow.SetActive(true);
                isPlaying = true;
            }
            else
            {
                sequencerDriver.Stop();
                onGlow.SetActive(false);       
                isPlaying = false;
            }
        });

        buttonMetronomeIncrease.onClick.AddListener(() =>
        {
            // The incremented value is checked before it is applied, so a press at 240 does
            // nothing. Each accepted press updates the text, the driver and the shared project
            // tempo together.
            if (sequenceBPM + 1 <= 240)
            {
                sequenceBPM += 1;
                bpmValue.text = sequenceBPM.ToString();
                sequencerDriver.SetBpm(sequenceBPM);
                CommonProjectVariables.projectTempo = sequenceBPM;
            }
        });
        buttonMetronomeDecrease.onClick.AddListener(() =>
        {
            // Same rule at the lower end: a press at 40 is ignored.
            if (sequenceBPM - 1 >= 40)
            {
                sequenceBPM -= 1;
                bpmValue.text = sequenceBPM.ToString();
                sequencerDriver.SetBpm(sequenceBPM);
                CommonProjectVariables.projectTempo = sequenceBPM;
            }
        });



        // Sequencer.CurrentStep is read through the type, so all three handlers see the same step.
        // It is treated as 1-based: step 1 selects beatsHiHat[0]. Each beats array needs one pad
        // per step.
        sequencerHiHat.OnBeat += () =>
        {
            var objectToAnimate = beatsHiHat[Sequencer.CurrentStep - 1];
            HighlightCurrentBeat(objectToAnimate);
        };

        sequencerSnare.OnBeat += () =>
        {
            var objectToAnimate = beatsSnare[Sequencer.CurrentStep - 1];
            HighlightCurrentBeat(objectToAnimate);
        };
            

        sequencerKick.OnBeat += () =>
        {
            var objectToAnimate = beatsKick[Sequencer.CurrentStep - 1];
            HighlightCurrentBeat(objectToAnimate);
        };

        buttonMoveWindow.onClick.AddListener(() =>
        {
            // Rotating 180 degrees on each press alternates the button's orientation between the
            // two dialog positions.
            buttonMoveWindow.GetComponent<RectTransform>().Rotate(0f, 0f, 180f);

            // From the centred state the dialog is anchored to the bottom centre and raised 435
            // units; otherwise it returns to the middle anchor at y 0. The x offset is kept in
            // both cases.
            if (windowDefaultPosition)
            {
                dialogBase.ApplyAnchorPreset(TextAnchor.LowerCenter);
                dialogBase.anchoredPosition = new Vector2(dialogBase.anchoredPosition.x, 435);
            }
            else
            {
                dialogBase.ApplyAnchorPreset(TextAnchor.MiddleCenter);
                dialogBase.anchoredPosition = new Vector2(dialogBase.anchoredPosition.x, -0);
            }
            windowDefaultPosition = !windowDefaultPosition;
        });
    }

    /// <summary>
    /// Called by each row's beat handler with that row's pad. Nothing happens unless the pad's
    /// BeatButtonsController reports the beat as on.
    /// </summary>
    private void HighlightCurrentBeat(GameObject objectToAnimate)
    {
        if (objectToAnimate.GetComponent<BeatButtonsController>().isBeatOn)
        {
            // Restarting and then killing the running tweens returns the scale to its start before
            // the new punch begins, so rapid beats don't stack punches into a growing scale.
            objectToAnimate.transform.DORestart(true);
            objectToAnimate.transform.DOKill();
            objectToAnimate.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 5, 1);

            // Identifiers are checked against all three sequences directly, so one row's handler
            // pulses every identifier that is active at this step. When several rows fire on the
            // same step, the later handlers restart those pulses.
            if (sequencerHiHat.sequence[Sequencer.CurrentStep - 1])
            {
                identifierHiHat.transform.DORestart(true);
                identifierHiHat.transform.DOKill();
                identifierHiHat.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 5, 1);
            }
            if (sequencerSnare.sequence[Sequencer.CurrentStep - 1])
            {
                identifierSnare.transform.DORestart(true);
                identifierSnare.transform.DOKill();
                identifierSnare.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 5, 1);
            }
            if (sequencerKick.sequence[Sequencer.CurrentStep - 1])
            {
                identifierKick.transform.DORestart(true);
                identifierKick.transform.DOKill();
                identifierKick.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 5, 1);
            }
        }
    }

    /// <summary>
    /// Reads the typed tempo. If the text is not a number, TryParse leaves bpm at 0, which falls
    /// into the below-40 branch. For example, "300" is applied as 240 and the field is rewritten,
    /// while "90" is applied as typed.
    /// </summary>
    public void InputFieldChange()
    {
        int.TryParse(bpmValue.text, out int bpm);
        if (bpm >= 40 && bpm <= 240)
        {
            sequencerDriver.SetBpm(bpm);
            sequenceBPM = bpm;
        }
        else if (bpm < 40)
        {
            bpmValue.text = "40";
            sequencerDriver.SetBpm(40);
            sequenceBPM = 40;
        }
        else if (bpm > 240)
        {
            bpmValue.text = "240";
            sequencerDriver.SetBpm(240);
            sequenceBPM = 240;
        }
    }
}
