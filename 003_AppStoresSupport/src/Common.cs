using System.Collections.Generic;

public static class Common
{
	/// <summary>
	/// Only these notes are available without the full version.
	/// </summary>
	public static readonly HashSet<MujiType> AllowedNotesInDemo = new HashSet<MujiType>{MujiType.Do, MujiType.Re, MujiType.Mi, MujiType.Sol, MujiType.La};
    /// <summary>
    /// Cached once so callers don't allocate a new array on every Enum.GetValues call. None is left
    /// out, so these are the eight Mujis.
    /// </summary>
    public static readonly MujiType[] MujiTypes = System.Array.FindAll((MujiType[])System.Enum.GetValues(typeof(MujiType)), type => type != MujiType.None);
}
