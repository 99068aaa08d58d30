/*
 * Loads the UI language once at startup. It uses the loaded profile's language code when a profile
 * exists and falls back to UK English when none does.
 */
using UnityEngine;

public class AppLocalizationController : MonoBehaviour {

    private void Start() {
        if (!Language.IsInitialized) {
            var profileData = ProfileHandler.loadedProfileData;
            if (profileData != null) {
                // A profile code other than these three leaves Language uninitialized here.
                switch (profileData.language) {
                    case "en_gb": Language.Load(LanguageZone.English_UK); break;
                    case "pt_pt": Language.Load(LanguageZone.Portuguese_PT); break;
                    case "de_de": Language.Load(LanguageZone.German_DE); break;
                }
            } else {
                Language.Load(LanguageZone.English_UK);
            }
        }
    }

}
