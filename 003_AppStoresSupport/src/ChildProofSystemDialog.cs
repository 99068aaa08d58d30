/*
 * Makes the user tap four symbol buttons in the order of a randomly generated sequence before the
 * confirm callback runs. Setup wires each button to a symbol, generates the sequence and renders
 * it as localized names. Each tap records a symbol and greys the entries already entered. After
 * the fourth tap the dialog either confirms or shakes the sequence red with an error sound so the
 * user can start over.
 */
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChildProofSystemDialog : Dialog
{
	#region Enums
	private enum SymbolType 
	{
		Square,
		Triangle,
		Circle,
		Star
	}
	#endregion

	#region Members
	[SerializeField]
	private TextMeshProUGUI dialogText;
	[SerializeField]
	private TextMeshProUGUI sequenceText;
	[SerializeField]
	private Transform imageFiguresParent;
	[SerializeField]
	private AudioClip errorSoundClip;

	private const int MAX_N_OF_SYMBOL_OCCURRENCES = 2;
	private const int N_GENERATED_SYMBOLS = 4;
	private readonly Color32 wrongColor = new Color32(233,11,41,255);
	private readonly string usedColorString = "#dce3ec";
	private SymbolType[] generatedSymbols = new SymbolType[N_GENERATED_SYMBOLS];
	private SymbolType[] symbolTypes = (SymbolType[]) System.Enum.GetValues(typeof(SymbolType));
	private SymbolType[] userInputSymbols = new SymbolType[N_GENERATED_SYMBOLS];
	private int nInputElements;
	private bool skipEntranceAnimation;
	#endregion

	#region Creation
	public static ChildProofSystemDialog Create(string text, System.Action onConfirm = null, System.Action onCancel = null, bool skipEntranceAnimation = false)
	{
		ChildProofSystemDialog dialog = (ChildProofSystemDialog) create("Dialogs/Child Proof System Dialog", onConfirm, onCancel);
		dialog.skipEntranceAnimation = skipEntranceAnimation;
		dialog.dialogText.text = text;
		dialog.setup();
		return dialog;
	}
    #endregion
    protected override void forwardsAnimationImplementation()
    {
		// Completing the sequence jumps the fade-in straight to its end instead of playing it.
		if (skipEntranceAnimation)
			entranceAnimation.Complete();
        else
			entranceAnimation.Restart();
    }

    #region Helper Methods
    private void setup() 
	{
		initializeButtons();
		initializeRandomSequence();
		buildDialogString();
	}
	
	private void initializeButtons()
	{
		for (int i = 0; i < symbolTypes.Length; i++) 
		{
			SymbolType symbol = symbolTypes[i];
			// Child i of imageFiguresParent must match enum value i; symbol is copied on each
			// iteration so each listener keeps its own value.
			imageFiguresParent.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
				addToSequence(symbol);
			});
		}
	}

	private void initializeRandomSequence() 
	{
		int[] nSymbolOccurrences = new int[symbolTypes.Length];
		bool hasGeneratedIdenticalSymbols = true;

		for (int i = 0; i < N_GENERATED_SYMBOLS; i++) 
		{
			int randomSymbolIndex = Random.Range(0, symbolTypes.Length);
			while (nSymbolOccurrences[randomSymbolIndex] >= MAX_N_OF_SYMBOL_OCCURRENCES){
				randomSymbolIndex = Random.Range(0, symbolTypes.Length);
			}
			
			// The flag stays true only while every pick equals its own position, that is Square,
			// Triangle, Circle, Star in enum order.
			if (hasGeneratedIdenticalSymbols && randomSymbolIndex != i) 
			{
				hasGeneratedIdenticalSymbols = false;
			}
			nSymbolOccurrences[randomSymbolIndex]++;
			generatedSymbols[i] = (SymbolType) randomSymbolIndex;

			// That ordered sequence is rejected: setting i to -1 lets the loop's increment restart
			// generation at position 0.
			if (i == N_GENERATED_SYMBOLS - 1 && hasGeneratedIdenticalSymbols) 
			{
				i = -1;
				nSymbolOccurrences.Fill(0);
			}
		}
	}

	private void buildDialogString(int currentIndex = 0) 
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < generatedSymbols.Length; i++) {
			// With currentIndex 2 and the sequence Star, Circle, Star, Square, the first two names
			// are wrapped in the used color and the last two stay plain, joined by a comma and two
			// spaces.
			if (i < currentIndex) {
				stringBuilder.Append($"<color={usedColorString}>");
			}
			stringBuilder.Append(Language.Get(generatedSymbols[i].ToString().ToLower()));
			stringBuilder.Append(i == generatedSymbols.Length - 1 ? string.Empty : ",  " );

            if (i < currentIndex) {
                stringBuilder.Append("</color>");
            }
		}
		sequenceText.text = stringBuilder.ToString();
	}

	private bool isRightSequence() {
		for (int i = 0; i < N_GENERATED_SYMBOLS; i++) {
			if (userInputSymbols[i] != generatedSymbols[i]) {
				return false;
			}
		}
		return true;
	}

	private void animateWrongSequence()
	{
		SoundsPlayer.PlaySound(errorSoundClip, UserSettings.Active.EffectsVolume, null, 1f, 0f, false, false);
		Color previousColor = sequenceText.color;
		sequenceText.color = wrongColor;
		buildDialogString();
		Transform sequenceTransform = sequenceText.transform;
		sequenceTransform.DOShakePosition(0.5f, 50, 20, 90, false, true).OnComplete(() =>{
			sequenceText.color = previousColor;
			buildDialogString();
		});
	}

	private void addToSequence(SymbolType symbol) 
	{
		userInputSymbols[nInputElements] = symbol;
		nInputElements++;
		// Completing a running shake first fires its OnComplete, which restores the color and
		// rebuilds the plain string; the call below then redraws with the new greyed prefix, so a
		// tap during the shake is not overwritten.
		sequenceText.transform.DOComplete();
		buildDialogString(nInputElements);
		if (nInputElements == N_GENERATED_SYMBOLS) {
			// The counter resets before the check, so after a wrong attempt the next tap starts a
			// fresh entry at position 0.
			nInputElements = 0;
			if (isRightSequence()) {
				OnConfirmButtonClick();
			}
			else {
				animateWrongSequence();
			}
		}
	}
    #endregion
}
