/*
 * Lets the user replace the song tied to one mujiType with a WAV or OGG file. A chosen path is
 * test-loaded through SoundImporter, previewed for three seconds by SongPreviewer, saved to
 * UserSettings and shown in the path label. On each enable the stored path is loaded again; a path
 * that no longer loads is cleared, and the field falls back to the greyed "original" label.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongImportField : MonoBehaviour
{
	[Header("Variables")]
	[SerializeField] MujiType mujiType = default;
	
	[Header("External References")]
	[SerializeField] SongPreviewer songPreviewer = default;
	
	[Header("Muji")]
	[SerializeField] Image mujiImage = default;
	[SerializeField] TextMeshProUGUI mujiName1 = default;
	[SerializeField] TextMeshProUGUI mujiName2 = default;
	
	[Header("Path")]
	[SerializeField] TextMeshProUGUI pathText = default;

	[Header("Buttons")]
	[SerializeField] Button resetButton = default;
	[SerializeField] Button selectButton = default;
	
	[Header("Colors")]
	[SerializeField] Color normalTextColor = default;
	[SerializeField] Color greyedTextColor = default;
	
	static readonly ExtensionFilter[] extensionFilters = {
		new ExtensionFilter("WAV, OGG", ".wav", ".ogg"),
		new ExtensionFilter("WAV", ".wav"),
		new ExtensionFilter("OGG", ".ogg")
	};
	
	void Start()
	{
		SetMujiNames(UserSettings.Active.NoteNames);
	}
	
	void OnEnable()
	{
		string customSongPath = UserSettings.Active.GetCustomSongPathForMuji(mujiType);
		ValidateAudio(customSongPath);
	}
	
	void SetMujiNames(NoteNames baseNoteName)
	{
		int noteInt = (int)baseNoteName;
		NoteNames lowerOctavePair;
		NoteNames upperOctavePair;

		// Values below 2 are paired with value+2 as the upper one, and the others with value-2 as
		// the lower one. For example, base 1 gives lower 1 and upper 3, and base 3 gives the same
		// pair.
		if (noteInt < 2)
		{
			lowerOctavePair = baseNoteName;
			upperOctavePair = (NoteNames)(noteInt + 2);
		}
		else
		{
			lowerOctavePair = (NoteNames)(noteInt - 2);
			upperOctavePair = baseNoteName;
		}

		mujiName1.text = mujiType.MujiTypeToLocalizedName(upperOctavePair);
		mujiName2.text = mujiType.MujiTypeToLocalizedName(lowerOctavePair);
	}
	
	void SetSongPath(string path)
	{
		// A null or empty path means no custom song: the label shows the localized "original"
		// text, it is greyed, and the reset button is hidden.
		bool isCustom = !string.IsNullOrEmpty(path);
	
		string text = isCustom
			? path
			: Language.Get("original");

		// Each property is assigned only when it differs, so repeated calls with the same path
		// leave the UI untouched.
		if (pathText.text != text)
			pathText.text = text;

		Color color = isCustom
			? normalTextColor
			: greyedTextColor;

		if (pathText.color != color)
			pathText.color = color;

		if (isCustom != resetButton.gameObject.activeSelf)
			resetButton.gameObject.SetActive(isCustom);
	}

	public void OnSelectButtonClick()
	{
		FileBrowserDialog.Create
		(
			false,
			SelectSound,
			extensionFilters: extensionFilters
		);
	}
	
	public void OnResetButtonClick()
	{
		UserSettings.Active.SetCustomSongPathForMuji(mujiType, null);
		UserSettings.Active.Save();
		SetSongPath(null);
	}
	
	void SelectSound(string path, System.Action<bool> action)
	{
		ValidateAudio(path, action, true);
	}
	
	void ValidateAudio(string path, System.Action<bool> action = null, bool playIfValid = false)
	{
		// A null path skips loading and is stored as null.
		if (path != null)
		{
			AudioClip audioClip = SoundImporter.LoadAudioClipFromFile(path);
			
			if (audioClip == null)
			{
				// A file that fails to load clears the stored path, so the callback below receives
				// false.
				path = null;
			}
			else if (playIfValid)
			{
				songPreviewer.PlaySound(audioClip, 3);
			}
		}
		
		// The setting is saved in every case, including when the path was cleared.
		UserSettings.Active.SetCustomSongPathForMuji(mujiType, path);
		UserSettings.Active.Save();
		SetSongPath(path);

		action?.Invoke(path != null);
	}
}
