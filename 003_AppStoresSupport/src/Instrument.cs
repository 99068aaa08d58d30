/// <summary>
/// Lists the five percussion instruments that can be selected.
/// </summary>
public enum Instrument
{
    Claves,
    Drum,
    Handclaps,
    Maracas,
    Tambourine
}
