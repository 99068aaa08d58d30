/*
 * Turns a degree type into the word written before a degree number: "add", "no", or nothing for a
 * changed degree.
 */
using System;

public static class ChordDegreeTypeExtensions
{
	public static string ToReadableString(this ChordDegreeType degreeType)
	{
		switch (degreeType)
		{
			case ChordDegreeType.Add: return "add";
			case ChordDegreeType.Remove: return "no";
			case ChordDegreeType.Change: return "";
			default:
				throw new Exception("Unknown " + degreeType.GetType() + " " + degreeType);
		}
	}
}
