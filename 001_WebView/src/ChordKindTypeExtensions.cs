/*
 * Maps chord kinds to four separate forms. These are the semitone gaps of the four plain triads,
 * the kind names written to XML, a short chord-symbol suffix, and a twelve-bit pitch-class mask.
 * The methods don't call each other: each is a standalone switch that throws on any kind it
 * doesn't list. Their lists differ, so a kind accepted by one method can still throw in another.
 * GetInterval knows only four kinds, and ToXmlKindString has no case for kinds such as
 * AugmentedMajor7, Seventh7Flat5 or DominantMinor9.
 */
using System;

public static class ChordKindTypeExtensions
{
	/// <summary>
	/// Each array holds the semitone gaps between successive chord tones, starting at the root.
	/// Major 4 then 3 stacks to 0, 4, 7 above the root, which is C, E, G from C.
	/// </summary>
	private static readonly int[] MajorIntervals = new int[] {4, 3};
	private static readonly int[] MinorIntervals = new int[] {3, 4};
	/// <summary>
	/// Augmented 4, 4 stacks to 0, 4, 8, and diminished 3, 3 stacks to 0, 3, 6.
	/// </summary>
	private static readonly int[] AugmentedIntervals = new int[] {4, 4};
	private static readonly int[] DiminishedIntervals = new int[] {3, 3};


	/// <summary>
	/// Returns the shared static array itself, so a caller that writes into the result changes it
	/// for every later call. The readonly modifier protects only the field reference. Any kind
	/// other than the four triads throws.
	/// </summary>
	public static int[] GetInterval(this ChordKindType chordQuality)
	{
		switch (chordQuality)
		{
			case ChordKindType.Major:
				return MajorIntervals;
			case ChordKindType.Minor:
				return MinorIntervals;
			case ChordKindType.Augmented:
				return AugmentedIntervals;
			case ChordKindType.Diminished:
				return DiminishedIntervals;
			default:
				throw new Exception("Unknown " + chordQuality.GetType() + " " + chordQuality);
		}
	}

	/// <summary>
	/// Covers fewer kinds than ToReadableString. Kinds such as AugmentedMajor7, Seventh7Flat5,
	/// DominantMinor9 and the ninth forms of the diminished and half-diminished chords fall to the
	/// throwing default.
	/// </summary>
	public static string ToXmlKindString(this ChordKindType chordQuality)
	{
		switch (chordQuality)
		{
			case ChordKindType.Major: return "major";
			case ChordKindType.Minor: return "minor";
			case ChordKindType.Augmented: return "augmented";
			case ChordKindType.Diminished: return "diminished";
			case ChordKindType.Major6: return "major-sixth";
			case ChordKindType.Minor6: return "minor-sixth";
			case ChordKindType.Suspended2: return "suspended-second";
			case ChordKindType.Suspended4: return "suspended-fourth";
			case ChordKindType.Dominant7: return "dominant";
			case ChordKindType.Major7: return "major-seventh";
			case ChordKindType.Minor7: return "minor-seventh";
			case ChordKindType.Diminished7: return "diminished-seventh";
			case ChordKindType.Augmented7: return "augmented-seventh";
			case ChordKindType.HalfDiminished: return "half-diminished";
			case ChordKindType.MinorMajor7: return "major-minor";
			case ChordKindType.Dominant9: return "dominant-ninth";
			case ChordKindType.Major9: return "major-ninth";
			case ChordKindType.Minor9: return "minor-ninth";
			case ChordKindType.Eleventh11: return "dominant-11th";
			case ChordKindType.Major11: return "major-11th";
			case ChordKindType.Minor11: return "minor-11th";
			case ChordKindType.Thirteenth13: return "dominant-13th";
			case ChordKindType.Major13: return "major-13th";
			case ChordKindType.Minor13: return "minor-13th";
			case ChordKindType.Power: return "power";
			default:
				throw new Exception("Unknown " + chordQuality.GetType() + " " + chordQuality);
		}
	}

