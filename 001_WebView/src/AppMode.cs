using UnityEngine;
/// <summary>
/// Set from outside; when true, startup goes straight to the "JP Splash" scene.
/// </summary>
public static class AppMode
{
	public static bool isZalnoRixVersion;

	/// <summary>
	/// The same edition under its partner's name (JPiK); it has no flag of its own.
	/// </summary>
	public static bool isJPiKVersion => isZalnoRixVersion;
}
