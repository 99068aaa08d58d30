/*
 * Holds app-wide data in the static Instance: owned item ids and license fields. It is stored at
 * Internal/userdata as JSON XORed with a key made from ProtectedData.UserdataXorKey with each char
 * shifted by -1. New ids wait in tempChanges until Save merges them into Items, writes the file,
 * then raises one UserdataItemAddedEvent per id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class UserdataLoadEvent {
}

public class UserdataItemAddedEvent {
	public string ID;
}

public class Userdata {
	public static Userdata Instance;


	public int AppVersion;

	public HashSet<string> Items = new HashSet<string>();
	/// <summary>
	/// Private, so Json.NET leaves it out of the file. Pending ids are lost if the app ends before
	/// Save.
	/// </summary>
	private HashSet<string> tempChanges = new HashSet<string>();

	public string LicenseID;
	public string LicenseKey;
	public LicenseFeatures LicenseFeatures;
	public DateTime? LicenseExpirationDate;

	public static void Initialize() {
		if (!Load()) {
			LoadDefault();
			Save();
		}
	}

	public static bool SetItem(string id) {
		// Returns true for any id not yet saved in Items, even one already pending. HasItem stays
		// false for that id until Save.
		if (!Instance.Items.Contains(id)) {
			Instance.tempChanges.Add(id);
			return true;
		}

		return false;
	}

	public static bool HasItem(string id) {
		return Instance.Items.Contains(id);
	}

	public static bool HasPendingItems() {
		return Instance.tempChanges.Count > 0;
	}

	public static bool HasFullVersion() {
		return Instance.LicenseID != null	&&
			   Instance.LicenseKey != null	&&
			   !HasLicenseExpired();
	}

	public static bool HasLicenseExpired() {
		// A null date means the license never expires. Otherwise it counts as expired from that
		// UTC instant on.
		return Instance.LicenseExpirationDate != null	&&
			   DateTime.UtcNow >= Instance.LicenseExpirationDate;
	}

	public static void RemoveLicense() {
		Instance.LicenseID = null;
		Instance.LicenseKey = null;
		Instance.LicenseExpirationDate = null;
		Instance.LicenseFeatures = LicenseFeatures.None;
	}

	public static void LoadDefault() {
		Instance = new Userdata();
		Instance.AppVersion = Version.AsInt;
	}

	public static bool Load() {
		string encryptedJson;
		try {
			encryptedJson = UnifiedIO.File.ReadText("Internal/userdata");
			// XOR with the same key is its own inverse, so this decodes what Save wrote.
			encryptedJson = Obfuscation.Xor(encryptedJson, Obfuscation.ImproveString(ProtectedData.UserdataXorKey, -1));
		} catch {
			return false;
		}

		try {
			Instance = JsonConvert.DeserializeObject<Userdata>(encryptedJson);
			// The stored version is replaced with the running build on every load.
			Instance.AppVersion = Version.AsInt;
			Events.Raise(new UserdataLoadEvent());
		} catch (Exception e) {
			Debug.LogError(e.Message);
			return false;
		}

		return true;
	}

	public static bool Save() {
		if (HasPendingItems()) {
			Instance.Items.UnionWith(Instance.tempChanges);
		}

		string json;
		try {
			json = JsonConvert.SerializeObject(Instance, Formatting.Indented);
		} catch (Exception e) {
			Debug.LogError(e.Message);
			return false;
		}

		try {
			json = Obfuscation.Xor(json, Obfuscation.ImproveString(ProtectedData.UserdataXorKey, -1));
			UnifiedIO.Directory.Create("Internal");
			UnifiedIO.File.WriteText("Internal/userdata", json);
		} catch (Exception e) {
			Debug.LogException(e);
			return false;
		}

		// The events fire only after a successful write. If the write fails, the ids are already
		// in Items but also stay pending.
		if (HasPendingItems()) {
			foreach (var item in Instance.tempChanges) {
				Events.Raise(new UserdataItemAddedEvent { ID = item });
			}

			Instance.tempChanges.Clear();
		}

		return true;
	}
}
