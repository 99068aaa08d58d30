public static class StringEncryption {
	public static string Xor(string source, string key) {
		return Xor(source, key.ToCharArray());
	}

	public static string Xor(string source, char[] key) {
		char[] buffer = source.ToCharArray();

		int keyIndex = 0;
		for (int bufferIndex = 0; bufferIndex < buffer.Length; bufferIndex++) {
			buffer[bufferIndex] ^= key[keyIndex];
			keyIndex++;
			if (keyIndex >= key.Length) {
				keyIndex -= key.Length;
			}
		}

		return new string(buffer);
	}

	/// <summary>
	/// Shifts every char code by when.
	/// </summary>
	public static string HereWeDoBadStuffToTheStringHackersBewareLol(string whun, int when) {
		char maximum = (char)65535;
		char minimum = (char)0;

		char[] what = whun.ToCharArray();

		for (var i = 0; i < what.Length; i++) {
			int value = what[i] + when;

			if (value > maximum) {
				value -= maximum;
			} else if (value < minimum) {
				value += maximum;
			}

			what[i] = (char)value;
		}

		return new string(what);
	}
}
