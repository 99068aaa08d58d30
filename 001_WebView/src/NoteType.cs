/// <summary>
/// The twelve pitch classes, C = 0 to B = 11, so a semitone casts straight to its note.
/// </summary>
public enum NoteType
{
	C = 0,
	CSharp = 1,
	D = 2,
	DSharp = 3,
	E = 4,
	F = 5,
	FSharp = 6,
	G = 7,
	GSharp = 8,
	A = 9,
	ASharp = 10,
	B = 11
}
