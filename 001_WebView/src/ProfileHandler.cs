/*
 * Keeps one profile for the whole app in a static field, stored as pretty-printed JSON named
 * Profile.json in the persistent data folder. LoadData reads that file, or writes a default
 * profile when none exists. SaveDataToJson writes the shared profile back. Start calls LoadData,
 * so any scene that creates a handler reloads the profile from disk.
 */
using UnityEngine;
using System.IO;

/*
This script creates or loads older Profile that contains:
- isProfileCreated
- Profile Name (variable "Name")
- Scene Option (right side top Worlds Home World Of Music Profile...)
- SoundEffects and SoundAmbience
- Avatar Traits
*/

public class ProfileHandler : MonoBehaviour
{
    /// <summary>
    /// Shared static profile; it stays null until some instance has run LoadData.
    /// </summary>
    public static ProfileData loadedProfileData;
    /// <summary>
    /// Set only by LoadData, so SaveDataToJson needs LoadData to have run first.
    /// </summary>
    private static string jsonFile;
    
    public class ProfileData{
        public string Name = "NewUser";
        public string userType = "Educator";
        public string language = "en_gb";
        public string Head = "1/1";
        public string Eyes = "1/1";
        public string Mouth = "1/1";
        public string Hair = "1/1";
        public string Eyebrows = "1/1";
        public string Hat = "1/1";
        public string Additions = "1/1";
        public int appViewOptions = 1;
        public bool soundEffects = true;
        public bool soundAmbience = true;
        public bool isProfileCreated = false;
        public bool showedRecorderWarning = false;
        public bool foundFullVersion = false;
        public int microphone = 0;
        public string tuner = "Ukulele";
        public string recordingsPath = "";
        /// <summary>
        /// An old default date makes the first banner check find far more than 28 days passed.
        /// </summary>
        public string dateLastTimeBannerShowed = "2000/01/01";
        public string dateLastTimeInternetConnected = "";
        public bool seenDiscountsButton = false;
        public bool educatorSeenTour = false;
        public bool behaviourController = true;
        public bool behaviourControllerSound = true;
        public bool behaviourControllerMovement = true;
        public bool behaviourControllerLightEffects = true;
        public bool behaviourControllerDestroy = true;
        public bool behaviourControllerInterlinkedRatings = true;
        public int portalDialogCounter = 1;
        public int specialOfferCounter = 1;
        public string buildTypeFM = "Standalone";
        public string buildTypeRV = "Standalone";
        public string buildTypeCC = "Standalone";
        public string buildTypeBC = "Standalone";
        public string buildTypeHM = "Standalone";
        public string buildTypeHC = "Standalone";
        public string buildTypeAW = "Standalone";
        public string pathHC = "C:/Harmony City/Harmony City.exe";
    }

    void Start()
    {
        LoadData();
    }

    public void LoadData()
    {
        // The path is the persistent data folder plus "/Profile.json". Path.Combine with one
        // argument returns it unchanged.
        jsonFile = Path.Combine(Application.persistentDataPath + "/Profile.json");
        if (File.Exists(jsonFile))
        {
            string json = File.ReadAllText(jsonFile);
            // Replaces the shared profile that every script reads through the static field.
            loadedProfileData = JsonUtility.FromJson<ProfileData>(json);
        }
        else
        { //Does not have a file Profile, a new one shall be created
            // When no file exists, a default profile is written at once, so later saves overwrite
            // an existing file.
            ProfileData profileData = new ProfileData();
            string json = JsonUtility.ToJson(profileData, true);
            File.WriteAllText(jsonFile, json);
            loadedProfileData = profileData;
        }
    }
    /// <summary>
    /// Writes whatever the shared profile currently holds, overwriting the file.
    /// </summary>
    public static void SaveDataToJson()
    {
        string json = JsonUtility.ToJson(loadedProfileData, true);
        File.WriteAllText(jsonFile, json);
    }

}
