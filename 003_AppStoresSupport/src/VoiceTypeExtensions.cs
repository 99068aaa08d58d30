/*
 * Looks up the display text for each voice type through Language.Get.
 */
using System;

public static class VoiceTypeExtensions
{
    public static string ToLocalizedName(this VoiceType voiceType)
    {
        switch (voiceType)
        {
            case VoiceType.Notes:
                return Language.Get("voice-notes");

            case VoiceType.Mama:
                return Language.Get("voice-mama");

            case VoiceType.Papa:
                return Language.Get("voice-papa");

            case VoiceType.Glockenspiel:
                return Language.Get("voice-glockenspiel");

            default:
                // Unlisted values give an empty string instead of throwing, unlike the MujiType
                // and note-name lookups.
                return String.Empty;
        }
    }
}
