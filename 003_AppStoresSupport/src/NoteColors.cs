/*
 * Defines a fixed palette of ten note colors, each with a main tint, a secondary tint and three
 * complementary tints, plus three eight-note presets that pick from that palette by index.
 * ToColorArray resolves fixed presets through these arrays and the custom preset through Colors
 * directly, so a palette index is what the user's custom choices store.
 */
using UnityEngine;

public class NoteColor {
	public readonly Color Main;
	public readonly Color Secondary;
	public readonly Color[] Complementary;

	public NoteColor(Color main, Color secondary, Color[] complementary) {
		Main = main;
		Secondary = secondary;
		Complementary = complementary;
	}
}

public class NoteColors {
	#region Colors
	/// <summary>
	/// Order matters: custom choices and GetColorIndex results are positions in this array, and the
	/// custom colors dialog creates its buttons in this order.
	/// </summary>
	public readonly static NoteColor[] Colors = new NoteColor[] {
		new NoteColor(
			getColor(233, 11, 41),
			getColor(171, 26, 45), 
			new Color[] { getColor(208,245,133), getColor(51,175,110), getColor(169,221,62) }),
		new NoteColor(
			getColor(126,187,2),
			getColor(0,131,62), 
			new Color[] { getColor(255,172,184), getColor(252,57,85), getColor(212,86,103) }),
        new NoteColor(
			getColor(255, 222, 0),
			getColor(254, 163, 11), 
			new Color[] { getColor(227,196,239), getColor(192,120,202), getColor(203,161,220) }), 
        new NoteColor(
			getColor(0, 130, 202),
			getColor(0, 74, 135), 
			new Color[] { getColor(251, 223, 80), getColor(255, 185, 69), getColor(253, 150, 44) }), 
        new NoteColor(
			getColor(255, 163, 11),
			getColor(253, 130, 6), 
			new Color[] { getColor(103,198,252), getColor(125,235,239), getColor(78,149,207) }), 
        new NoteColor(
			getColor(220, 227, 236),
			getColor(186, 186, 186), 
			new Color[] { getColor(194,159,105), getColor(206,112,79), getColor(242,188,141) }), 
        new NoteColor(
			getColor(145, 72, 154),
			getColor(203, 161, 219),
			new Color[] { getColor(254, 231, 180), getColor(254, 240, 83), getColor(251, 198, 80) } ), 
        new NoteColor(
			getColor(0, 178, 219),
			getColor(2, 124, 253),
			new Color[] { getColor(250, 223, 79), getColor(255, 211, 146), getColor(255, 242, 189) }), 
        new NoteColor(
			getColor(170, 96, 46),
			getColor(124, 69, 30),
			new Color[] { getColor(254, 230, 212), getColor(253, 198, 142), getColor(248, 215, 183) }), 
        new NoteColor(
			getColor(235, 107, 130),
			getColor(245, 188, 214),
			new Color[] { getColor(171, 208, 66), getColor(187, 218, 129), getColor(224, 224, 134) })
    };

	/// <summary>
	/// Each preset holds references to Colors entries, one per note; Cyrolia uses Colors[0] for
	/// both its first and last note.
	/// </summary>
	public readonly static NoteColor[] CyroliaPresetNoteColors = new NoteColor[] {
		Colors[0], Colors[1], Colors[2], Colors[3], Colors[4], Colors[5], Colors[6], Colors[0]
    }; 
	public readonly static NoteColor[] LanvelioPresetNoteColors = new NoteColor[] {
		Colors[0], Colors[4], Colors[2], Colors[1], Colors[7], Colors[3], Colors[8], Colors[0]
    };
	public readonly static NoteColor[] LanvelioPlasticPresetNoteColors = new NoteColor[] {
		Colors[3], Colors[2], Colors[0], Colors[1], Colors[6], Colors[4], Colors[9], Colors[7]
    };
	#endregion

	// Returns the index of a specific base color.
	// Useful when implementing a specific color pallete, where we need to know the index of the original note.
	public static int GetColorIndex(Color color) 
	{
		// Compares only Main and returns the first match, so a color taken from a preset maps back
		// to its palette position, for example Lanvelio's second note gives 4; the result is -1
		// when nothing matches.
		for (int iNoteColor = 0; iNoteColor < Colors.Length; iNoteColor++) 
			if (Colors[iNoteColor].Main == color) 
				return iNoteColor;
		return -1;
	}

	#region Helper Methods
	private static Color getColor(int r, int g, int b) 
	{
		// Converts 0 to 255 channels to Unity's 0 to 1 range with alpha 1; for example, 51 becomes
		// 0.2.
		return new Color(r / 255f, g / 255f, b / 255f);
	}
	#endregion
}
