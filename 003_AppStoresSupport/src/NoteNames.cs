global using NoteNamesType = NoteNames;

/// <summary>
/// The order sets the int values, so reordering changes stored choices. The parents area steps
/// through the values in this order (H, C, D, Do), and each letter system sits two places before the
/// sung one it pairs with.
/// </summary>
public enum NoteNames
{
    CDEFGAH,
    CDEFGAB,
    DoReMiFaSolLaSi,
    DoReMiFaSolLaTi
}
