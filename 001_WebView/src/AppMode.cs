using SubtitleReader;
using UnityEngine;

/// <summary>
/// Set from outside; when true, startup goes straight to the "JP Splash" scene.
/// </summary>
public static class AppMode
{
	public static bool isZalnoRixVersion;
}
