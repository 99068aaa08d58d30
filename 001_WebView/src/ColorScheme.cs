/// <summary>
/// The note colour schemes a user can pick; ChordBuildingColors maps each step to a colour under
/// each of them.
/// </summary>
public enum ColorScheme
{
	Classplash,
	Boomwhackers,
	Custom,
	Colorblind
}
