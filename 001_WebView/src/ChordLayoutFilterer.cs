/*
 * Filters candidate fret layouts for a chord down to playable ones, then picks one. In each layout
 * array, -1 marks a muted string, 0 an open string and a positive value a fretted position, and
 * index 0 is treated as the lowest string. FilterValidChordLayouts runs each candidate through the
 * private Has* checks, drops it at the first failure and sets its starting fret before keeping it.
 * FilterBestChordLayout narrows that output by finger count, then fret span, then lowest fret,
 * using GetBarreChords so that a barre costs one finger.
 */
using System.Collections.Generic;

public static class ChordLayoutFilterer
{
    /// <summary>
    /// Keeps input order. The bass and root helpers throw when every string of a layout is muted,
    /// so with checkForBass set such a layout ends the whole call instead of being skipped.
    /// </summary>
    public static List<ChordLayout> FilterValidChordLayouts(Chord chord, List<ChordLayout> chordLayouts, Tuning tuning, bool checkForBass = true, bool canMuteString = true, bool isCapo = false, int minimumFret = 0, int maximumFret = 7)
    {
        List<ChordLayout> list = new List<ChordLayout>();

        for (int i = 0; i < chordLayouts.Count; i++)
        {
            ChordLayout layout = chordLayouts[i];

            //Check that the bass (or the root) is the lowest note
            //The bass must appear only once unless the chord is an inversion
            if (checkForBass)
            {
                if (chord.BassStep != StepType.None)
                {
                    // Together these require the first non-muted string to lie among indices 0 to
                    // 2 and to sound the bass pitch class. A layout whose first sounding string is
                    // index 3 passes the first scan but fails the second.
                    if (!HasBassNote(chord, layout, tuning) || !HasBassRootAsLowestNoteInFirstThreeStrings(chord, layout, tuning)) continue;
                    // For a non-inversion chord the bass pitch class must sound on exactly one
                    // string.
                    if (!chord.IsInversionChord() && !HasBassNoteOnlyOnce(chord, layout, tuning)) continue;
                } else
                {
                    if (!HasRootAsLowestNote(chord, layout, tuning) || !HasRootAsLowestNoteInFirstThreeStrings(chord, layout, tuning)) continue;
                }
            }


            //Check if the MuteStrings can be grouped sequentially
            if (canMuteString)
            {
                // Muted strings must all come before the first played string: [-1,-1,0,2,2,0]
                // passes, while [-1,3,-1,2,1,0] fails.
                if (!HasMuteStringsAfterPlayedStrings(layout)) continue;
            } else
            {
                if (HasMuteStrings(layout)) continue;
            }

            //Check if has at most 4 different Frets
            if (!HasAMaxOf4DifferentFrets(layout)) continue;

            //Check if the pressed frets span at most 4 frets
            if (!HasAMaxRangeOf4Frets(layout)) continue;

            //Check if has a note that it's higher than the maximum specified
            if (!HasHighestFretAfterMaximum(layout, maximumFret)) continue;

            //Check if has a note that the fret is lower than the minimum specified
            if (!HasLowestFretAfterMinimum(layout, minimumFret, isCapo)) continue;

            //Update the starting fret
            layout = UpdateFirstFret(layout);

            // A layout whose highest fret is above 5 now carries its lowest fretted position as
            // StartingFretIndex.
            list.Add(layout);
        }

        return list;
    }

