/*
 * Enumerates the ways a chord's pitch classes fit on a fretted instrument and chooses one.
 * FindChordLayouts turns the chord into a 12-bit mask and searches depth-first over strings in
 * index order, with FindNext yielding the next string and fret whose note is in the chord. One
 * working ChordLayout is mutated during the search and copied whenever the placed notes cover the
 * whole mask. FindChordLayout passes the results to ChordLayoutFilterer, while
 * FindSingleNoteLayout picks from them directly.
 */
using System.Collections.Generic;

public static class ChordLayoutCreator
{
    /// <summary>
    /// The limit is inclusive, so frets 0 to 6 are scanned on each string.
    /// </summary>
    public const int MaxFretForChordLayout = 6;

	/// <summary>
	/// Tunings are semitone mappings to a single octave
	/// </summary>
	public static List<ChordLayout> FindChordLayouts(Tuning tuning, Chord chord)
	{
		List<ChordLayout> result = new List<ChordLayout>();

		var nStrings = tuning.Semitones.Length;

        //early bail if the chord can't possibly fit on the instrument
        int bits = chord.CalculateBits();
        // Each string sounds one note, so a mask with more set bits than strings cannot be covered
        // and yields an empty list. For example, mask 145 (bits 0,4,7) counts 3.
        int cbits = 0;
        int remaining = bits;
        while (remaining > 0)
        {
            if ((remaining & 0x1) != 0)
                cbits++;
            remaining >>= 1;
        }
        if (cbits > nStrings)
            return result;

		ChordLayout currentLayout = new ChordLayout(tuning.Semitones.Length);

		FindAllChordLayouts(result, currentLayout, tuning, new FretIndex(0,0), bits, 0);

		return result;
	}

    /// <summary>
    /// Finds all possible layouts for each chord
    /// </summary>
    private static void FindAllChordLayouts(List<ChordLayout> layouts, ChordLayout currentLayout, Tuning tuning, FretIndex startFretIndex, int bits, int usedBits)
    {
        // usedBits holds the pitch classes already placed on lower strings; if no chord tone is
        // reachable from startFretIndex, this branch ends.
        FretIndex fretIndex = FindNext(bits, tuning, startFretIndex);
        if (fretIndex.IsInvalid())
            return;

        var maxStringIndex = tuning.Semitones.Length - 1;
        do
        {
			// A tuning entry is the open pitch class, so open 4 at fret 3 sounds (4 + 3) % 12 = 7.
			var semitone = (tuning.Semitones[fretIndex.StringIndex] + fretIndex.FretIndexInString) % 12;
			var nextUsedBits = usedBits | (1 << semitone);

			currentLayout.FretsInStrings[fretIndex.StringIndex] = fretIndex.FretIndexInString;
            // The layout is recorded as soon as all tones are present, and the search still
            // continues to later strings, so layouts that double notes are recorded too.
            if (bits == nextUsedBits)
            {
				layouts.Add(new ChordLayout(currentLayout));
            }

            // The recursion restarts at fret 0 of the next string; strings that FindNext skips
            // stay at -1.
            if (fretIndex.StringIndex < maxStringIndex)
                FindAllChordLayouts(layouts, currentLayout, tuning, new FretIndex(fretIndex.StringIndex + 1, 0), bits, nextUsedBits);

			// Restoring -1 keeps currentLayout correct for the next candidate and for the caller's
			// loop; results already stored are separate copies.
			currentLayout.FretsInStrings[fretIndex.StringIndex] = -1;

            // The next candidate is a higher fret on this string or, past fret 6, a chord tone on
            // a later string, which leaves this string unused.
            fretIndex = FindNext(bits, tuning, fretIndex.NextFretIndex());
        } while (!fretIndex.IsInvalid());

        return;
    }

	/// <summary>
	/// Finds the best chord layout based on the chord, the tuning and some filters
	/// </summary>
	public static ChordLayout FindChordLayout(Tuning tuning, Chord chord, bool checkForBass = true, bool canMuteString = true)
	{
		var layouts = FindChordLayouts(tuning, chord);
        var validLayouts = ChordLayoutFilterer.FilterValidChordLayouts(chord, layouts, tuning, checkForBass, canMuteString, false, 0, 7);
		return ChordLayoutFilterer.FilterBestChordLayout(chord, validLayouts, tuning);
	}

    public static ChordLayout FindSingleNoteLayout(Tuning tuning, Chord chord)
    {
        var layouts = FindChordLayouts(tuning, chord);
        // Walks back from the end of the search order and returns the last layout with no open
        // string, or the last layout if all of them have one. With no layouts, indexing at Count -
        // 1 throws.
        for(int i = layouts.Count - 1; i >= 0; i--)
        {
            var layout = layouts[i];
            bool found = true;
            foreach(var f in layout.FretsInStrings)
            {
                if(f == 0)
                {
                    found = false;
                    break;
                }
            }
            if (found)
                return layout;
        }
        return layouts[layouts.Count - 1];
    }

    /// <summary>
    /// Finds the next string/fret combination that the chord can be played in
    /// </summary>
    private static FretIndex FindNext(int bits, Tuning tuning, FretIndex startFretIndex)
    {
        int nStrings = tuning.Semitones.Length;

        for (int str = startFretIndex.StringIndex; str < nStrings; str++)
        {
            // Only the starting string resumes at the given fret; later strings start at 0.
            for (int fret = (str == startFretIndex.StringIndex) ? startFretIndex.FretIndexInString : 0; fret <= MaxFretForChordLayout; fret++)
            {
                var mapped = (tuning.Semitones[str] + fret) % 12;
                if ((bits & (1 << mapped)) != 0)
                    return new FretIndex(str, fret);
            }
        }

        // (-1, -1) is the sentinel that IsInvalid detects.
        return new FretIndex(-1, -1);
    }

	private struct FretIndex
	{
		public int StringIndex;
		public int FretIndexInString;
		
		public bool IsInvalid()
		{
			return StringIndex < 0;
		}

		public FretIndex(int stringIndex, int fretIndexInString)
		{
			StringIndex = stringIndex;
			FretIndexInString = fretIndexInString;
		}

		public FretIndex NextFretIndex()
		{
			// The new fret may exceed MaxFretForChordLayout, in which case FindNext moves on to
			// the next string.
			return new FretIndex(StringIndex, FretIndexInString+1);
		}
	}
}
