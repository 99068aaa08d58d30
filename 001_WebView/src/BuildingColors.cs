using UnityEngine;

/// <summary>
/// The colours used to draw one chord: lines, shine, shadows, fill, and the text colour picked to
/// contrast with the fill.
/// </summary>
public class BuildingColors
{
	public Color Chord1LinesColor;
	public Color Chord2LinesColor;
	public Color Chord3ShineColor;
	public Color Chord4ShadowColor;
	public Color Chord5ShadowColor;
	public Color Chord6ColoursColor;
	public Color Chord7TextColor;
}
