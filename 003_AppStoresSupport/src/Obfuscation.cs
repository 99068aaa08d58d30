/// <summary>
/// Holds two string transforms that Userdata uses to derive its key and encode its file. Xor
/// combines each char with the key char at the same position modulo the key length, so a second
/// pass with the same key restores the text. ImproveString adds an offset to every char.
/// </summary>
public static class Obfuscation {
	public static string Xor(string dataStr, string keyStr) {
		char[] key = keyStr.ToCharArray();
		char[] data = dataStr.ToCharArray();

		int keyIndex = 0;
		for (int dataIndex = 0; dataIndex < data.Length; dataIndex++) {
			data[dataIndex] ^= key[keyIndex];
			keyIndex++;
			if (keyIndex >= key.Length) {
				keyIndex -= key.Length;
			}
		}

		return new string(data);
	}

	public static string ImproveString(string whun, int when) {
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
