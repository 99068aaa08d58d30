/// <summary>
/// Extension methods on Instrument. ToLocalizedName looks up the key "instrument-" plus the enum
/// name, and GetFrequencyRange outputs fixed bounds for Ukulele and Guitar and -1 for both bounds
/// on any other instrument.
/// </summary>
public static class InstrumentExtensions {
    public static string ToLocalizedName(this Instrument instrument) {
        return Language.Get("instrument-" + instrument.ToString());
    }

    public static void GetFrequencyRange(this Instrument instrument, out float minFrequency, out float maxFrequency) {
        minFrequency = -1;
        maxFrequency = -1;

        switch (instrument) {
        case Instrument.Ukulele:
            minFrequency = 254.15276f;
            maxFrequency = 1281.4813f;
            break;
        case Instrument.Guitar:
            minFrequency = 80.0639508f;
            maxFrequency = 1141.49622f;
            break;
        }
    }
}
