/// <summary>
/// How far the current press has got: no press, pressed, or held for a long press.
/// </summary>
public enum PointerPhase
{
    None,
    Down,
    Long
}
