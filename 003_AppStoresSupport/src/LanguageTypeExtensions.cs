using System;

public static class LanguageTypeExtensions
{
    // The other spellings of LanguageType values (LanguageType.enGB, LanguageType.it). They are
    // not enum members, so that Enum.GetValues gives each language once.
    extension(LanguageType)
    {
        /// <summary>
        /// LanguageType.English.
        /// </summary>
        public static LanguageType enGB => LanguageType.English;

        /// <summary>
        /// LanguageType.Italian.
        /// </summary>
        public static LanguageType it => LanguageType.Italian;
    }

    /// <summary>
    /// Returns the zone of the language, the column of the localisation table ("en-GB").
    /// </summary>
    public static string ToZoneName(this LanguageType language)
    {
        switch (language)
        {
            case LanguageType.English:
                return "en-GB";

            case LanguageType.German:
                return "de-DE";

            case LanguageType.Spanish:
                return "es-ES";

            case LanguageType.Italian:
                return "it-IT";

            default:
                throw new Exception(string.Format("Unknown {0} {1}", language.GetType(), language));
        }
    }

    /// <summary>
    /// The same as ToZoneName.
    /// </summary>
    public static string ToZone(this LanguageType language)
    {
        return language.ToZoneName();
    }

    /// <summary>
    /// Returns the name of the language in that language.
    /// </summary>
    public static string ToNativeName(this LanguageType language)
    {
        switch (language)
        {
            case LanguageType.English:
                return "English";

            case LanguageType.German:
                return "Deutsch";

            case LanguageType.Spanish:
                return "Español";

            case LanguageType.Italian:
                return "Italiano";

            default:
                throw new Exception(string.Format("Unknown {0} {1}", language.GetType(), language));
        }
    }

    /// <summary>
    /// Returns the name of the language in the loaded language; the key is "language-" and the
    /// zone in lower case, e.g. "language-en-gb".
    /// </summary>
    public static string ToLocalizedName(this LanguageType language)
    {
        return Language.Get("language-" + language.ToZoneName().ToLower());
    }
}
