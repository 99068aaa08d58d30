/// <summary>
/// The order sets the int values, so reordering changes stored choices.
/// </summary>
public enum NoteNames
{
    CDEFGAB,
    CDEFGAH,
    DoReMiFaSolLaSi,
    DoReMiFaSolLaTi
}
