/// <summary>
/// The note colour presets; Custom uses the colours the user picked. The order sets the int values,
/// which the colour screen steps through.
/// </summary>
public enum NoteColorsPreset
{
    Cyrolia,
    Lanvelio,
    LanvelioPlastic,
    Custom
}
