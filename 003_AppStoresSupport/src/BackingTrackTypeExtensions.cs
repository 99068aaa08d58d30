/*
 * Maps each backing track enum value to a display name, an internal name, a tempo in beats per
 * minute and whether it is playable in the demo. Each mapping is a switch that throws for any
 * value it does not list. A new enum member therefore has to be added to all four methods before
 * it can be passed to them. Random is handled only by ToLocalizedName; the other three methods
 * throw for it.
 */
using System;

public static class BackingTrackTypeExtensions
{
    /// <summary>
    /// Only Random is looked up in the language table. The track titles are returned as fixed text
    /// whatever the active language is.
    /// </summary>
    public static string ToLocalizedName(this BackingTrackType backingTrackType)
    {
        switch (backingTrackType)
        {
            case BackingTrackType.Random:
                return Language.Get("backing-track-random");
            case BackingTrackType.CaribbeanDisco:
                return "Caribbean Disco";
            case BackingTrackType.CatchThePirate:
                return "Catch the Pirate";
            case BackingTrackType.HippoLatino:
                return "Hippo Latino";
            case BackingTrackType.JukeBox:
                return "Juke Box";
            case BackingTrackType.Plane:
                return "Plane";
            case BackingTrackType.ReggaeNight:
                return "Reggae Night";
            case BackingTrackType.ShapeTheXylo:
                return "Shape the Xylo";
            case BackingTrackType.StringOrchestra:
                return "String Orchestra";
            case BackingTrackType.TeddyReggae:
                return "Teddy Reggae";
            case BackingTrackType.WakaAfrica:
                return "Waka Africa";
            default:
                // The message names both the enum type and the value that was not matched.
                throw new Exception(string.Format("Unknown {0} {1}", backingTrackType.GetType(), backingTrackType));
        }
    }

    /// <summary>
    /// Returns the same titles as ToLocalizedName but has no Random case, so passing Random here
    /// throws.
    /// </summary>
    public static string ToInternalName(this BackingTrackType backingTrackType)
    {
        switch (backingTrackType)
        {
            case BackingTrackType.CaribbeanDisco:
                return "Caribbean Disco";
            case BackingTrackType.CatchThePirate:
                return "Catch the Pirate";
            case BackingTrackType.HippoLatino:
                return "Hippo Latino";
            case BackingTrackType.JukeBox:
                return "Juke Box";
            case BackingTrackType.Plane:
                return "Plane";
            case BackingTrackType.ReggaeNight:
                return "Reggae Night";
            case BackingTrackType.ShapeTheXylo:
                return "Shape the Xylo";
            case BackingTrackType.StringOrchestra:
                return "String Orchestra";
            case BackingTrackType.TeddyReggae:
                return "Teddy Reggae";
            case BackingTrackType.WakaAfrica:
                return "Waka Africa";
            default:
                throw new Exception(string.Format("Unknown {0} {1}", backingTrackType.GetType(), backingTrackType));
        }
    }

    /// <summary>
    /// Returns a float so that a tempo which is not a whole number can be expressed.
    /// </summary>
    public static float ToBPM(this BackingTrackType backingTrackType)
    {
        switch (backingTrackType)
        {
            case BackingTrackType.CaribbeanDisco:
                return 120f;
            case BackingTrackType.CatchThePirate:
                return 60f;
            case BackingTrackType.HippoLatino:
                return 70f;
            case BackingTrackType.JukeBox:
                // 236 / 3 gives about 78.67 BPM.
                return 236f / 3f;
            case BackingTrackType.Plane:
                return 118f;
            case BackingTrackType.ReggaeNight:
                return 85f;
            case BackingTrackType.ShapeTheXylo:
                return 95f;
            case BackingTrackType.StringOrchestra:
                return 54f;
            case BackingTrackType.TeddyReggae:
                return 90f;
            case BackingTrackType.WakaAfrica:
                return 100f;
            default:
                throw new Exception(string.Format("Unknown {0} {1}", backingTrackType.GetType(), backingTrackType));
        }
    }

    /// <summary>
    /// Four tracks return true and six return false. Every value is listed, so an unlisted value
    /// reaches the exception instead of getting a default answer.
    /// </summary>
    public static bool IsAvailableInDemo(this BackingTrackType backingTrackType)
    {
        switch (backingTrackType)
        {
            case BackingTrackType.JukeBox:
            case BackingTrackType.Plane:
            case BackingTrackType.TeddyReggae:
            case BackingTrackType.WakaAfrica:
                return true;

            case BackingTrackType.CaribbeanDisco:
            case BackingTrackType.CatchThePirate:
            case BackingTrackType.HippoLatino:
            case BackingTrackType.ReggaeNight:
            case BackingTrackType.ShapeTheXylo:
            case BackingTrackType.StringOrchestra:
                return false;

            default:
                throw new Exception(string.Format("Unknown {0} {1}", backingTrackType.GetType(), backingTrackType));
        }
    }
}