    /// <summary>
    /// Throws on an empty list because the fallback reads index 0. If the final pass finds no
    /// match, the method returns the last layout that has the fewest fingers.
    /// </summary>
    public static ChordLayout FilterBestChordLayout(Chord chord, List<ChordLayout> filteredChordList, Tuning tuning)
    {
        ChordLayout result = filteredChordList[0];

        int fewestFingers = int.MaxValue;

        foreach (ChordLayout layout in filteredChordList)
        {
            // Each fretted string outside a barre costs one finger, and all barre strings together
            // cost one. For [1,3,3,2,1,1], strings 0, 4 and 5 form the barre at fret 1, which
            // gives one finger plus strings 1 to 3, so four in total.
            int fingerCount = 0;
            bool foundbarre = false;

            int[] barreChords = GetBarreChords(layout);

            for (int k = 0; k < tuning.Semitones.Length; k++)
            {
                if (layout.FretsInStrings[k] > 0)
                {
                    if (barreChords[k] == -1) fingerCount++;
                    else if (!foundbarre)
                    {
                        foundbarre = true;
                        fingerCount++;
                    }
                }
            }

            // Because the test is <=, a later layout with an equal count replaces an earlier one.
            if (fingerCount <= fewestFingers)
            {
                fewestFingers = fingerCount;
                result = layout;
            }
        }

        int min = int.MaxValue;

        List<ChordLayout> chordlayoutlist = new List<ChordLayout>();

        for (int i = 0; i < filteredChordList.Count; i++)
        {
            int fingerCount = 0;
            bool foundbarre = false;

            int[] barreChords = GetBarreChords(filteredChordList[i]);

            for (int k = 0; k < tuning.Semitones.Length; k++)
            {
                if (filteredChordList[i].FretsInStrings[k] > 0)
                {
                    if (barreChords[k] == -1) fingerCount++;
                    else if (!foundbarre)
                    {
                        foundbarre = true;
                        fingerCount++;
                    }
                }
            }

            // fewestFingers already holds the minimum, so only tied layouts get in. The count is
            // recomputed because the first pass kept no per-layout values.
            if (fingerCount <= fewestFingers)
            {
                chordlayoutlist.Add(filteredChordList[i]);
                int maxFret = 0;
                int minFret = int.MaxValue;

                for (int k = 0; k < tuning.Semitones.Length; k++)
                {
                    if (filteredChordList[i].FretsInStrings[k] >= 1) { if (filteredChordList[i].FretsInStrings[k] > maxFret) maxFret = filteredChordList[i].FretsInStrings[k]; }
                    if (filteredChordList[i].FretsInStrings[k] >= 1) { if (filteredChordList[i].FretsInStrings[k] <= minFret) minFret = filteredChordList[i].FretsInStrings[k]; }
                }

                // Span is the highest fretted value minus the lowest. A layout with no fretted
                // strings keeps minFret at int.MaxValue, so its span is a large negative number
                // that beats any fretted layout.
                if (maxFret - minFret <= min)
                {
                    min = maxFret - minFret;
                }
            }
        }

        int min2 = int.MaxValue;

        List<ChordLayout> chordlayoutlist2 = new List<ChordLayout>();

        for (int i = 0; i < chordlayoutlist.Count; i++)
        {
            int maxFret = 0;
            int minFret = int.MaxValue;

            for (int k = 0; k < tuning.Semitones.Length; k++)
            {
                if (chordlayoutlist[i].FretsInStrings[k] >= 1) { if (chordlayoutlist[i].FretsInStrings[k] > maxFret) maxFret = chordlayoutlist[i].FretsInStrings[k]; }
                if (chordlayoutlist[i].FretsInStrings[k] >= 1) { if (chordlayoutlist[i].FretsInStrings[k] <= minFret) minFret = chordlayoutlist[i].FretsInStrings[k]; }
            }

            // Keeps the tied layouts whose span equals the minimum. min2 takes the lowest fretted
            // value among them: spans of 3 to 5 and 5 to 7 give min2 = 3.
            if (maxFret - minFret <= min)
            {
                chordlayoutlist2.Add(chordlayoutlist[i]);

                int minFret2 = int.MaxValue;

                for (int k = 0; k < tuning.Semitones.Length; k++)
                {
                    if (chordlayoutlist[i].FretsInStrings[k] >= 1 && chordlayoutlist[i].FretsInStrings[k] <= minFret2)
                        minFret2 = chordlayoutlist[i].FretsInStrings[k];
                }

                if (minFret2 <= min2) min2 = minFret2;
            }
        }

        // Returns the first survivor, in list order, that frets a string at min2. If the survivors
        // have no fretted strings, min2 stays int.MaxValue, nothing matches, and the first-pass
        // result is used.
        for (int i = 0; i < chordlayoutlist2.Count; i++)
        {
            for (int k = 0; k < tuning.Semitones.Length; k++)
            {
                if (chordlayoutlist2[i].FretsInStrings[k] >= 1 && chordlayoutlist2[i].FretsInStrings[k] == min2)
                {
                    return chordlayoutlist2[i];
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Open and muted strings are ignored when finding the minimum. For [-1,0,7,9,9,8] the maximum
    /// is 9, so StartingFretIndex becomes 7. When the maximum is 5 or less, the layout comes back
    /// unchanged.
    /// </summary>
    private static ChordLayout UpdateFirstFret(ChordLayout layout)
    {
        int max = -1;
        int min = int.MaxValue;
        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            if (layout.FretsInStrings[i] > max)
                max = layout.FretsInStrings[i];
            if (layout.FretsInStrings[i] < min && layout.FretsInStrings[i] != -1 && layout.FretsInStrings[i] != 0)
                min = layout.FretsInStrings[i];
        }

        if (max > 5)
            layout.StartingFretIndex = min;

        return layout;
    }


    /// <summary>
    /// Only the first non-muted string is examined, and an open string counts as played. Its pitch
    /// class is (semitone + fret) % 12, so 4 + 8 gives 0, and that is compared with the root's
    /// semitone.
    /// </summary>
    private static bool HasRootAsLowestNote(Chord chord, ChordLayout layout, Tuning tuning)
    {
        int rootSemitone = MusicUtils.ConvertStepAndAlterToSemitone(chord.RootStep, chord.RootAlter);

        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            if (layout.FretsInStrings[i] != -1)
            {
                return ((tuning.Semitones[i] + layout.FretsInStrings[i]) % 12) == rootSemitone;
            }
        }

        throw new System.Exception($"ChordLayout does not contain root note!\n\nLayout: {layout}\n\nChord: {chord})");
    }

    /// <summary>
    /// Returns, for each string, the fret a barre covers there, or -1. String i qualifies when
    /// every string from i to the end is at that fret or higher, or muted. It also needs no lower,
    /// non-muted fret between it and an equal fret at a smaller index. Open strings count as lower.
    /// </summary>
    public static int[] GetBarreChords(ChordLayout chordLayout, bool allowOnlyOneBarreInChord = true)
    {
        int stringSize = chordLayout.FretsInStrings.Length;
        int minimumFretUsed = int.MaxValue;

        int[] barreResult = new int[6] { -1, -1, -1, -1, -1, -1 };

        for (int i = stringSize - 1; i >= 0; i--)
        {
            bool result = false;

            // The loop walks downward, so this is a running minimum of the fretted values from i
            // to the last index.
            if (chordLayout.FretsInStrings[i] < minimumFretUsed && chordLayout.FretsInStrings[i] != 0 && chordLayout.FretsInStrings[i] != -1)
            {
                minimumFretUsed = chordLayout.FretsInStrings[i];
            }

            for (int j = i; j < stringSize; j++)
            {
                result = chordLayout.FretsInStrings[j] >= chordLayout.FretsInStrings[i] || chordLayout.FretsInStrings[j] == -1;
                if (result == false) break;
            }

            if (result)
            {
                bool passedLowerFret = false;
                for (int k = i; k >= 0; k--)
                {
                    if (chordLayout.FretsInStrings[k] == chordLayout.FretsInStrings[i])
                    {
                        // The same fret appears again beyond a lower one, as in [1,0,1,...]
                        // checked from index 2, so one barre cannot cover both.
                        if (passedLowerFret) { result = false; break; }
                        continue;
                    }

                    if (chordLayout.FretsInStrings[k] < chordLayout.FretsInStrings[i] && chordLayout.FretsInStrings[k] != -1) passedLowerFret = true;
                }

            }

            if (allowOnlyOneBarreInChord)
            {
                if (result && chordLayout.FretsInStrings[i] != 0) barreResult[i] = chordLayout.FretsInStrings[i];

                // Each iteration clears every mark that is not at the current minimum. The minimum
                // only falls as i falls, so marks at higher frets found earlier are wiped.
                for (int l = stringSize - 1; l >= 0; l--)
                {
                    if (barreResult[l] != minimumFretUsed) barreResult[l] = -1;
                }
            }
            else
            {
                if (result && chordLayout.FretsInStrings[i] != 0) barreResult[i] = chordLayout.FretsInStrings[i];
            }
        }

        // A barre needs two or more strings, so a fret value marked on only one string is cleared.
        for (int i = 0; i <= stringSize - 1; i++)
        {
            if (barreResult[i] != -1)
            {
                bool hasSameFret = false;
                for (int j = 0; j < stringSize; j++)
                {
                    if (i != j && barreResult[i] == barreResult[j])
                    {
                        hasSameFret = true;
                        break;
                    }
                }
                if (hasSameFret == false)
                {
                    barreResult[i] = -1;
                }
            }
        }

        return barreResult;
    }

    private static bool HasBassNote(Chord chord, ChordLayout layout, Tuning tuning)
    {
        int rootSemitone = MusicUtils.ConvertStepAndAlterToSemitone(chord.BassStep, chord.BassAlter);

        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            if (layout.FretsInStrings[i] != -1)
            {
                return ((tuning.Semitones[i] + layout.FretsInStrings[i]) % 12) == rootSemitone;
            }
        }

        throw new System.Exception($"ChordLayout does not contain root note!\n\nLayout: {layout}\n\nChord: {chord})");
    }

    /// <summary>
    /// Returns false when indices 0 to 2 are all muted.
    /// </summary>
    private static bool HasRootAsLowestNoteInFirstThreeStrings(Chord chord, ChordLayout layout, Tuning tuning)
    {
        int rootSemitone = MusicUtils.ConvertStepAndAlterToSemitone(chord.RootStep, chord.RootAlter);

        for (int i = 0; i < 3; i++)
        {
            if (layout.FretsInStrings[i] != -1)
            {
                return ((tuning.Semitones[i] + layout.FretsInStrings[i]) % 12) == rootSemitone;
            }
        }

        return false;
    }

    private static bool HasBassNoteOnlyOnce(Chord chord, ChordLayout layout, Tuning tuning)
    {
        int rootSemitone = MusicUtils.ConvertStepAndAlterToSemitone(chord.BassStep, chord.BassAlter);

        int crossCheck = 0;

        for (int i = 0; i < tuning.Semitones.Length; i++)
        {
            if (layout.FretsInStrings[i] != -1 && ((tuning.Semitones[i] + layout.FretsInStrings[i]) % 12) == rootSemitone)
            {
                crossCheck++;
            }
        }

        if (crossCheck == 1) return true;
        else return false;
    }

    private static bool HasBassRootAsLowestNoteInFirstThreeStrings(Chord chord, ChordLayout layout, Tuning tuning)
    {
        int rootSemitone = MusicUtils.ConvertStepAndAlterToSemitone(chord.BassStep, chord.BassAlter);

        for (int i = 0; i < 3; i++)
        {
            if (layout.FretsInStrings[i] != -1)
            {
                return ((tuning.Semitones[i] + layout.FretsInStrings[i]) % 12) == rootSemitone;
            }
        }

        return false;
    }

    /// <summary>
    /// After the first played or open string, any -1 fails, so muted strings may only form a
    /// leading run.
    /// </summary>
    private static bool HasMuteStringsAfterPlayedStrings(ChordLayout layout)
    {
        bool allowMutedNotes = false;

        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            if (layout.FretsInStrings[i] == -1)
            {
                if (allowMutedNotes) return false;
            }
            else allowMutedNotes = true;
        }

        return true;
    }

