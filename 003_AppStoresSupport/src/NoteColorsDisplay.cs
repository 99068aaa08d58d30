/*
 * Builds a row of buttons, one per note type, for the note color settings, and lets the user step
 * through the color presets with previous and next buttons. Each button shows its note's color
 * under the active preset plus an outline sprite, or a lock when the demo version does not allow
 * that note. Buttons are interactive only under the Custom preset, where pressing one opens a
 * dialog to change that note's colors. The row is rebuilt when the full game is unlocked, and the
 * preset label is refreshed when the language changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NoteColorsDisplay : MonoBehaviour {
    [SerializeField]
    private Button noteColorObjectPrefab;
    [SerializeField]
    private Sprite lockSprite;

    /// <summary>
    /// Button heights shrink linearly from the first note's height to the last note's height;
    /// lockSize is the height given to the lock icon.
    /// </summary>
    private const float startingNoteColorButtonHeight = 340f;
    private const float endingNoteColorButtonHeight = 200f;
    private const float lockSize = 100f;

    [Space]
    [SerializeField]
    private Transform noteColorsParent;
    [SerializeField]
    private TextMeshProUGUI noteColorsValue;

    [SerializeField]
    private Button previousPresetButton;
    [SerializeField]
    private Button nextPresetButton;

    private Button[] noteColorsButtonArray;

    /// <summary>
    /// Number of NoteColorsPreset values, used to wrap around when stepping through presets.
    /// </summary>
    int nNoteColorsPresets;

    private void Awake() {
        nNoteColorsPresets = System.Enum.GetValues(typeof(NoteColorsPreset)).Length;

        Events.AddListener<LanguageChangeEvent>(onLanguageChanged);
        Events.AddListener<FullGameUnlockEvent>(onFullGameUnlocked);
    }

    private void OnDestroy()
    {
        // Removes the listeners added in Awake, so events no longer reach a destroyed object.
        Events.RemoveListener<LanguageChangeEvent>(onLanguageChanged);
        Events.RemoveListener<FullGameUnlockEvent>(onFullGameUnlocked);
    }

    void Start() {
        setup();
    }

    void setup() {
        instantiateNoteColorButtons();

        setNoteColorsValueTextAndColors();

        previousPresetButton.onClick.AddListener(() => {
            UserSettings.Active.NoteColorsPreset = getNextEnumValue(UserSettings.Active.NoteColorsPreset, -1);
            setNoteColorsValueTextAndColors();
        });

        nextPresetButton.onClick.AddListener(() => {
            UserSettings.Active.NoteColorsPreset = getNextEnumValue(UserSettings.Active.NoteColorsPreset, 1);
            setNoteColorsValueTextAndColors();
        });
    }

    private void onLanguageChanged(LanguageChangeEvent ev)
    {
        setNoteColorsValueText();
    }

    void onFullGameUnlocked(FullGameUnlockEvent ev)
    {
        instantiateNoteColorButtons();
        setNoteColorsValueTextAndColors();
    }

    void instantiateNoteColorButtons() {
        // Existing buttons are cleared first, because this method runs again when the full game is
        // unlocked.
        noteColorsParent.DestroyAllChildren();
        int nMujiTypes = Common.MujiTypes.Length;
        noteColorsButtonArray = new Button[nMujiTypes];

        float currentHeight = startingNoteColorButtonHeight;
        // With 8 types, for example, the step is -(340 - 200) / 7 = -20, so the heights run 340,
        // 320, ... down to 200 for the last button.
        float heightDifference = -(startingNoteColorButtonHeight - endingNoteColorButtonHeight) / (nMujiTypes - 1);

        bool isDemoMode = !Userdata.HasFullVersion();

        for (int i = 0; i < nMujiTypes; i++) {
            bool isLocked = isDemoMode && !Common.AllowedNotesInDemo.Contains((MujiType)i);

            // Taking the index modulo the count minus one wraps the last index back to tone 0;
            // with 8 types, index 7 gets the same name as index 0.
            string noteName = NoteUtils.ToneToNeoLatinName(i % (nMujiTypes - 1));

            Button noteColorButton = Instantiate(noteColorObjectPrefab);
            noteColorButton.name = noteName;
            noteColorButton.transform.SetParent(noteColorsParent, false);
            noteColorButton.GetComponent<LayoutElement>().preferredHeight = currentHeight;

            currentHeight += heightDifference;

            // The first child holds the outline image. Locked notes get the lock sprite instead,
            // with the image height set to lockSize and its width kept.
            Image noteOutlineGraphic = noteColorButton.transform.GetChild(0).GetComponent<Image>();
            if (!isLocked) {
                noteOutlineGraphic.sprite = Resources.Load<Sprite>(string.Format("Sprites/Muji Outlines/{0} Outline", noteName));
            } else {
                Vector2 lockSizeDelta = noteOutlineGraphic.rectTransform.sizeDelta;
                lockSizeDelta.y = lockSize;
                noteOutlineGraphic.rectTransform.sizeDelta = lockSizeDelta;
                noteOutlineGraphic.sprite = lockSprite;
            }

            if (!isLocked) {
                noteColorButton.onClick.AddListener(() => {
                    // The back button's current action is saved before the dialog replaces it. The
                    // dialog's closing callback then restores that action, or hides the button if
                    // there was none.
                    System.Action backupCallback = AnchoringPanelController.GetBackButtonCallback();

                    // The note type is read from the button's position among its siblings at the
                    // time of the click.
                    var changeCustomColorsDialog = ChangeCustomColorsDialog.Create((MujiType)noteColorButton.transform.GetSiblingIndex(), noteColorButton, null, () => {
                        if (backupCallback != null) {
                            AnchoringPanelController.ShowBackButton(backupCallback);
                        } else {
                            AnchoringPanelController.HideBackButton();
                        }
                    });

                    AnchoringPanelController.ShowBackButton(changeCustomColorsDialog.OnCancelButtonClick);
                });
            } else {
                noteColorButton.onClick.AddListener(() => {
                    InformationDialog.Create(Language.Get("note-locked-in-trial"), null, null, true, false);
                });
            }

            noteColorsButtonArray[i] = noteColorButton;
        }
    }

    void setNoteColorsValueTextAndColors() {
        setNoteColorsValueText();
        setNoteColorsButtonsColor();
    }

    void setNoteColorsValueText() {
        noteColorsValue.text = UserSettings.Active.NoteColorsPreset.ToLocalizedName();
    }

    void setNoteColorsButtonsColor() {
        bool isDemoMode = !Userdata.HasFullVersion();

        for (int i = 0; i < noteColorsButtonArray.Length; i++) {
            bool isLocked = isDemoMode && !Common.AllowedNotesInDemo.Contains((MujiType)i);

            Button noteColorButton = noteColorsButtonArray[i];
            if (!isLocked) {
                // Unlocked buttons take note i's main color from the active preset; locked ones
                // are drawn black at alpha 10/255.
                noteColorButton.targetGraphic.color = UserSettings.Active.NoteColorsPreset.ToColorArray(i).Main;
            } else {
                noteColorButton.targetGraphic.color = Color.black;
                noteColorButton.targetGraphic.SetAlpha(10f / 255);
            }

            // Under every preset except Custom, buttons are non-interactive and their scale effect
            // is off, so only custom colors can be edited.
            bool isCustomMode = UserSettings.Active.NoteColorsPreset == NoteColorsPreset.Custom;
            noteColorButton.GetComponent<ButtonScale>().enabled = isCustomMode;
            noteColorButton.interactable = isCustomMode;
        }
    }

    NoteColorsPreset getNextEnumValue(NoteColorsPreset value, int inc = 1) {
        // Adding the preset count before the modulo keeps the result non-negative when stepping
        // back: with 5 presets, going back from 0 gives (0 - 1 + 5) % 5 = 4, the last preset.
        return (NoteColorsPreset)(((int)value + inc + nNoteColorsPresets) % nNoteColorsPresets);
    }
}
