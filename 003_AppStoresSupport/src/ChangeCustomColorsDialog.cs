/*
 * Opens a dialog for picking a custom color for one note. It shows a pooled figure of that note at
 * 0.8 scale and the note's localized name in its current color, then fills a grid with one button
 * per entry of NoteColors.Colors.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChangeCustomColorsDialog : Dialog
{
	[SerializeField]
	private GridLayoutGroup colorsGrid;
	[SerializeField]
	private GameObject colorObjectPrefab;
	[SerializeField]
	private MujiPool mujiPool;
	[SerializeField]
	private TMPro.TextMeshProUGUI noteText;

	#region Creation
	public static ChangeCustomColorsDialog Create(MujiType mujiType, Button buttonPressed, Action onConfirm = null, Action onCancel = null)
	{
		ChangeCustomColorsDialog dialog = (ChangeCustomColorsDialog) create("Dialogs/Change Custom Colors Dialog", onConfirm, onCancel);
		dialog.setUpDialog(mujiType, buttonPressed);
		return dialog;
	}
	
	private void setUpDialog(MujiType mujiType, Button buttonPressed) {
		int mujiIndex = (int) mujiType;
		mujiPool.InitializePool();
		MujiController mujiController = mujiPool.GetFromPool(mujiType, mujiPool.transform);
		Transform mujiTransform = mujiController.transform;
		mujiTransform.SetLocalScaleX(0.8f);
		mujiTransform.SetLocalScaleY(0.8f);

		noteText.text = mujiType.ToLocalizedName(UserSettings.Active.NoteNames);
		noteText.color = UserSettings.Active.NoteColorsPreset.ToColorArray(mujiIndex).Main;

		foreach (NoteColor noteColor in NoteColors.Colors) {
			GameObject colorObject = Instantiate(colorObjectPrefab, colorsGrid.transform);
			Button colorButton = colorObject.GetComponent<Button>();
			colorButton.targetGraphic.color = noteColor.Main;
			colorButton.onClick.AddListener(() => {
				// The button's sibling index is stored as the palette index, which holds only
				// while the grid's children were created in NoteColors.Colors order with nothing
				// else among them.
				UserSettings.Active.CustomNoteColorsIndexes[mujiIndex] = colorButton.transform.GetSiblingIndex();
				// The color is read back through the active preset, so the text and the button
				// that opened the dialog take the picked color only while that preset is Custom.
				Color newColor = UserSettings.Active.NoteColorsPreset.ToColorArray(mujiIndex).Main;
				noteText.color = newColor;
				buttonPressed.targetGraphic.color = newColor;
				mujiController.InitializeMujiSprites();
			});
		}
	}
	#endregion
}
