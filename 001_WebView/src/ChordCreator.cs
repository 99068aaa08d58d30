/*
 * Names a set of pitch classes as a Chord, with bit n of the int standing for semitone n.
 * CreateChord rotates the set so that the chosen root sits at bit 0. It then reads each interval
 * bit in stages: third, fourth, fifth, sixth, sevenths, then ninths, elevenths and thirteenths.
 * Each stage either upgrades the Kind left by earlier stages or falls back to adding a
 * ChordDegree, so the order of the blocks matters. CreateBestGuessChord runs CreateChord once for
 * every semitone in the set and keeps the result whose ToString text is shortest.
 */
using System.Collections.Generic;

public static class ChordCreator
{
    public static Chord CreateBestGuessChord(int bits, bool preferSharp = true)
    {
        int shortestWord = int.MaxValue;
        Chord bestChord = null;
        // Every semitone is tried as the root, but CreateChord returns null when that semitone's
        // bit is absent, so only notes in the set compete; with no bit 0–11 set the result is
        // null.
        for (int i = 0; i < 12; i++)
        {
            var chord = CreateChord(bits, i, preferSharp);
            if (chord != null)
            {
                var currentLength = chord.ToString().Length;
                // The comparison is strict, so on equal length the lower root index is kept.
                // Example: bits 0,4,7,9 give Major6 on root 0, and rotated to root 9 they read
                // 0,3,7,10, which is Minor7; the shorter text is returned.
                if (shortestWord > currentLength)
                {
                    shortestWord = currentLength;
                    bestChord = chord;
                }
            }
        }

        return bestChord;
    }

