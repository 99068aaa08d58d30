/// <summary>
/// The open-string pitch classes of a stringed instrument (C = 0), lowest-sounding string first.
/// </summary>
public class Tuning
{
	public int[] Semitones;

	private Tuning(params int[] semitones)
	{
		Semitones = semitones;
	}

	/// <summary>
	/// Guitar in standard tuning: E A D G B E.
	/// </summary>
	public static Tuning GuitarStandardE()
	{
		return new Tuning(4, 9, 2, 7, 11, 4);
	}
}
