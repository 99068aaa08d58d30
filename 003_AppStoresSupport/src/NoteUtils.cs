/// <summary>
/// Names of the notes of the scale.
/// </summary>
public static class NoteUtils
{
    private static readonly string[] neoLatinNames = { "Do", "Re", "Mi", "Fa", "Sol", "La", "Si" };

    /// <summary>
    /// The sung name of a tone of the scale, 0 to 6: 0 is "Do" and 6 is "Si".
    /// </summary>
    public static string ToneToNeoLatinName(int tone)
    {
        return neoLatinNames[tone];
    }
}
