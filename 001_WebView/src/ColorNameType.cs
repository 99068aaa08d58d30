/// <summary>
/// The named colours a chord can be drawn in; ChordBuildingColors.GetBuildingColors expands each
/// into its set of colours. Locked_Chord is the look of a locked chord.
/// </summary>
public enum ColorNameType
{
	White,
	Yellow_Light,
	Yellow,
	Yellow_Toasted,
	Orange,
	Orange_Light,
	Red,
	Red_Dark,
	Pink,
	Purple_Light,
	Purple,
	Purple_Dark,
	Green_Light,
	Green,
	Green_Swamp,
	Blue_Light,
	Blue,
	Blue_Dark,
	Brown_Honey,
	Brown,
	Brown_Dark,
	Grey,
	Grey_Light,
	Grey_Medium,
	Grey_Dark,
	Black,
	Locked_Chord
}
