/*
 * Maps a MujiType to the resources, colours and text the game shows for it. Prefabs and outlines
 * are loaded by base tone, the enum value modulo 7. Voice clips, tone names and colours use the
 * full value, so Do2 gets its own clip and colour entry. Colours come from the active user
 * settings' preset, except ToTertiaryColor, which picks from the fixed NoteColors table.
 * Note-name, voice and colour choices are resolved by switches that throw on values they do not
 * list.
 */
using System;
using UnityEngine;

public static class MujiTypeExtensionMethods
{
    //get the "tone" i.e. do,re,mi so that mujiType mod is the "do/c" and not something 2o or whatever. Mujis in higher octaves return their "do/mi/re/etc." based on their position within all muji types rather than being pushed up to the muji types representing a higher octave.
    public static int GetBaseIndexByMujiType(this MujiType type)
    {
        // E.g. value 9 gives 2, the same tone as value 2.
        return ((int)type) % 7;
    }

    public static GameObject MujiTypeToPrefab(this MujiType type)
    {
        // Casting the base index back to MujiType makes the path use that member's name, so every
        // octave of a tone loads the same Body prefab.
        return Resources.Load<GameObject>("Prefabs/Mujis/Body " + (MujiType)GetBaseIndexByMujiType(type));
    }
    public static Sprite MujiTypeToOutline(this MujiType type)
    {
        // Uses the same base-tone naming as the prefab, with an " Outline" suffix.
        return Resources.Load<Sprite>("Sprites/Muji Outlines/" + (MujiType)GetBaseIndexByMujiType(type) + " Outline");
    }

    public static AudioClip MujiTypeToLocalizedClip(this MujiType type, VoiceType voiceType, int clipIndex, NoteNamesType noteNames, LanguageType language)
    {
        string path;
        switch (voiceType)
        {
            case VoiceType.Notes:
                string noteNamesPath;
                // Both letter systems share the CDE folder; ToToneName gives them different file
                // names only for Si.
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { noteNamesPath = "CDE"; }
                else { noteNamesPath = "DoReMi"; }
                // E.g. Notes with CDEFGAB and Re loads Audio/Voices/Notes/{zone name}/CDE/D.
                path = string.Format("Audio/Voices/{0}/{1}/{2}/{3}", voiceType, language.ToZoneName(), noteNamesPath, type.ToToneName(noteNames));
                break;

            case VoiceType.Mama:
                // clipIndex is zero-based while the file names count from 1, so index 0 loads the
                // file ending in " 1".
                path = string.Format("Audio/Voices/{0}/{1}/{2} {3}", voiceType, language.ToZoneName(), type.ToString(), clipIndex + 1);
                break;

            case VoiceType.Papa:
                // Same layout as Mama, under the Papa folder.
                path = string.Format("Audio/Voices/{0}/{1}/{2} {3}", voiceType, language.ToZoneName(), type.ToString(), clipIndex + 1);
                break;

            case VoiceType.Glockenspiel:
                // Glockenspiel clips ignore both language and clipIndex.
                path = string.Format("Audio/Voices/{0}/{1}", voiceType, type.ToString());
                break;

            default:
                throw new Exception(string.Format("Unknown {0} {1}", voiceType.GetType(), voiceType));
        }

        // Resources.Load returns null when nothing exists at the path.
        return Resources.Load<AudioClip>(path);
    }

