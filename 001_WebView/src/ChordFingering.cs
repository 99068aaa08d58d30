/*
 * Pairs a chord layout with a hand position: per string, a finger number and a barre marker, both
 * indexed like the layout's FretsInStrings, where -1 means none. The copy constructor duplicates
 * the layout and both arrays, while the three-argument constructor keeps the references it is
 * given.
 */
using System;
using System.Linq;
using System.Text;

public class ChordFingering: IEquatable<ChordFingering>
{
    public ChordLayout		Layout;
    public int[]			Fingers;
    public int[]			BarrePositions;     // positions for barre chords. -1 means no barre

    public ChordFingering()
    {
    }

    public ChordFingering(ChordLayout layout)
    {
        Layout = layout;
        int n = layout.FretsInStrings.Length;
        Fingers = new int[n];
        // Both arrays match the string count and start at -1, so HasFingers and IsBarre report
        // false until something is written.
        BarrePositions = new int[n];
        for (int i = 0; i < Fingers.Length; i++)
        {
            Fingers[i] = -1;
        }
        for (int i = 0; i < BarrePositions.Length; i++)
        {
            BarrePositions[i] = -1;
        }
    }

    public ChordFingering(ChordLayout layout, int[] fingers, int[] barrePositions)
    {
        Layout = layout;
        Fingers = fingers;
        BarrePositions = barrePositions;
    }

    public ChordFingering(ChordFingering other)
    {
        Layout = new ChordLayout(other.Layout);
        Fingers = new int[other.Fingers.Length];
        BarrePositions = new int[other.BarrePositions.Length];
        Array.Copy(other.Fingers, Fingers, Fingers.Length);
        Array.Copy(other.BarrePositions, BarrePositions, BarrePositions.Length);
    }

    public bool HasFingers()
    {
        return Fingers.Any(e => e != -1);
    }

    public bool IsBarre()
    {
        return BarrePositions.Any(e => e != -1);
    }

    public bool Equals(ChordFingering other)
    {
        // Fingers and barres are compared over this instance's length, so other's arrays must be
        // at least as long.
        if (!Layout.Equals(other.Layout))
            return false;

        for (int i = 0; i < Fingers.Length; i++)
        {
            if (Fingers[i] != other.Fingers[i])
                return false;
            if (BarrePositions[i] != other.BarrePositions[i])
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns three lines, one each for frets, fingers and barres.
    /// </summary>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("Layout:   " + Layout.FretsInStrings.ToStringAllElements(", "));
        builder.AppendLine("Fingers:  " + Fingers.ToStringAllElements(", "));
        builder.AppendLine("Barre:    " + BarrePositions.ToStringAllElements(", "));
        return builder.ToString();
    }
}
