/// <summary>
/// The seven note letters, C = 0 to B = 6 (the chord code counts on that order); None marks no
/// step, for example no bass note.
/// </summary>
public enum StepType
{
	C = 0,
	D = 1,
	E = 2,
	F = 3,
	G = 4,
	A = 5,
	B = 6,
	None
}
