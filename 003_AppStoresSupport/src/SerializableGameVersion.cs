/// <summary>
/// Wraps a version number as an int in the public Value field.
/// </summary>
public class SerializableGameVersion {
	public int Value;
}