	/// <summary>
	/// Gives the suffix written after the root name. Major is empty, so a plain major chord is just
	/// its root letter. "M" marks a major seventh over the triad, "m" a minor triad, and bare
	/// numbers a dominant stack, so Dominant9 prints "9" and Major9 prints "M9".
	/// </summary>
	public static string ToReadableString(this ChordKindType chordQuality)
	{
		switch (chordQuality)
		{
			case ChordKindType.Major: return "";
			case ChordKindType.Minor: return "m";
			case ChordKindType.Augmented: return "aug";
			case ChordKindType.Diminished: return "dim";
			case ChordKindType.Major6: return "M6";
			case ChordKindType.Minor6: return "m6";
			case ChordKindType.Suspended2: return "sus2";
			case ChordKindType.Suspended4: return "sus4";
			case ChordKindType.Dominant7: return "7";
			case ChordKindType.Major7: return "M7";
			case ChordKindType.MinorMajor7: return "mM7";
			case ChordKindType.Minor7: return "m7";
			case ChordKindType.AugmentedMajor7: return "augM7";
			case ChordKindType.Augmented7: return "aug7";
			// The plain half-diminished chord carries an explicit 7 here, while its extended forms
			// use their own number, such as "ø9" or "ø11".
			case ChordKindType.HalfDiminished: return "ø7";
			case ChordKindType.Diminished7: return "dim7";
			case ChordKindType.Seventh7Flat5: return "7b5";
			case ChordKindType.Dominant9: return "9";
			case ChordKindType.Major9: return "M9";
			case ChordKindType.DominantMinor9: return "7b9";
			case ChordKindType.MinorMajor9: return "mM9";
			case ChordKindType.Minor9: return "m9";
			case ChordKindType.AugmentedMajor9: return "augM9";
			case ChordKindType.Augmented9: return "aug9";
			case ChordKindType.HalfDiminished9: return "ø9";
			case ChordKindType.HalfDiminishedMinor9: return "øb9";
			case ChordKindType.Diminished9: return "dim9";
			case ChordKindType.DiminishedMinor9: return "dimb9";
			case ChordKindType.Eleventh11: return "11";
			case ChordKindType.Major11: return "M11";
			case ChordKindType.MinorMajor11: return "mM11";
			case ChordKindType.Minor11: return "m11";
			case ChordKindType.AugmentedMajor11: return "augM11";
			case ChordKindType.Augmented11: return "aug11";
			case ChordKindType.HalfDiminished11: return "ø11";
			case ChordKindType.Diminished11: return "dim11";
			case ChordKindType.Thirteenth13: return "13";
			case ChordKindType.Major13: return "M13";
			case ChordKindType.MinorMajor13: return "mM13";
			case ChordKindType.Minor13: return "m13";
			case ChordKindType.AugmentedMajor13: return "augM13";
			case ChordKindType.Augmented13: return "aug13";
			case ChordKindType.HalfDiminished13: return "ø13";
			// A power chord prints as "5" because it holds only root and fifth, as its mask in
			// ToBits shows.
			case ChordKindType.Power: return "5";
			default:
				throw new Exception("Unknown " + chordQuality.GetType() + " " + chordQuality);
		}
	}

