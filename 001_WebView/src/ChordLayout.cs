/*
 * Describes where a chord is played: one fret per string plus the fret the diagram starts from. In
 * FretsInStrings, -1 marks a string left out and 0 an open string. Equality and hashing both cover
 * StartingFretIndex and every fret, so equal layouts hash alike.
 */
using System;
using System.Linq;
using System.Text;

public class ChordLayout: IEquatable<ChordLayout>
{
    public int[]			FretsInStrings;
    /// <summary>
    /// Defaults to 1; only the int[] constructor changes it, and the copy constructor carries it
    /// over.
    /// </summary>
    public int				StartingFretIndex = 1;

    public ChordLayout()
    {
    }

    public ChordLayout(int nStrings)
    {
        FretsInStrings = new int[nStrings];
        for (int i = 0; i < nStrings; i++)
        {
            FretsInStrings[i] = -1;
        }
    }

    public ChordLayout(int[] fretsInStrings)
    {
        // The array reference is stored as is, so later writes by the caller show up in this
        // layout.
        FretsInStrings = fretsInStrings;
        int max = -1;
        int min = Int32.MaxValue;
        for (int i = 0, count = fretsInStrings.Length; i < count; i++)
        {
            if (fretsInStrings[i] > max)
                max = fretsInStrings[i];
            if (fretsInStrings[i] < min && fretsInStrings[i] != -1 && fretsInStrings[i] != 0)
                min = fretsInStrings[i];
        }
        // A fret above 5 moves the start to the lowest pressed fret, ignoring 0 and -1. So
        // [-1,7,9,9,8,7] gives 7 and [-1,3,5,5,4,3] keeps 1. With nothing pressed, max is at most
        // 0 and the default stays.
        if (max > 5)
            StartingFretIndex = min;
    }

    public ChordLayout(ChordLayout other)
    {
        int count = other.FretsInStrings.Length;
        FretsInStrings = new int[count];
        StartingFretIndex = other.StartingFretIndex;
        for (int i = 0; i < count; i++)
        {
            FretsInStrings[i] = other.FretsInStrings[i];
        }
    }

    public bool Equals(ChordLayout other)
    {
        // Compares StartingFretIndex and the frets, as GetHashCode mixes both in; assumes equal
        // string counts.
        if (StartingFretIndex != other.StartingFretIndex)
            return false;
        for (int i = 0; i < FretsInStrings.Length; i++)
        {
            if (FretsInStrings[i] != other.FretsInStrings[i])
                return false;
        }

        return true;
    }


    public override bool Equals(object other)
    {
        if (other == null || other.GetType() != GetType())
            return false;
        return Equals((ChordLayout)other);
    }

    public override int GetHashCode()
    {
        int hash = 1056500344;
        unchecked
        {                       // Overflow is fine, just wrap
            hash = hash * -1521134295 + StartingFretIndex.GetHashCode();
            foreach (int fri in FretsInStrings)
                hash = hash * -1521134295 + fri.GetHashCode();
        }
        return hash;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        // Since the default is 1, the prefix appears unless the public field was set to 0.
        if (StartingFretIndex != 0)
            builder.Append(string.Format("[Fret: {0}]",StartingFretIndex));
        builder.Append(FretsInStrings.ToStringAllElements(", "));
        return builder.ToString();
    }
}
