/*
 * Handles one tube button. A key press, or a pointer press in game mode during playback, scores a
 * hit or counts a miss; outside playback a pointer press plays the tube's pitch as a preview. A
 * hit reads and clears GameConfig.hitOnTime at currentNote, finds the spawned note named "Note"
 * plus that index, and updates the score, percentage and phase counters. All sounds go through one
 * MIDI stream player found by name in Start.
 */
using DG.Tweening;
using MidiPlayerTK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TubeHit : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private MidiStreamPlayer midiStreamPlayer;
    [SerializeField] private Text textScore;
    [SerializeField] private TMPro.TextMeshProUGUI textPercentage;
    [SerializeField] private GameController gameController;
    [SerializeField] public KeyCode tubeKey;

    /// <summary>
    /// Index into GameConfig.hitOnTime and suffix of the note object's name; nothing in this class
    /// sets it.
    /// </summary>
    public int currentNote;
    public int midiNoteNumber;

    void Start()
    {
        // Looks the player up by the object name "Midi Stream Player", replacing any inspector
        // value.
        midiStreamPlayer = GameObject.Find("Midi Stream Player").GetComponent<MidiStreamPlayer>();
    }

    void Update()
    {
        // The key path calls Hit without the game mode and playing checks used for pointer
        // presses. Releasing the key tweens the scale back to 1 over 0.1 seconds.
        if (Input.GetKeyDown(tubeKey))
        {
            Hit();
        }
        if (Input.GetKeyUp(tubeKey))
        {
            gameObject.transform.DOScale(1F, 0.1F);
        }
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        if (AppConfig.gameMode && AppConfig.isSongPlaying)
        {
            Hit();
        }

        // Preview pitches follow the object name: the twelve plain names play 48 to 59 and the
        // names ending in 2 play 60 to 71, so "G2" plays 67. Any other name plays nothing.
        if (!AppConfig.isSongPlaying)
        {
            switch (gameObject.name)
            {
                case "C":
                    PlayNote(48);
                    break;
                case "CSharp":
                    PlayNote(49);
                    break;
                case "D":
                    PlayNote(50);
                    break;
                case "DSharp":
                    PlayNote(51);
                    break;
                case "E":
                    PlayNote(52);
                    break;
                case "F":
                    PlayNote(53);
                    break;
                case "FSharp":
                    PlayNote(54);
                    break;
                case "G":
                    PlayNote(55);
                    break;
                case "GSharp":
                    PlayNote(56);
                    break;
                case "A":
                    PlayNote(57);
                    break;
                case "ASharp":
                    PlayNote(58);
                    break;
                case "B":
                    PlayNote(59);
                    break;

                case "C2":
                    PlayNote(60);
                    break;
                case "CSharp2":
                    PlayNote(61);
                    break;
                case "D2":
                    PlayNote(62);
                    break;
                case "DSharp2":
                    PlayNote(63);
                    break;
                case "E2":
                    PlayNote(64);
                    break;
                case "F2":
                    PlayNote(65);
                    break;
                case "FSharp2":
                    PlayNote(66);
                    break;
                case "G2":
                    PlayNote(67);
                    break;
                case "GSharp2":
                    PlayNote(68);
                    break;
                case "A2":
                    PlayNote(69);
                    break;
                case "ASharp2":
                    PlayNote(70);
                    break;
                case "B2":
                    PlayNote(71);
                    break;
            }
        }
    }

    /// <summary>
    /// A note scores only once: the first hit clears its hitOnTime flag, so a second press on the
    /// same note goes to the miss branch.
    /// </summary>
    public void Hit()
    {
        if (GameConfig.hitOnTime[currentNote])
        {
            GameConfig.hitOnTime[currentNote] = false;

            //anim+particles
            if (GameObject.Find("Note" + currentNote))
            {
                PlayNote(midiNoteNumber);
                GameObject.Find("Note" + currentNote).GetComponent<NoteController>().HitParticle(gameObject);
            }

            //score
            textScore.transform.localScale = new Vector3(1f, 1f, 1f);
            GameConfig.gameScore = GameConfig.gameScore + GameConfig.pointsIncrease;
            textScore.color = new Color32(199, 142, 23, 255);
            textScore.text = "<AT>" + GameConfig.gameScore.ToString() + " <size=30%>pt</size>";

            // Percentage of the maximum score, e.g. 50 points of 200 gives 25%.
            int percent = Mathf.RoundToInt((GameConfig.gameScore * 100) / GameConfig.maxScore);

            textPercentage.text = percent + "%";

            GameConfig.phaseCounter = GameConfig.phaseCounter + 1;

            // Every phaseJump hits play the level-up sound and restart the count. The score text
            // turns grey until the next hit sets it back to gold.
            if (GameConfig.phaseCounter == GameConfig.phaseJump)
            {
                gameController.audioSourceLevelUp.Play();

                GameConfig.phaseCounter = 0;

                textScore.color = new Color32(128, 128, 128, 255);
            }
        }
        else
        {
            // Misses build up across the game; every fifth one resets the count, plays three notes
            // at once and starts the bad feedback overlay.
            GameConfig.wrongNotesCounter = GameConfig.wrongNotesCounter + 1;

            if (GameConfig.wrongNotesCounter == 5)
            {
                GameConfig.wrongNotesCounter = 0;

                PlayNote(45);
                PlayNote(47);
                PlayNote(77);
                
                gameController.badFeedbackOverlayObj.SetActive(true);
                StartCoroutine(gameController.badFeedbackOverlayObj.GetComponent<BadFeedbackOverlay>().BadFeedback());

            }
        }
    }

    /// <summary>
    /// Forces preset settings on channel 0, then plays a NoteOn there lasting 2000 ms; every tube
    /// sound uses this one channel.
    /// </summary>
    public void PlayNote(int note)
    {
        midiStreamPlayer.MPTK_ChannelForcedPresetSet(0, 1, 127);

        var noteEvent = new MPTKEvent()
        {
            Command = MPTKCommand.NoteOn,
            Value = note,
            Channel = 0,
            Duration = 2000
        };
        midiStreamPlayer.MPTK_PlayEvent(noteEvent);
    }
}