	// Returns an integer representation of which semitones the chord contains
	// A semitone has a value equal to (1 << semitone)
	// The root is counted as a unison, and 9ths are transformed into 2nds.
	public static int ToBits(this ChordKindType chordQuality)
	{
		// Every tone is folded into one octave, so only bits 0 to 11 are used. An 11th lands on
		// bit 5 (the fourth) and a 13th on bit 9 (the sixth). Kinds are listed in the same order
		// as ToReadableString, though Augmented13 and AugmentedMajor13 swap places.
		switch (chordQuality)
		{
			// Worked value: 1 + 16 + 128 = 145, meaning root, major third and perfect fifth.
			case ChordKindType.Major: return (1 << 0) | (1 << 4) | (1 << 7);
			case ChordKindType.Minor: return (1 << 0) | (1 << 3) | (1 << 7);
			case ChordKindType.Augmented: return (1 << 0) | (1 << 4) | (1 << 8);
			case ChordKindType.Diminished: return (1 << 0) | (1 << 3) | (1 << 6);
			case ChordKindType.Major6: return (1 << 0) | (1 << 4) | (1 << 7) | (1 << 9);
			case ChordKindType.Minor6: return (1 << 0) | (1 << 3) | (1 << 7) | (1 << 9);
			case ChordKindType.Suspended2: return (1 << 0) | (1 << 2) | (1 << 7);
			case ChordKindType.Suspended4: return (1 << 0) | (1 << 5) | (1 << 7);
			// A dominant seventh adds bit 10 to the major triad: 145 + 1024 = 1169.
			case ChordKindType.Dominant7: return (1 << 0) | (1 << 4) | (1 << 7) | (1 << 10);
			case ChordKindType.Major7: return (1 << 0) | (1 << 4) | (1 << 7) | (1 << 11);
			case ChordKindType.MinorMajor7: return (1 << 0) | (1 << 3) | (1 << 7) | (1 << 11);
			case ChordKindType.Minor7: return (1 << 0) | (1 << 3) | (1 << 7) | (1 << 10);
			case ChordKindType.AugmentedMajor7: return (1 << 0) | (1 << 4) | (1 << 8) | (1 << 11);
			case ChordKindType.Augmented7: return (1 << 0) | (1 << 4) | (1 << 8) | (1 << 10);
			case ChordKindType.HalfDiminished: return (1 << 0) | (1 << 3) | (1 << 6) | (1 << 10);
			// The diminished seventh sits on bit 9, the same bit as a sixth. Diminished7 (0, 3, 6,
			// 9) therefore differs from Minor6 (0, 3, 7, 9) only in the fifth.
			case ChordKindType.Diminished7: return (1 << 0) | (1 << 3) | (1 << 6) | (1 << 9);
			case ChordKindType.Seventh7Flat5: return (1 << 0) | (1 << 4) | (1 << 6) | (1 << 10);
			case ChordKindType.Dominant9: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 7) | (1 << 10);
			case ChordKindType.Major9: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 7) | (1 << 11);
			// The flat ninth folds to bit 1, just above the root, where a natural ninth folds to
			// bit 2.
			case ChordKindType.DominantMinor9: return (1 << 0) | (1 << 1) | (1 << 4) | (1 << 7) | (1 << 10);
			case ChordKindType.MinorMajor9: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 7) | (1 << 11);
			case ChordKindType.Minor9: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 7) | (1 << 10);
			case ChordKindType.AugmentedMajor9: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 8) | (1 << 11);
			case ChordKindType.Augmented9: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 8) | (1 << 10);
			case ChordKindType.HalfDiminished9: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 6) | (1 << 10);
			case ChordKindType.HalfDiminishedMinor9: return (1 << 0) | (1 << 1) | (1 << 3) | (1 << 6) | (1 << 10);
			case ChordKindType.Diminished9: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 6) | (1 << 9);
			case ChordKindType.DiminishedMinor9: return (1 << 0) | (1 << 1) | (1 << 3) | (1 << 6) | (1 << 9);
			// The dominant 11th keeps both the major third (bit 4) and the 11th folded onto bit 5,
			// so two adjacent bits are set.
			case ChordKindType.Eleventh11: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 7) | (1 << 10);
			case ChordKindType.Major11: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 7) | (1 << 11);
			case ChordKindType.MinorMajor11: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 5) | (1 << 7) | (1 << 11);
			case ChordKindType.Minor11: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 5) | (1 << 7) | (1 << 10);
			case ChordKindType.AugmentedMajor11:
				return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 8) | (1 << 11);
			case ChordKindType.Augmented11: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 8) | (1 << 10);
			case ChordKindType.HalfDiminished11: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 5) | (1 << 6) | (1 << 10);
			case ChordKindType.Diminished11: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 5) | (1 << 6) | (1 << 9);
			// The 13th folds to bit 9 and sits beside the flat seventh on bit 10. The mask also
			// carries the folded ninth (bit 2) and 11th (bit 5).
			case ChordKindType.Thirteenth13: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 7) | (1 << 9) | (1 << 10);
			case ChordKindType.Major13: return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 7) | (1 << 9) | (1 << 11);
			case ChordKindType.MinorMajor13: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 5) | (1 << 7) | (1 << 9) | (1 << 11);
			case ChordKindType.Minor13: return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 5) | (1 << 7) | (1 << 9) | (1 << 10);
			case ChordKindType.Augmented13:
				return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 8) | (1 << 9) | (1 << 10);
			case ChordKindType.AugmentedMajor13:
				return (1 << 0) | (1 << 2) | (1 << 4) | (1 << 5) | (1 << 8) | (1 << 9) | (1 << 11);
			case ChordKindType.HalfDiminished13:
				return (1 << 0) | (1 << 2) | (1 << 3) | (1 << 5) | (1 << 6) | (1 << 9) | (1 << 10);
			// Only root and fifth: 1 + 128 = 129.
			case ChordKindType.Power: return (1 << 0) | (1 << 7);
			default:
				throw new Exception("Unknown " + chordQuality.GetType() + " " + chordQuality);
		}
	}
}