    /// <summary>
    /// Creates a Chord based on bits
    /// </summary>
    public static Chord CreateChord(int bits, int rootNoteIndex = 0, bool preferSharp = true)
    {
        // we need the root semitone to be set within bits
        if ((bits & (1 << rootNoteIndex)) == 0)
            return null;

        // first right rotation (root is implied so we need chord for rootnote set to zero)
        int firstRightRotationPart = bits >> rootNoteIndex;

        // second right rotation (root is implied so we need chord for rootnote set to zero)
        int secondRightRotationPart = ((bits & ~(1 << rootNoteIndex)) << (12 - rootNoteIndex)) & 4095;

        // Worked case: C E G (145) with root 4 gives 145 >> 4 = 9 (bits 0 and 3). The cleared 129,
        // shifted left by 8 and masked to 12 bits, leaves 256 (bit 8). The total 265 means 0, 3
        // and 8 semitones above E. From here on, bit k always means k semitones above the root.
        bits = (firstRightRotationPart | secondRightRotationPart);

        StepType rootStep;
        int rootAlter;
        // Only the root index is converted into the step and alteration stored on the chord, and
        // preferSharp is forwarded to that conversion.
        MusicUtils.ConvertSemitoneToStepAndAlter(rootNoteIndex, out rootStep, out rootAlter, preferSharp);
        var chord = new Chord {RootStep = rootStep, RootAlter = rootAlter};

        // These tensions are held back until the seventh is known, because the seventh decides
        // whether they merge into Kind or become extra degrees.
        bool nine = false, minorNine = false, sharpNine = false, eleven = false;
        // noThird can be cleared again if a fourth turns the chord into sus4.
        bool noThird = false;
        bool thirteen = false;

        // C5 (Power chord)
        if (bits == 129)
        {
            // 129 is exactly bits 0 and 7, a root and a perfect fifth alone, so the method returns
            // early with no degrees.
            chord.Kind = ChordKindType.Power;
            return chord;
        }

        // b9
        if ((bits & (1 << 1)) != 0)
            minorNine = true;

        // 9 or sus2
        if ((bits & (1 << 2)) != 0)
        {
            // A major second means sus2 only when both thirds (bits 3, 4) and the fourth (bit 5)
            // are absent. Otherwise it is a ninth: bits 0,2,5,7 end as Suspended4 with an added 9
            // degree.
            if((bits & (1 << 3)) == 0 && (bits & (1 << 4)) == 0)
            {
                if ((bits & (1 << 5)) == 0)
                    chord.Kind = ChordKindType.Suspended2;
                else
                    nine = true;
            }
            else
                nine = true;
        }

        // m or M
        if ((bits & (1 << 3)) != 0)
        {
            // A minor third alone makes the chord Minor; next to a major third it is recorded as
            // sharpNine, and this block sets no Kind.
            if ((bits & (1 << 4)) == 0)
                chord.Kind = ChordKindType.Minor;
            else
                sharpNine = true;
        }
        else
        {
            // With neither third present, the flag is acted on only at the end, after sus2 and
            // sus4 have had a chance to claim the chord.
            if((bits & (1 << 4)) != 0)
                chord.Kind = ChordKindType.Major;
            else
                noThird = true;
        }

        // sus4
        if ((bits & (1 << 5)) != 0)
        {
            // A fourth stands in for a missing third as sus4; when a third exists, it becomes an
            // eleventh that is resolved after the ninths.
            if (noThird)
            {
                chord.Kind = ChordKindType.Suspended4;
                noThird = false;
            }
            else
                eleven = true;
        }

        // 5
        if ((bits & (1 << 7)) != 0)
        {
            // C(#11)
            if ((bits & (1 << 6)) != 0)
                chord.Degrees.Add(new ChordDegree(11, 1, ChordDegreeType.Add));

            // C(b13)
            if ((bits & (1 << 8)) != 0)
                chord.Degrees.Add(new ChordDegree(13, -1, ChordDegreeType.Add));
        }
        else
        {
            // C-5
            if ((bits & (1 << 6)) == 0 && (bits & (1 << 8)) == 0)
                chord.Degrees.Add(new ChordDegree(5, 0, ChordDegreeType.Remove));

            // do this instead of else because we want to use flatFive AND sharpFive (for example Emin(maj7) -> E-/M7 -> E-(maj/#5)
            if ((bits & (1 << 6)) != 0)
            {
                // With no perfect fifth, a minor triad plus bit 6 becomes Diminished; any other
                // Kind keeps its Kind and gets a flat-fifth change. A later bit 10 then turns
                // Diminished into HalfDiminished.
                if (chord.Kind == ChordKindType.Minor)
                    chord.Kind = ChordKindType.Diminished;
                else
                    chord.Degrees.Add(new ChordDegree(5, -1, ChordDegreeType.Change));
            }
            // Bit 8 is tested apart from bit 6 so that both fifth alterations can coexist; a chord
            // already made Diminished gets a sharp-fifth degree here.
            if ((bits & (1 << 8)) != 0)
            {
                if (chord.Kind == ChordKindType.Major)
                    chord.Kind = ChordKindType.Augmented;
                else
                    chord.Degrees.Add(new ChordDegree(5, 1, ChordDegreeType.Change));
            }
        }

        // 13
        if ((bits & (1 << 9)) != 0)
        {
            // Bit 9 is a sixth only when there is no seventh (bits 10, 11). In that case Minor,
            // Diminished and Major become Minor6, Diminished7 and Major6; every other case is
            // deferred as thirteen.
            if ((bits & (1 << 10)) == 0 && (bits & (1 << 11)) == 0)
            {
                if (chord.Kind == ChordKindType.Minor)
                    chord.Kind = ChordKindType.Minor6;
                else if (chord.Kind == ChordKindType.Diminished)
                    chord.Kind = ChordKindType.Diminished7;
                else if (chord.Kind == ChordKindType.Major)
                    chord.Kind = ChordKindType.Major6;
                else
                    thirteen = true;
            }
            else
                thirteen = true;
        }

        // 7
        if ((bits & (1 << 10)) != 0)
        {
            // A sus chord, a chord without a third, or any other Kind not listed here keeps its
            // Kind and gets a plain 7 as an added degree.
            if (chord.Kind == ChordKindType.Major)
                chord.Kind = ChordKindType.Dominant7;
            else if (chord.Kind == ChordKindType.Minor)
                chord.Kind = ChordKindType.Minor7;
            else if (chord.Kind == ChordKindType.Augmented)
                chord.Kind = ChordKindType.Augmented7;
            else if (chord.Kind == ChordKindType.Diminished)
                chord.Kind = ChordKindType.HalfDiminished;
            else
                chord.Degrees.Add(new ChordDegree(7, 0, ChordDegreeType.Add));
        }

        // M7
        if ((bits & (1 << 11)) != 0)
        {
            // Because bit 10 is handled first, a chord with both sevenths is already Dominant7 or
            // Minor7 at this point, so the major seventh becomes an added degree.
            if (chord.Kind == ChordKindType.Major)
                chord.Kind = ChordKindType.Major7;
            else if (chord.Kind == ChordKindType.Minor)
                chord.Kind = ChordKindType.MinorMajor7;
            else if (chord.Kind == ChordKindType.Augmented)
                chord.Kind = ChordKindType.AugmentedMajor7;
            else
                chord.Degrees.Add(new ChordDegree(7, 1, ChordDegreeType.Add));
        }

        // 9, b9, #9
        if (nine || minorNine || sharpNine)
        {
            // Only the seventh kinds can absorb a ninth into Kind: a natural 9 upgrades the Kind,
            // while b9 and #9 mostly become degrees.
            switch (chord.Kind)
            {
                // C7(b9, #9), C7(9, b9, #9)
                case ChordKindType.Dominant7:
                    if (nine)
                        chord.Kind = ChordKindType.Dominant9;
                    // b9 becomes DominantMinor9 only when no natural 9 was present; with both, the
                    // 9 takes the Kind and b9 becomes a degree.
                    if (minorNine)
                    {
                        if (chord.Kind != ChordKindType.Dominant9)
                            chord.Kind = ChordKindType.DominantMinor9;
                        else
                            chord.Degrees.Add(new ChordDegree(9, -1, ChordDegreeType.Add));
                    }
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // CM7(b9, #9), CM7(9, b9, #9)
                case ChordKindType.Major7:
                    if (nine)
                        chord.Kind = ChordKindType.Major9;
                    if (minorNine)
                        chord.Degrees.Add(new ChordDegree(9, -1, ChordDegreeType.Add));
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // CmM7(b9, #9), CmM7(9, b9, #9)
                case ChordKindType.MinorMajor7:
                    if (nine)
                        chord.Kind = ChordKindType.MinorMajor9;
                    if (minorNine)
                        chord.Degrees.Add(new ChordDegree(9, -1, ChordDegreeType.Add));
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // Cm7(b9, #9), Cm7(9, b9, #9)
                case ChordKindType.Minor7:
                    if (nine)
                        chord.Kind = ChordKindType.Minor9;
                    if (minorNine)
                        chord.Degrees.Add(new ChordDegree(9, -1, ChordDegreeType.Add));
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // CM7aug(b9, #9), CM7aug(9, b9, #9)
                case ChordKindType.AugmentedMajor7:
                    if (nine)
                        chord.Kind = ChordKindType.AugmentedMajor9;
                    if (minorNine)
                        chord.Degrees.Add(new ChordDegree(9, -1, ChordDegreeType.Add));
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // Caug7(b9, #9), Caug7(9, b9, #9)
                case ChordKindType.Augmented7:
                    if (nine)
                        chord.Kind = ChordKindType.Augmented9;
                    if (minorNine)
                        chord.Degrees.Add(new ChordDegree(9, -1, ChordDegreeType.Add));
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // Cm7b5(b9, #9), Cm7b5(9, b9, #9)
                case ChordKindType.HalfDiminished:
                    // When nine and minorNine are both set, the later assignment leaves
                    // HalfDiminishedMinor9.
                    if (nine)
                        chord.Kind = ChordKindType.HalfDiminished9;
                    if (minorNine)
                        chord.Kind = ChordKindType.HalfDiminishedMinor9;
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // Cdim7(b9, #9), Cdim7(9, b9, #9)
                case ChordKindType.Diminished7:
                    // As above, with both flags set the Kind ends as DiminishedMinor9.
                    if (nine)
                        chord.Kind = ChordKindType.Diminished9;
                    if (minorNine)
                        chord.Kind = ChordKindType.DiminishedMinor9;
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    break;

                // Triads, sixth chords, sus chords and chords with an added seventh keep their
                // Kind and receive the ninths as degrees, in the order 9, #9, b9.
                default:
                    if (nine)
                        chord.Degrees.Add(new ChordDegree(9, 0, ChordDegreeType.Add));
                    if (sharpNine)
                        chord.Degrees.Add(new ChordDegree(9, 1, ChordDegreeType.Add));
                    if (minorNine)
                        chord.Degrees.Add(new ChordDegree(9, -1, ChordDegreeType.Add));
                    break;
            }
        }

        // 11, #11
        if (eleven && nine)
        {
            // An eleventh folds into Kind only when a natural ninth was also found, which for the
            // seventh kinds means Kind is already a ninth kind. Otherwise the 11 is added as a
            // degree.
            switch (chord.Kind)
            {
                case ChordKindType.Dominant9:
                    chord.Kind = ChordKindType.Eleventh11;
                    break;

                case ChordKindType.Major9:
                    chord.Kind = ChordKindType.Major11;
                    break;

                case ChordKindType.MinorMajor9:
                    chord.Kind = ChordKindType.MinorMajor11;
                    break;

                case ChordKindType.Minor9:
                    chord.Kind = ChordKindType.Minor11;
                    break;

                case ChordKindType.AugmentedMajor9:
                    chord.Kind = ChordKindType.AugmentedMajor11;
                    break;

                case ChordKindType.Augmented9:
                    chord.Kind = ChordKindType.Augmented11;
                    break;

                case ChordKindType.HalfDiminished9:
                    chord.Kind = ChordKindType.HalfDiminished11;
                    break;

                case ChordKindType.Diminished9:
                    chord.Kind = ChordKindType.Diminished11;
                    break;

                default:
                    chord.Degrees.Add(new ChordDegree(11, 0, ChordDegreeType.Add));
                    break;
            }
        }
        else if (eleven)
            chord.Degrees.Add(new ChordDegree(11, 0, ChordDegreeType.Add));

        // b13
        if (thirteen)
        {
            // Only the eleventh kinds become thirteenth kinds: bits 0,2,4,5,7,9,10 go Major,
            // Dominant7, Dominant9, Eleventh11, Thirteenth13, while bits 0,4,7,9,10 stay Dominant7
            // with an added 13.
            switch (chord.Kind)
            {
                case ChordKindType.Eleventh11:
                    chord.Kind = ChordKindType.Thirteenth13;
                    break;

                case ChordKindType.Major11:
                    chord.Kind = ChordKindType.Major13;
                    break;

                case ChordKindType.MinorMajor11:
                    chord.Kind = ChordKindType.MinorMajor13;
                    break;

                case ChordKindType.Minor11:
                    chord.Kind = ChordKindType.Minor13;
                    break;

                case ChordKindType.AugmentedMajor11:
                    chord.Kind = ChordKindType.AugmentedMajor13;
                    break;

                case ChordKindType.Augmented11:
                    chord.Kind = ChordKindType.Augmented13;
                    break;

                case ChordKindType.HalfDiminished11:
                    chord.Kind = ChordKindType.HalfDiminished13;
                    break;

                default:
                    // Add the 13 degree unless the chord is a major6 or minor6 chord
                    // In case of 6 chords don't add the degree, which is redundant
                    if (chord.Kind != ChordKindType.Major6 && chord.Kind != ChordKindType.Minor6)
                        chord.Degrees.Add(new ChordDegree(13, 0, ChordDegreeType.Add));
                    break;
            }
        }

        // no 3rd and isn't a sus4 or sus2
        if (noThird && chord.Kind != ChordKindType.Suspended2 && chord.Kind != ChordKindType.Suspended4)
        {
            // This runs last so that sus2 and sus4, which also start from an absent third, are not
            // given a removed-3 degree.
            chord.Degrees.Add(new ChordDegree(3, 0, ChordDegreeType.Remove));
        }


        return chord;
    }
}
