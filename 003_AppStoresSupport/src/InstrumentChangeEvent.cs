/// <summary>
/// Event payload holding a single Instrument value.
/// </summary>
public class InstrumentChangeEvent 
{
	public Instrument Value;
}
