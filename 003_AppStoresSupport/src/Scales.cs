/// <summary>
/// Semitone offsets within a 12-step octave for chromatic, diatonic and pentatonic scales, plus
/// helpers that turn diatonic step indexes into semitones.
/// </summary>
public static class Scales {
	public static int[] Chromatic() {
		return new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
	}

	public static int[] Diatonic() {
		return new[] { 0, 2, 4, 5, 7, 9, 11 };
	}

	public static int[] Pentatonic() {
		return new[] { 0, 2, 4, 7, 9 };
	}

	public static int DiatonicNoteOf(int index) {
		// Step 9 gives octave 1, so 12, and 9 % 7 = 2 adds 4, giving 16.
		int octaveNumber = index / 7;
		int octave = octaveNumber * 12;
		switch (index % 7) {
			case 0: return octave;
			case 1: return octave + 2;
			case 2: return octave + 4;
			case 3: return octave + 5;
			case 4: return octave + 7;
			case 5: return octave + 9;
			case 6: return octave + 11;
			// Reached for negative indexes, since C# % keeps the sign: -1 % 7 is -1.
			default: throw new System.ArgumentException();
		}
	}

	public static System.Collections.Generic.IEnumerable<int> DiatonicUntil(int limitIndex) {
		int[] diatonic = Scales.Diatonic();
		// With limitIndex 12 this yields 0, 2, 4, 5, 7, 9, 11, 12 and stops at 14. A negative
		// limit yields nothing.
		for (int i = 0, root = 0; /* Do until we break. */ ; ) {
			int note = root + diatonic[i];
			if (note > limitIndex) {
				yield break;
			} else {
				yield return note;
			}

			if (i == diatonic.Length - 1) {
				root += 12;
				i = 0;
			} else {
				i++;
			}
		}
	}
}
