/*
 * Maps a note colors preset to its display name and to the color set of one note; any preset
 * outside the four known cases throws.
 */
using UnityEngine;

public static class ColorsOptionsExtensions {
	#region Extensions
	public static string ToLocalizedName(this NoteColorsPreset noteColorsPreset) {
		switch (noteColorsPreset) {
			case NoteColorsPreset.Cyrolia: return "Cyrolia";
			case NoteColorsPreset.Lanvelio: return "Lanvelio";
			case NoteColorsPreset.LanvelioPlastic: return "Lanvelio 2";
			case NoteColorsPreset.Custom: return Language.Get("note-colors-preset-custom");
			default: throw new System.Exception($"Unknown {noteColorsPreset.GetType()} {noteColorsPreset}");
		}
	}

	/// <summary>
	/// Returns a single NoteColor; for the fixed presets noteIndex must be 0 to 7, since each
	/// preset array holds eight entries.
	/// </summary>
	public static NoteColor ToColorArray(this NoteColorsPreset noteColorsPreset, int noteIndex) {
		switch (noteColorsPreset) {
			case NoteColorsPreset.Cyrolia: return NoteColors.CyroliaPresetNoteColors[noteIndex];
			case NoteColorsPreset.Lanvelio: return NoteColors.LanvelioPresetNoteColors[noteIndex];
			case NoteColorsPreset.LanvelioPlastic: return NoteColors.LanvelioPlasticPresetNoteColors[noteIndex];
			// Custom goes through the user's stored palette index for this note; for example,
			// index 3 stored for note 0 returns Colors[3].
			case NoteColorsPreset.Custom: return NoteColors.Colors[UserSettings.Active.CustomNoteColorsIndexes[noteIndex]];
			default: throw new System.Exception($"Unknown {noteColorsPreset.GetType()} {noteColorsPreset}");
		}
	}
	#endregion
}
