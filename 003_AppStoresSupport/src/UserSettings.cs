/*
 * Per-user settings saved as indented JSON at Users/<name>/settings.json through UnifiedIO, with
 * the loaded user held in the static Active. Most property setters store the value and raise a
 * change event through Events. Json.NET sets public properties when it reads a file, so loading a
 * file raises these events too. Load records the user in Internal/last_user.txt for LoadLastUser.
 * Custom note colors are held in memory as indexes into NoteColors.Colors, and the serialization
 * callbacks write them as hex color strings.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnifiedIO;
using System.Collections.Generic;

public class VolumeChangeEvent {
	public float Volume;
}

public class EffectsVolumeChangeEvent : VolumeChangeEvent {
}

public class MicrophoneSensitivityChangeEvent {
	public float Value;
}

public class BackingTrackTypeChangeEvent {
	public BackingTrackType Value;
}

public class VoiceTypeChangeEvent {
	public VoiceType Value;
}

public class ActiveNoteColorsChangeEvent {
	public NoteColorsPreset NoteColorsPreset;
}

public class UserSettings {
	public const string DEFAULT_USER_NAME	= "Default";
	public const string USERS_FOLDER		= "Users";
	public const string USER_FILE			= "settings.json";

	/// <summary>
	/// Replaced by Load and Initialize, and set to null by a failed Load. Create and GetDefault
	/// leave it unchanged.
	/// </summary>
	public static UserSettings Active;

	public string Name;

	public int GameVersion;

	private LanguageType language;

	private BackingTrackType backingTrack;

	private VoiceType voice;

	private NoteColorsPreset noteColorsPreset;

	private NoteNamesType noteNames;

	private Instrument instrument;

	/// <summary>
	/// Microphone sensitivity set for single instruments. JsonProperty makes this private field
	/// part of the file, and ResetSettings clears it.
	/// </summary>
	[JsonProperty(PropertyName = "SensitivityPerInstrument")]
	private Dictionary<Instrument, float> sensitivityPerInstrument = new Dictionary<Instrument, float>();

	[JsonProperty(PropertyName = "CustomSongPaths")]
	private Dictionary<MujiType, string> customSongPaths = new Dictionary<MujiType, string>();

	/// <summary>
	/// Non-null only around serialization: built from CustomNoteColorsIndexes before writing, and
	/// turned back into indexes after reading.
	/// </summary>
	[JsonProperty(PropertyName = "CustomNoteColors")]
	private string[] customMainNoteColorStrings;
	[JsonIgnore]
	public int[] CustomNoteColorsIndexes;
	[JsonIgnore]
	public NoteColor[] CustomNoteColors;

	private float effectsVolume;

	private float microphoneSensitivity;



	/// <summary>
	/// global:: is needed because this property's name hides the Language class. Every set,
	/// including those from deserialization and GetDefault, loads that language.
	/// </summary>
	public LanguageType Language {
		get => language;
		set {
			language = value;
			global::Language.Load(language.ToZoneName());
		}
	}

	public BackingTrackType BackingTrack {
		get => backingTrack;
		set {
			backingTrack = value;
			Events.Raise(new BackingTrackTypeChangeEvent { Value = value });
		}
	}

	public VoiceType Voice {
		get => voice;
		set {
			voice = value;
			Events.Raise(new VoiceTypeChangeEvent { Value = value });
		}
	}

	public NoteColorsPreset NoteColorsPreset {
		get => noteColorsPreset;
		set {
			noteColorsPreset = value;
			Events.Raise(new ActiveNoteColorsChangeEvent { NoteColorsPreset = value });
		}
	}

	public NoteNamesType NoteNames {
		get => noteNames;
		set => noteNames = value;
	}

	public Instrument Instrument {
		get => instrument;
		set {
			instrument = value;
			Events.Raise(new InstrumentChangeEvent { Value = value });
		}
	}

	public float EffectsVolume {
		get => effectsVolume;
		set {
			// Stored clamped to 0..1, so 1.5 is kept as 1.
			effectsVolume = Mathf.Clamp01(value);
			Events.Raise(new EffectsVolumeChangeEvent { Volume = value });
		}
	}

	public float MicrophoneSensitivity {
		get => microphoneSensitivity;
		set {
			microphoneSensitivity = value;
			Events.Raise(new MicrophoneSensitivityChangeEvent { Value = value });
		}
	}

	/// <summary>
	/// The microphone sensitivity of the current instrument; MicrophoneSensitivity until one is set
	/// for it.
	/// </summary>
	public float GetSensitivityForInstrument() {
		float sensitivity;
		return sensitivityPerInstrument.TryGetValue(instrument, out sensitivity) ? sensitivity : MicrophoneSensitivity;
	}

	/// <summary>
	/// Stores a sensitivity for the current instrument only and leaves MicrophoneSensitivity
	/// unchanged, but raises the same event as that setter.
	/// </summary>
	public void SetSensitivityForInstrument(float sensitivity) {
		sensitivityPerInstrument[instrument] = sensitivity;
		Events.Raise(new MicrophoneSensitivityChangeEvent { Value = sensitivity });
	}

	/// <summary>
	/// The file chosen as the Muji's song; null for the Muji's own song.
	/// </summary>
	public string GetCustomSongPathForMuji(MujiType mujiType) {
		string path;
		return customSongPaths.TryGetValue(mujiType, out path) ? path : null;
	}

	/// <summary>
	/// Replaces any earlier path for that Muji. A stored null is returned the same way as an unset
	/// entry.
	/// </summary>
	public void SetCustomSongPathForMuji(MujiType mujiType, string path) {
		customSongPaths[mujiType] = path;
	}

	/// <summary>
	/// Returns true only when the default user's file exists and loads. Otherwise Active becomes
	/// fresh defaults, saved when doSave is set, and the result is false even after a successful
	/// save.
	/// </summary>
	public static bool Initialize(bool doSave = true) {
		if (Exists(DEFAULT_USER_NAME) && Load(DEFAULT_USER_NAME)) {
			return true;
		}

		Active = GetDefault();
		if (doSave) {
			Active.Save();
		}

		return false;
	}



	/// <summary>
	/// Each setter here raises its event. Name, Language, NoteNames, Instrument, EffectsVolume and
	/// custom song paths are left as they are.
	/// </summary>
	public void ResetSettings() {
		 BackingTrack = BackingTrackType.Random;
		 Voice = VoiceType.Glockenspiel;
		 MicrophoneSensitivity = 0.75f;
		 sensitivityPerInstrument.Clear();
		 NoteColorsPreset = NoteColorsPreset.Cyrolia;

		 ResetCustomNoteColors();
	}

	public void ResetCustomNoteColors() {
		// Eight indexes into NoteColors.Colors, the last one repeating index 0.
		CustomNoteColorsIndexes = new[] { 0, 1, 2, 3, 4, 5, 6, 0 };
	}



	public static UserSettings GetDefault() {
		// Builds defaults without saving them or setting Active, though the Language and
		// EffectsVolume setters still load the language and raise their event.
		var settings = new UserSettings();
		settings.Name = DEFAULT_USER_NAME;
		settings.Language = LanguageType.enGB;
		settings.noteNames = NoteNamesType.DoReMiFaSolLaSi;
		settings.EffectsVolume = 1f;
		settings.ResetSettings();
		return settings;
	}

	public static bool Exists(string username) {
		// True only when the settings file itself exists, not just the user's folder.
		var relPath = $"{USERS_FOLDER}/{username}/{USER_FILE}";
		return File.Exists(relPath);
	}

	public static string[] GetUsernames() {
		if (Directory.Exists(USERS_FOLDER)) {
			string[] folders = Directory.GetDirectories(USERS_FOLDER);
			// Keeps only the entries for which USERS_FOLDER/<entry>/settings.json exists.
			return folders.Where((name) => File.Exists($"{USERS_FOLDER}/{name}/{USER_FILE}")).ToArray();
		} else {
			return new string[0];
		}
	}

	public static UserSettings Create(string username, LanguageType languageType) {
		// Returns null for an existing user or a failed save. On success the new settings are
		// saved, but Active is not switched to them.
		if (Exists(username)) {
			return null;
		}

		var settings = GetDefault();
		settings.Name = username;
		settings.Language = languageType;
		if (!settings.Save()) {
			return null;
		}

		return settings;
	}

	public static bool Delete(string username) {
		// Checks for the settings file, so a user folder without one returns false and is not
		// deleted.
		if (!Exists(username)) {
			return false;
		}

		string relPath = $"{USERS_FOLDER}/{username}";
		Directory.Delete(relPath);
		return true;
	}

	public static bool Load(string username) {
		try {
			string relPath = $"{USERS_FOLDER}/{username}/{USER_FILE}";
			string json = File.ReadText(relPath);
			// StringEnumConverter reads enum values written by name, as Save writes them.
			Active = JsonConvert.DeserializeObject<UserSettings>(json, new StringEnumConverter());
			if (Active == null) {
				// An empty file reads as null
				return false;
			}
		} catch (Exception e) {
			// Any read or parse error is logged and leaves no active user.
			Debug.LogException(e);
			Active = null;
			return false;
		}

		// Reached only after a non-null parse, so only a user that loaded is remembered as the
		// last user.
		Directory.Create("Internal");
		File.WriteText("Internal/last_user.txt", username);
		return true;
	}

	public static bool LoadLastUser() {
		if (File.Exists("Internal/last_user.txt")) {
			string lastUsername = File.ReadText("Internal/last_user.txt");
			if (lastUsername != null) {
				return Load(lastUsername);
			}
		}
		
		return false;
	}

	public bool Save() {
		try {
			// Stamps the running build number, 10003 here, into every saved file.
			GameVersion = Version.AsInt;
			string json = JsonConvert.SerializeObject(this, Formatting.Indented, new StringEnumConverter());

			// Name is used directly as the folder name, so renaming a user writes a new folder and
			// leaves the old one in place.
			string userFolder = $"{USERS_FOLDER}/{Name}";
			string jsonPath = $"{userFolder}/{USER_FILE}";
			Directory.Create(userFolder);
			File.WriteText(jsonPath, json);
			return true;
		} catch (Exception e) {
			Debug.LogException(e);
			return false;
		}
	}

	[OnSerializing]
	private void OnSerializing(StreamingContext context) {
		// Requires CustomNoteColorsIndexes to be set and each entry to be a valid index into
		// NoteColors.Colors. Each entry is written as '#' plus its Main color in RRGGBBAA hex.
		customMainNoteColorStrings = new string[CustomNoteColorsIndexes.Length];
		for (int i = 0; i < customMainNoteColorStrings.Length; i++) {
			int colorIndex = CustomNoteColorsIndexes[i];
			customMainNoteColorStrings[i] = '#' + ColorUtility.ToHtmlStringRGBA(NoteColors.Colors[colorIndex].Main);
		}
	}

	[OnSerialized]
	private void OnSerialized(StreamingContext context) {
		// Cleared after writing, so the strings exist only while Json.NET handles them.
		customMainNoteColorStrings = null;
	}

	[OnDeserialized]
	private void OnDeserialized(StreamingContext context) {
		// Files without CustomNoteColors get the eight default indexes.
		if (customMainNoteColorStrings == null) {
			ResetCustomNoteColors();
			return;
		}

		if (CustomNoteColorsIndexes == null) {
			// The field has no initializer and JsonIgnore keeps the file from setting it, so eight
			// slots are made here, matching ResetCustomNoteColors.
			CustomNoteColorsIndexes = new int[8];
		}

		for (int i = 0; i < customMainNoteColorStrings.Length; i++) {
			// Each stored hex string is parsed and mapped back to its index through
			// NoteColors.GetColorIndex.
			ColorUtility.TryParseHtmlString(customMainNoteColorStrings[i], out Color color);
			int index = NoteColors.GetColorIndex(color);
			CustomNoteColorsIndexes[i] = index;
		}

		// Dropped once converted, as is done after saving.
		customMainNoteColorStrings = null;
	}
}
