/*
 * Holds one chord degree as three public fields: a degree number, a semitone alteration and
 * whether the degree is added, removed or changed. It compares by value and prints itself as the
 * type's prefix, then the number, then the alteration text.
 */
using System;
using System.Text;

public class ChordDegree : IEquatable<ChordDegree>
{
	public int Value;
	public int Alter;
	public ChordDegreeType Type;

	public ChordDegree()
	{
		
	}
	
	public ChordDegree(int value, int alter, ChordDegreeType type)
	{
		Value = value;
		Alter = alter;
		Type = type;
	}

	public ChordDegree(ChordDegree other)
	{
		Value = other.Value;
		Alter = other.Alter;
		Type = other.Type;
	}

	/// <summary>
	/// Two degrees are equal only when all three fields match, and GetHashCode below mixes the same
	/// three fields, so equal degrees always hash alike.
	/// </summary>
	public bool Equals(ChordDegree other)
	{
		return Value == other.Value && Alter == other.Alter && Type == other.Type;
	}

	public override bool Equals(object other)
	{
		// Null or any other type is not equal.
		return other is ChordDegree && Equals((ChordDegree) other);
	}

	public override int GetHashCode()
	{
		// The multiplications overflow on purpose; unchecked makes them wrap instead of throwing
		// in a checked build.
		unchecked
		{
			int hashCode = -1514846406;
			hashCode = hashCode * -1521134295 + Value.GetHashCode();
			hashCode = hashCode * -1521134295 + Alter.GetHashCode();
			hashCode = hashCode * -1521134295 + Type.GetHashCode();
			return hashCode;
		}
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append(Type.ToReadableString());
		builder.Append(Value);
		// A seventh gets its alteration text from a separate formatter in Chord, and every other
		// degree uses the general one.
		if (Value == 7)
			builder.Append(Chord.AlterToStringFor7ths(Alter));
		else
			builder.Append(Chord.AlterToString(Alter));

		return builder.ToString();
	}
}
