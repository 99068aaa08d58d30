/*
 * Shows one percussion instrument at a time out of slots 0 to 15, with its localized name, up/down
 * sprite and sound. Next and previous, by buttons or arrow keys, call InstrumentInfo to swap the
 * display and load the clip into the shared AudioSource. SetInstrument also plays the clip through
 * that instrument's own AudioSource. InstrumentMouseDown and InstrumentMouseUp, also driven by the
 * P key, play the shared source and swap to the pressed sprite and back. The first selection hides
 * the instrument room and switches the hint, and Back restores both.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using CGTespy.UI;

public class PercussionLibraryController : MonoBehaviour
{

    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private string[] instrumentNames;
    [SerializeField]
    private AudioClip[] instrumentSounds;
    [SerializeField]
    private AudioSource[] instrumentAudioSources;
    [SerializeField]
    private Sprite[] instrumentSpriteUp;
    [SerializeField]
    private Sprite[] instrumentSpriteDown;
    [SerializeField]
    private Image instrumentCurrentSprite;
    [SerializeField]
    private Button buttonInstrumentPlay;
    [SerializeField]
    private TextMeshProUGUI instrumentCurrentName;
    [SerializeField]
    private Button buttonNextInstrument;
    [SerializeField]
    private Button buttonPreviousInstrument;

    [SerializeField]
    private GameObject instrumentRoom;
    [SerializeField]
    private Button buttonBack;

    /// <summary>
    /// Index into all the parallel instrument arrays; Next and Previous keep it in 0 to 15.
    /// </summary>
    private int currentInstrument;
    [SerializeField]
    private RectTransform dialogBase;
    [SerializeField]
    private Button buttonMoveWindow;
    private bool windowDefaultPosition = true;
    [SerializeField]
    private Text textHint;


    void Start()
    {
        // Index 0 is shown at start, so every parallel array needs an entry 0.
        audioSource.clip = instrumentSounds[0];
        instrumentCurrentSprite.sprite = instrumentSpriteUp[0];
        instrumentCurrentName.text = Language.Get(instrumentNames[0]);

        buttonBack.onClick.AddListener(() =>
        {
            instrumentRoom.SetActive(true);
            textHint.text = Language.Get("percussion-library-tip1");
        });
        buttonNextInstrument.onClick.AddListener(() =>
        {
            NextInstrument();
        });
        buttonPreviousInstrument.onClick.AddListener(() =>
        {
            PreviousInstrument();
        });

        // Each instrument's own AudioSource gets its clip preloaded, so instrumentAudioSources
        // must be at least as long as instrumentSounds.
        for (int i = 0; i < instrumentSounds.Length; i++)
        {
            instrumentAudioSources[i].clip = instrumentSounds[i];
        }

        buttonMoveWindow.onClick.AddListener(() =>
        {
            buttonMoveWindow.GetComponent<RectTransform>().Rotate(0f, 0f, 180f);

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

    private void Update()
    {
        // P key down and up mirror pressing and releasing the instrument.
        if (Input.GetKeyDown(KeyCode.P))
        {
            InstrumentMouseDown();
        }
        if (Input.GetKeyUp(KeyCode.P))
        {
            InstrumentMouseUp();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            NextInstrument();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            PreviousInstrument();
        }
    }

    public void InstrumentMouseDown()
    {
        // Plays whatever clip InstrumentInfo last loaded into the shared source.
        audioSource.Play();
        instrumentCurrentSprite.sprite = instrumentSpriteDown[currentInstrument];
    }

    public void InstrumentMouseUp()
    {
        instrumentCurrentSprite.sprite = instrumentSpriteUp[currentInstrument];
        Debug.Log(currentInstrument);
    }

    public void NextInstrument()
    {
        // Indices run from 0 to 15, and a step past 15 wraps to 0.
        if (currentInstrument + 1 <= 15)
        {
            // Stepping forward shows the instrument's details without playing it, while the wrap
            // and the backward path show it and play its sound.
            InstrumentInfo(currentInstrument + 1);
        }
        else
        {
            currentInstrument = 0;
            SetInstrument(0);
        }
        Debug.Log(currentInstrument);
    }

    public void PreviousInstrument()
    {
        if (currentInstrument - 1 >= 0)
        {
            SetInstrument(currentInstrument - 1);
        }
        else
        {
            // Stepping back from 0 wraps to 15, shows it and plays its sound.
            currentInstrument = 15;
            SetInstrument(15);
        }

    }
    public void SetInstrument(int instrumentNumber)
    {
        InstrumentInfo(instrumentNumber);
        instrumentAudioSources[instrumentNumber].Play();
    }

    /// <summary>
    /// Also called from InstrumentLongClick with the held instrument's id. Setting
    /// currentInstrument first keeps the press sprites and later Next/Previous steps in line with
    /// the instrument shown.
    /// </summary>
    public void InstrumentInfo(int instrumentNumber)
    {
        currentInstrument = instrumentNumber;

        // Only the first selection after the room is shown hides it and swaps the hint to the
        // second tip.
        if (instrumentRoom.activeSelf)
        {
            instrumentRoom.SetActive(false);
            textHint.text = Language.Get("percussion-library-tip2");
        }

        audioSource.clip = instrumentSounds[instrumentNumber];
        instrumentCurrentSprite.sprite = instrumentSpriteUp[instrumentNumber];
        instrumentCurrentName.text = Language.Get(instrumentNames[instrumentNumber]);
    }
}
