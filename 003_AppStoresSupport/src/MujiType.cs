/// <summary>
/// The Mujis, one per note of the scale and the octave Do. The order sets the int values: Do..Si
/// are 0..6 and Do2 is 7, which pools, colour presets and toggles index by; None comes last.
/// </summary>
public enum MujiType
{
    Do,
    Re,
    Mi,
    Fa,
    Sol,
    La,
    Si,
    Do2,
    None
}
