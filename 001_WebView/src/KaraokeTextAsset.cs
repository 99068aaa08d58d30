/*
 * ScriptableObject asset that holds KaraokeText entries and can be created from the editor's
 * Create menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class KaraokeTextAsset : ScriptableObject {
	public KaraokeText[] KaraokeTexts;
}
