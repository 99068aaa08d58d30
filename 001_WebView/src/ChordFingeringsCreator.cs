using System.Linq;

///////////////////////////////////////////////
/// <summary>
/// Searches for the best finger placement for the chord 
/// </summary>
public class ChordFingeringsCreator
{
    /// <summary>
    /// Fingers are calculated like this:
    ///
    /// 1. Fingers are numbered in order of the fret they press, starting from the lowest fret
    /// 2. Strings held by a barre share one finger
    /// 3. Frets where no string is pressed push the following fingers up
    /// </summary>
    public static ChordFingering FindFingering(ChordLayout chordLayout, bool useBarre = true, bool allowOnlyOneBarreInChord = true)
    {
        // Starts with all fingers and barres at -1.
        ChordFingering fingering = new ChordFingering(chordLayout);

        if (useBarre)
            fingering.BarrePositions = ChordLayoutFilterer.GetBarreChords(chordLayout, allowOnlyOneBarreInChord);

        int fingerIndex = 1;
        int shortCircuitIndex = -1;
        int secondaryIndex = 0;
        bool wasBarre = false;
        // Frets are scanned from 1 up to the highest fret; open (0) and muted (-1) strings never
        // get a finger.
        int shortCircuitGuard = chordLayout.FretsInStrings.Max();

        for (int prevFretVal = 1; prevFretVal <= shortCircuitGuard; prevFretVal++)
        {
            bool curHasBarre = true;

            //if this is the first iteration, we don't actually want a barre chord
            if (fingerIndex == 1)
                curHasBarre = false;

            //iterate through strings, looking for frets of the current number
            for (int curFretIndex = 0; curFretIndex < chordLayout.FretsInStrings.Length; curFretIndex++)
            {
                if (chordLayout.FretsInStrings[curFretIndex] == prevFretVal)
                {
                    curHasBarre = false;
                    fingering.Fingers[curFretIndex] = fingerIndex;

                    // A barre string keeps the current finger so all its strings share one number;
                    // the finger advances once after the row.
                    if (fingering.BarrePositions[curFretIndex] == -1 || !useBarre)
                        fingerIndex++;
                    else
                        wasBarre = true;
                }
            }

            //if we skipped, saw a barre last round, then skip again
            if (wasBarre)
                fingerIndex++;

            //if nothing got assigned in this loop, than we need to stop trying to count on the first row after the next finger
            if (curHasBarre)
            {
                // An empty fret row after the first finger records where later fingers would need
                // to move up.
                shortCircuitIndex = fingerIndex;
                secondaryIndex++;
            }

            wasBarre = false;
        }


        //if we short circuited, and there's room for the short curcuit group, adjust them down
        if (shortCircuitIndex > 1 && fingerIndex <= 4)
        {
            //if there's not enough space, collapse into remaining finger space
            if (secondaryIndex + (fingerIndex - 1) > 4)
                secondaryIndex = 4 - (fingerIndex - 1);

            for (int i = 0; i < chordLayout.FretsInStrings.Length; i++)
            {
                if (fingering.Fingers[i] >= shortCircuitIndex)
                    fingering.Fingers[i] += secondaryIndex;
            }
        }

        // More than four fingers: retry allowing several barres, and if that still fails mark
        // every fretted string with 0.
        if (fingerIndex > 5)
        {
            if (allowOnlyOneBarreInChord)
            {
                return FindFingering(chordLayout, useBarre, false);
            }
            else
            {
                for (int i = 0; i < fingering.Fingers.Length; i++)
                {
                    if (fingering.Fingers[i] != -1)
                        fingering.Fingers[i] = 0;
                }
            }
        }

        // small chords without a barre use the fret number as finger
        if (fingerIndex == 2 && !fingering.IsBarre())
        {
            for (int i = 0; i < chordLayout.FretsInStrings.Length; i++)
            {
                // Only the first string found is renumbered, with its fret number as finger, for
                // frets 1 to 4.
                if (chordLayout.FretsInStrings[i] > 0 && chordLayout.FretsInStrings[i] < 5)
                {
                    fingering.Fingers[i] = chordLayout.FretsInStrings[i];
                    break;
                }
            }
        }

        return fingering;
    }
}