    /// <summary>
    /// Validação que checa quantos tipos de frets estão a ser usados num acorde
    /// </summary>
    private static bool HasAMaxOf4DifferentFrets(ChordLayout layout)
    {
        int markedDifferentFrets = 0;
        int differentFrets = 0;

        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            int fret = layout.FretsInStrings[i];
            // Each fretted value sets its own bit in the mask. The fifth distinct value returns
            // false: [1,2,3,4,5,0] fails, while [1,1,2,3,4,0] passes.
            if (fret != -1 && fret != 0 && (markedDifferentFrets & (1 << fret)) == 0)
            {
                if (differentFrets >= 4) return false;
                differentFrets++;
                markedDifferentFrets |= (1 << fret);
            }
        }

        return true;
    }

    private static bool HasAMaxRangeOf4Frets(ChordLayout layout)
    {
        int min = int.MaxValue;
        int max = int.MinValue;

        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            int fret = layout.FretsInStrings[i];
            if (fret != -1 && fret != 0)
            {
                if (fret < min) min = fret;
                if (fret > max) max = fret;
                // A difference of 4 fails, so frets 2 to 5 pass but 2 with 6 fails.
                if (max - min >= 4) return false;
            }
        }

        return true;
    }

    private static bool HasMuteStrings(ChordLayout layout)
    {
        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            if (layout.FretsInStrings[i] == -1)
            {
                return true;
            }
        }

        return false;
    }

    private static bool HasHighestFretAfterMaximum(ChordLayout layout, int maximumFret)
    {
        for (int i = 0, length = layout.FretsInStrings.Length; i < length; i++)
        {
            // Returns true only when no fret exceeds maximumFret. With the default of 7, a fret of
            // 8 rejects the layout.
            if (layout.FretsInStrings[i] > maximumFret) return false;
        }

        return true;
    }

    private static bool HasLowestFretAfterMinimum(ChordLayout layout, int minimumFretIndex, bool isCapo)
    {
        for (int i = layout.FretsInStrings.Length - 1; i >= 0; i--)
        {
            // When a capo is set, any open string rejects the layout. The non-short-circuit &
            // gives the same result as && here.
            if (layout.FretsInStrings[i] == 0 & isCapo) return false;

            if (layout.FretsInStrings[i] < minimumFretIndex && layout.FretsInStrings[i] != 0 && layout.FretsInStrings[i] != -1)
                return false;
        }

        return true;
    }
}
