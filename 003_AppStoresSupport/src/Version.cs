/// <summary>
/// Holds the current build number and formats such numbers, so AsString reads v1.00.03.
/// </summary>
public static class Version {
	public const int AsInt = 10003;
	public static string AsString => $"v{GetVersionAsString(AsInt)}";
	
	public static string GetVersionAsString(int version) {
		// 10003 is decoded to 1.00.03
		return $"{version / 10000}.{(version / 100) % 100:00}.{version % 100:00}";
	}
}
