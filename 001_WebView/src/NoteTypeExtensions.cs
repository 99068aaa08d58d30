/*
 * Names each of the twelve listed note types, spelling every black key only as a sharp, so C#
 * rather than Db; any other value throws.
 */
using System;

public static class NoteTypeExtensions
{
	public static string ToName(this NoteType noteType)
	{
		switch (noteType)
		{
			case NoteType.C: return "C";
			case NoteType.CSharp: return "C#";
			case NoteType.D: return "D";
			case NoteType.DSharp: return "D#";
			case NoteType.E: return "E";
			case NoteType.F: return "F";
			case NoteType.FSharp: return "F#";
			case NoteType.G: return "G";
			case NoteType.GSharp: return "G#";
			case NoteType.A: return "A";
			case NoteType.ASharp: return "A#";
			case NoteType.B: return "B";
			default:
				throw new Exception("Unknown " + noteType.GetType() + " " + noteType);
		}
	}
}
