/*
 * Shows timed lyrics for the current muji. The music controller's default-music events call Play
 * and Stop. While enabled, Update finds the line whose time window holds the elapsed time and the
 * last word already due, and rebuilds the text only when either index changes. Words already due
 * are wrapped in a color tag using the muji's complementary color.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class KaraokeController : MonoBehaviour {
	[SerializeField]
	private MusicController musicController;
	[SerializeField]
	private TextMeshProUGUI textObj;

	private readonly StringBuilder sb = new StringBuilder();

	private KaraokeText[] karaokeTexts;

	private string textColorCode;

	private int currentTextIndex;
	private int currentWordIndex;

	private float startTime;

	/// <summary>
	/// Leaves the text object active but its component disabled and empty, with this behaviour
	/// itself enabled.
	/// </summary>
	private void OnValidate () {
		if (musicController == null) {
			musicController = FindObjectOfType<MusicController>();
		}

		// Sadly text mesh pro doesn't autoassign its font, so we need to have this active for the font
		// to be assigned first.
		textObj.gameObject.SetActive(true);
		Stop();
		enabled = true;
	}

	private void Awake () {
		musicController.OnDefaultMusicPlayEvent += Play;
		musicController.OnDefaultMusicStopEvent += Stop;
		Stop();
	}

	private void Update () {
		float currentTime = Time.time - startTime;

		int currentTextIndex = FindTextForTime(karaokeTexts, currentTime);
		if (currentTextIndex >= 0) {
			var karaokeText = karaokeTexts[currentTextIndex];

			int currentWordIndex = FindWordForTime(karaokeText, currentTextIndex, currentTime);
			// Stop sets the cached indexes to -1, so the first matching frame always rebuilds the
			// text.
			if (this.currentTextIndex != currentTextIndex || this.currentWordIndex != currentWordIndex) {
				this.currentTextIndex = currentTextIndex;
				this.currentWordIndex = currentWordIndex;
				textObj.text = GetColorizedText(karaokeText, currentTime, textColorCode);
			}
		}
		else if (!string.IsNullOrEmpty(textObj.text)) {
			textObj.text = "";
		}
	}

	public void Play (MujiType mujiType) {
		karaokeTexts = GetKaraokeTextForMuji(mujiType);
		// With no texts, the component stays disabled and Update does not run.
		if (karaokeTexts == null || karaokeTexts.Length == 0) {
			return;
		}

		textColorCode = GetTextColorCodeForMuji(mujiType);

		enabled = true;
		textObj.enabled = true;

		startTime = Time.time;
	}

	public void Stop () {
		enabled = false;
		textObj.enabled = false;
		textObj.text = "";
		currentTextIndex = -1;
		currentWordIndex = -1;
	}

	private string GetColorizedText (KaraokeText karaokeText, float time, string colorCode) {
		sb.Clear();

		// For example, with words due at 0, 1 and 2 s and a time of 1.5 s, this builds
		// "<color=#…>a b</color> c".
		bool isFirstWordColored = time >= karaokeText.Time + karaokeText.Words[0].ColorizeTime;
		if (isFirstWordColored) {
			sb.Append("<color=");
			sb.Append(colorCode);
			sb.Append('>');
		}

		sb.Append(karaokeText.Words[0].Word);
		for (int i = 1; i < karaokeText.Words.Length; ++i) {
			var karaokeWord = karaokeText.Words[i];
			if (isFirstWordColored && time < karaokeText.Time + karaokeWord.ColorizeTime) {
				sb.Append("</color>");
			}
			sb.Append(' ');
			sb.Append(karaokeWord.Word);
		}

		return sb.ToString();
	}

	private static int FindTextForTime (KaraokeText[] karaokeTexts, float time) {
		for (int i = 0; i < karaokeTexts.Length; ++i) {
			var karaokeText = karaokeTexts[i];
			// Returns the first line whose inclusive window holds the time, or -1 when none does.
			if (time >= karaokeText.Time && time <= karaokeText.Time + karaokeText.Duration) {
				return i;
			}
		}

		return -1;
	}

	private static int FindWordForTime (KaraokeText karaokeText, int textIndex, float time) {
		// Searches from the last word backward, so it returns the latest word already due, or -1
		// before the first word.
		for (int i = karaokeText.Words.Length - 1; i >= 0; --i) {
			var word = karaokeText.Words[i];
			if (time >= karaokeText.Time + word.ColorizeTime) {
				return i;
			}
		}

		return -1;
	}

	private static KaraokeText[] GetKaraokeTextForMuji (MujiType mujiType) {
		return KaraokeTextLoader.Load(mujiType);
	}

	private static string GetTextColorCodeForMuji (MujiType mujiType) {
		// ToHtmlStringRGBA returns hex digits without a '#', so the prefix is added for the TMP
		// color tag.
		return "#" + ColorUtility.ToHtmlStringRGBA(mujiType.MujiTypeToComplemetaryColors()[0]);
	}
}
