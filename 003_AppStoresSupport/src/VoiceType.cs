/// <summary>
/// Who sings the notes: note names, Mama, Papa, or a glockenspiel with no words.
/// </summary>
public enum VoiceType
{
    Notes,
    Mama,
    Papa,
    Glockenspiel
}