    static string ToToneName(this MujiType type, NoteNamesType noteNames)
    {
        // Letter systems get letters and syllable systems get syllables. Do2 gets its own name
        // with a 2 suffix, and only Si has a different name in each of the four systems.
        switch (type)
        {
            case MujiType.Do:
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { return "C"; }
                else { return "Do"; }

            case MujiType.Do2:
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { return "C2"; }
                else { return "Do2"; }

            case MujiType.Re:
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { return "D"; }
                else { return "Re"; }

            case MujiType.Mi:
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { return "E"; }
                else { return "Mi"; }

            case MujiType.Fa:
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { return "F"; }
                else { return "Fa"; }

            case MujiType.Sol:
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { return "G"; }
                else { return "Sol"; }

            case MujiType.La:
                if (noteNames == NoteNamesType.CDEFGAB || noteNames == NoteNamesType.CDEFGAH) { return "A"; }
                else { return "La"; }

            case MujiType.Si:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                        return "B";

                    case NoteNamesType.CDEFGAH:
                        return "H";

                    case NoteNamesType.DoReMiFaSolLaSi:
                        return "Si";

                    case NoteNamesType.DoReMiFaSolLaTi:
                        return "Ti";

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }

            default:
                throw new Exception(string.Format("Unknown {0} {1}", type.GetType(), type));
        }
    }


    public static string ToLocalizedName(this MujiType type, NoteNamesType noteNames)
    {
        switch (type)
        {
            // Do and Do2 share one key, so both octaves show the same name.
            case MujiType.Do:
            case MujiType.Do2:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                    case NoteNamesType.CDEFGAH:
                        return Language.Get("note-c");

                    case NoteNamesType.DoReMiFaSolLaSi:
                    case NoteNamesType.DoReMiFaSolLaTi:
                        return Language.Get("note-do");

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }

            case MujiType.Re:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                    case NoteNamesType.CDEFGAH:
                        return Language.Get("note-d");

                    case NoteNamesType.DoReMiFaSolLaSi:
                    case NoteNamesType.DoReMiFaSolLaTi:
                        return Language.Get("note-re");

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }

            case MujiType.Mi:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                    case NoteNamesType.CDEFGAH:
                        return Language.Get("note-e");

                    case NoteNamesType.DoReMiFaSolLaSi:
                    case NoteNamesType.DoReMiFaSolLaTi:
                        return Language.Get("note-mi");

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }

            case MujiType.Fa:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                    case NoteNamesType.CDEFGAH:
                        return Language.Get("note-f");

                    case NoteNamesType.DoReMiFaSolLaSi:
                    case NoteNamesType.DoReMiFaSolLaTi:
                        return Language.Get("note-fa");

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }

            case MujiType.Sol:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                    case NoteNamesType.CDEFGAH:
                        return Language.Get("note-g");

                    case NoteNamesType.DoReMiFaSolLaSi:
                    case NoteNamesType.DoReMiFaSolLaTi:
                        return Language.Get("note-sol");

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }

            case MujiType.La:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                    case NoteNamesType.CDEFGAH:
                        return Language.Get("note-a");
                    case NoteNamesType.DoReMiFaSolLaSi:
                    case NoteNamesType.DoReMiFaSolLaTi:
                        return Language.Get("note-la");

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }
                    

            // Si is the only tone with a separate key for each of the four naming systems.
            case MujiType.Si:
                switch (noteNames)
                {
                    case NoteNamesType.CDEFGAB:
                        return Language.Get("note-b");

                    case NoteNamesType.CDEFGAH:
                        return Language.Get("note-b-h");

                    case NoteNamesType.DoReMiFaSolLaSi:
                        return Language.Get("note-si");

                    case NoteNamesType.DoReMiFaSolLaTi:
                        return Language.Get("note-ti");

                    default:
                        throw new Exception(string.Format("Unknown {0} {1}", noteNames.GetType(), noteNames));
                }

            default:
                throw new Exception(string.Format("Unknown {0} {1}", type.GetType(), type));
        }
    }






    /// <summary>
    /// The main colour with the given alpha; with none, fully opaque.
    /// </summary>
    public static Color MujiTypeToColor(this MujiType type, float alpha = 1f)
    {
        // ToMainColor reads the active settings' preset; Color is a struct, so setting alpha
        // changes only this copy.
        Color color = type.ToMainColor();
        color.a = alpha;
        return color;
    }

    public static string MujiTypeToLocalizedName(this MujiType type, NoteNamesType noteNames)
    {
        return type.ToLocalizedName(noteNames);
    }

    public static Color[] MujiTypeToComplemetaryColors(this MujiType type)
    {
        return type.ToComplementaryColors();
    }

    /// <summary>
    /// Where the note name and its particles sit, from the Muji's toggle: above it, the same for
    /// every Muji.
    /// </summary>
    public static Vector2 MujiTypeToTextDisplacement(this MujiType type)
    {
        return new Vector2(0f, 100f);
    }

    /// <summary>
    /// The name of the Muji's song, as the karaoke sheet lists it: the Muji's own name.
    /// </summary>
    public static string MujiTypeToSongName(this MujiType type)
    {
        return type.ToString();
    }

    /// <summary>
    /// The song's intro, played once before the loop, beside the idle music ("Audio/Music/Music
    /// Idle").
    /// </summary>
    public static string StartClipPath(this MujiType type)
    {
        // E.g. Do gives "Audio/Music/Music Do Start".
        return "Audio/Music/Music " + type.MujiTypeToSongName() + " Start";
    }

    public static string LoopClipPath(this MujiType type)
    {
        // E.g. Do gives "Audio/Music/Music Do Loop".
        return "Audio/Music/Music " + type.MujiTypeToSongName() + " Loop";
    }

    /// <summary>
    /// The normalized times of the awakening animation at which the microphone bar reaches its two
    /// separators. They are the separators' own heights, so the bar fills at an even pace with the
    /// animation.
    /// </summary>
    public static float[] MujiAwakeningAnimationPhasesTimes(this MujiType type)
    {
        // Clone returns a new array, so callers can change the result without altering the shared
        // separator locations.
        return (float[])BarsController.microphoneSeparatorLocations.Clone();
    }

    public static Color ToMainColor(this MujiType type)
    {
        // Settings are read on every call, so a preset change applies to the next lookup; the full
        // enum value, not the base tone, indexes the preset.
        UserSettings settings = UserSettings.Active;
        NoteColorsPreset colorsPreset = settings.NoteColorsPreset;
        return colorsPreset.ToColorArray((int)type).Main;
    }

    public static Color ToSecondaryColor(this MujiType type)
    {
        // Same lookup as ToMainColor, taking the Secondary entry.
        UserSettings settings = UserSettings.Active;
        NoteColorsPreset colorsPreset = settings.NoteColorsPreset;
        return colorsPreset.ToColorArray((int)type).Secondary;
    }

    public static Color[] ToComplementaryColors(this MujiType type)
    {
        UserSettings settings = UserSettings.Active;
        NoteColorsPreset colorsPreset = settings.NoteColorsPreset;
        return colorsPreset.ToColorArray((int)type).Complementary;
    }

    //used for the second shape in various 2-shape Mujis.
    public static Color ToTertiaryColor(this MujiType type, Color mainColor)
    {
        // Re, Fa, Sol and Si return a default colour unless mainColor already equals it, in which
        // case they return another one. Si also switches for two further main colours.
        switch (type)
        {
            case MujiType.Re:
                // Color.Equals compares every component exactly, so a main colour with a changed
                // alpha, e.g. from MujiTypeToColor(0.5f), takes the else branch.
                if (mainColor.Equals(NoteColors.Colors[2].Main)) { return NoteColors.Colors[4].Main; }
                else { return NoteColors.Colors[2].Main; }

            case MujiType.Mi:
                if (mainColor.Equals(NoteColors.Colors[2].Main)) { return NoteColors.Colors[4].Secondary; }
                else { return NoteColors.Colors[NoteColors.GetColorIndex(mainColor)].Main; }

            case MujiType.Fa:
                if (mainColor.Equals(NoteColors.Colors[5].Main)) { return Color.white; }
                else { return NoteColors.Colors[5].Main; }

            case MujiType.Sol:
                if (mainColor.Equals(NoteColors.Colors[5].Main)) { return NoteColors.Colors[5].Secondary; }
                else { return NoteColors.Colors[5].Main; }

            case MujiType.Si:
                if (mainColor.Equals(NoteColors.Colors[4].Main)) { return NoteColors.Colors[2].Main; }
                else if (mainColor.Equals(NoteColors.Colors[5].Main)) { return NoteColors.Colors[5].Secondary; }
                else if (mainColor.Equals(NoteColors.Colors[6].Main)) { return NoteColors.Colors[6].Secondary; }
                else { return NoteColors.Colors[5].Main; }


            // Do, Do2 and La have no case here and throw, as does any other unlisted type.
            default:
                throw new Exception(string.Format("Unknown {0} {1}", type.GetType(), type));

        }
    }
}
