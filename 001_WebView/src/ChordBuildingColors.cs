/*
 * Maps the seven natural note steps to named colors under a color scheme, and expands each named
 * color into a six-color building palette plus a text color. A caller passes a StepType to
 * GetBuildingColors, which picks the scheme from GetUserColorScheme and looks the step up in that
 * scheme's dictionary. The resulting ColorNameType then goes to the palette switch.
 * GetMainChordColors first reduces a step and its alteration to a semitone, then runs one or two
 * natural steps through that same path. Each scheme getter builds a new dictionary on every call.
 */
using System.Collections.Generic;
using UnityEngine;

using Color = UnityEngine.Color;
using Random = UnityEngine.Random;

public static class ChordBuildingColors {
    /// <summary>
    /// Maps each scheme to a localization key rather than display text; GetColorSchemeName resolves
    /// the key through Language.Get.
    /// </summary>
    public static Dictionary<ColorScheme, string> colorSchemeLocalizedName = new Dictionary<ColorScheme, string>() {
        { ColorScheme.Classplash, "colorscheme_classplash" },
        { ColorScheme.Boomwhackers, "colorscheme_boomwhackers" },
        { ColorScheme.Custom, "colorscheme_custom" },
        { ColorScheme.Colorblind, "colorscheme_colorblind" },
    };
    /// <summary>
    /// In the Custom branch of GetBuildingColors(StepType, bool), a step missing from these keys,
    /// such as StepType.None, leads to an exception naming the step.
    /// </summary>
    private static readonly Dictionary<StepType, ColorNameType> stepTypeToCustomColorNameType = new Dictionary<StepType, ColorNameType>() {
        { StepType.C, ColorNameType.Brown_Honey },
        { StepType.D, ColorNameType.Grey },
        { StepType.E, ColorNameType.Grey_Dark },
        { StepType.F, ColorNameType.Grey_Light },
        { StepType.G, ColorNameType.Grey_Medium },
        { StepType.A, ColorNameType.Black },
        { StepType.B, ColorNameType.Purple_Dark },
    };
    /// <summary>
    /// Light text color, chosen when ComputeColorLum of a palette's fill is at or below 0.355 in
    /// GetBuildingColors.
    /// </summary>
    private static readonly Color ChordTextColorLight = new Color(0.9607844f, 0.9294118f, 0.5960785f);
    /// <summary>
    /// Near-black text color, chosen when the fill's ComputeColorLum is above 0.355.
    /// </summary>
    private static readonly Color ChordTextColorDark = new Color(0.1176471f, 0.1176471f, 0.1176471f);

    /// <summary>
    /// Returns the fixed value Classplash, so the scheme switch in GetBuildingColors(StepType,
    /// bool) resolves steps through GetClassplashColorDictionary.
    /// </summary>
    public static ColorScheme GetUserColorScheme() {
        return ColorScheme.Classplash;
    }

    /// <summary>
    /// The ContainsKey guard avoids a KeyNotFoundException from the indexer; a scheme with no key
    /// in the map yields the literal error text instead of a localized string.
    /// </summary>
    public static string GetColorSchemeName(ColorScheme cs) {
        if (colorSchemeLocalizedName.ContainsKey(cs)) {
            return Language.Get(colorSchemeLocalizedName[cs]);
        }
        return "UNKNOWN COLOR ERROR";
    }

    public static void SetStepTypeCustomColor(StepType step, ColorNameType col) {

    }

    public static Dictionary<StepType, ColorNameType> GetCustomColorDictionary() {
        return null;
    }

    /// <summary>
    /// Builds a new dictionary on each call, so a caller may change the returned map without
    /// affecting later lookups. Only C to B are keys; StepType.None is not, so it makes the indexer
    /// in GetBuildingColors throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<StepType, ColorNameType> GetClassplashColorDictionary() {
        Dictionary<StepType, ColorNameType> col = new Dictionary<StepType, ColorNameType>();
        col.Add(StepType.C, ColorNameType.Red);
        col.Add(StepType.D, ColorNameType.Green);
        col.Add(StepType.E, ColorNameType.Yellow);
        col.Add(StepType.F, ColorNameType.Blue);
        col.Add(StepType.G, ColorNameType.Orange);
        col.Add(StepType.A, ColorNameType.Grey);
        col.Add(StepType.B, ColorNameType.Purple);

        return col;
    }
    /// <summary>
    /// Same shape as the Classplash map with a different assignment; A and B both land in the
    /// purple family, Purple_Dark and Purple.
    /// </summary>
    public static Dictionary<StepType, ColorNameType> GetBoomwhackersColorDictionary() {
        Dictionary<StepType, ColorNameType> col = new Dictionary<StepType, ColorNameType>();
        col.Add(StepType.C, ColorNameType.Red);
        col.Add(StepType.D, ColorNameType.Orange);
        col.Add(StepType.E, ColorNameType.Yellow_Toasted);
        col.Add(StepType.F, ColorNameType.Green_Light);
        col.Add(StepType.G, ColorNameType.Blue);
        col.Add(StepType.A, ColorNameType.Purple_Dark);
        col.Add(StepType.B, ColorNameType.Purple);

        return col;
    }
    /// <summary>
    /// Colorblind assignment: C and D are blues, then Purple, Pink, Orange, Yellow and White, so no
    /// two steps share a named color.
    /// </summary>
    public static Dictionary<StepType, ColorNameType> GetColorblindColorDictionary() {
        Dictionary<StepType, ColorNameType> col = new Dictionary<StepType, ColorNameType>();
        col.Add(StepType.C, ColorNameType.Blue_Dark);
        col.Add(StepType.D, ColorNameType.Blue);
        col.Add(StepType.E, ColorNameType.Purple);
        col.Add(StepType.F, ColorNameType.Pink);
        col.Add(StepType.G, ColorNameType.Orange);
        col.Add(StepType.A, ColorNameType.Yellow);
        col.Add(StepType.B, ColorNameType.White);

        return col;
    }

    /// <summary>
    /// Weights the channels by 0.299, 0.587 and 0.114, squares each weighted value and returns the
    /// square root of their sum. Pure white gives sqrt(0.0894 + 0.3446 + 0.0130), about 0.669, the
    /// largest possible result for channels in 0 to 1; black gives 0.
    /// </summary>
    private static float ComputeColorLum(Color c) {
        return Mathf.Sqrt(Mathf.Pow(0.299f * c.r, 2) + Mathf.Pow(0.587f * c.g, 2) + Mathf.Pow(0.114f * c.b, 2));
    }

    /// <summary>
    /// Expands a named color into a palette of two line colors, a shine color, two shadow colors
    /// and the main fill Chord6ColoursColor. Any name without a case here throws, with the enum
    /// type and value in the message.
    /// </summary>
    public static BuildingColors GetBuildingColors(ColorNameType colorNameType) {
        BuildingColors bcol;
        switch (colorNameType) {
        case ColorNameType.White:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(173, 153, 162),
                Chord2LinesColor = GetColor(234, 220, 226),
                Chord3ShineColor = GetColor(255, 255, 20),
                Chord4ShadowColor = GetColor(250, 251, 196),
                Chord5ShadowColor = GetColor(254, 201, 225),
                Chord6ColoursColor = GetColor(255, 255, 255)
            };
            break;
        case ColorNameType.Yellow_Light:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(94, 70, 18),
                Chord2LinesColor = GetColor(232, 195, 5),
                Chord3ShineColor = GetColor(255, 254, 5),
                Chord4ShadowColor = GetColor(247, 255, 178),
                Chord5ShadowColor = GetColor(255, 187, 56),
                Chord6ColoursColor = GetColor(255, 240, 60)
            };
            break;
        case ColorNameType.Yellow:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(84, 60, 9),
                Chord2LinesColor = GetColor(218, 182, 2),
                Chord3ShineColor = GetColor(255, 250, 106),
                Chord4ShadowColor = GetColor(239, 249, 156),
                Chord5ShadowColor = GetColor(253, 168, 10),
                Chord6ColoursColor = GetColor(248, 209, 0)
            };
            break;
        case ColorNameType.Yellow_Toasted:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(107, 55, 18),
                Chord2LinesColor = GetColor(235, 154, 47),
                Chord3ShineColor = GetColor(255, 250, 5),
                Chord4ShadowColor = GetColor(255, 252, 200),
                Chord5ShadowColor = GetColor(221, 138, 131),
                Chord6ColoursColor = GetColor(255, 189, 68)
            };
            break;
        case ColorNameType.Orange:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(95, 49, 14),
                Chord2LinesColor = GetColor(212, 126, 14),
                Chord3ShineColor = GetColor(255, 228, 0),
                Chord4ShadowColor = GetColor(240, 236, 157),
                Chord5ShadowColor = GetColor(175, 132, 170),
                Chord6ColoursColor = GetColor(254, 148, 11)
            };
            break;
        case ColorNameType.Orange_Light:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(87, 30, 23),
                Chord2LinesColor = GetColor(226, 103, 35),
                Chord3ShineColor = GetColor(254, 244, 3),
                Chord4ShadowColor = GetColor(240, 216, 157),
                Chord5ShadowColor = GetColor(152, 100, 193),
                Chord6ColoursColor = GetColor(243, 120, 32)
            };
            break;
        case ColorNameType.Red:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(86, 0, 40),
                Chord2LinesColor = GetColor(175, 3, 26),
                Chord3ShineColor = GetColor(255, 168, 0),
                Chord4ShadowColor = GetColor(255, 148, 34),
                Chord5ShadowColor = GetColor(130, 0, 61),
                Chord6ColoursColor = GetColor(234, 10, 42)
            };
            break;
        case ColorNameType.Red_Dark:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(86, 0, 40),
                Chord2LinesColor = GetColor(148, 7, 14),
                Chord3ShineColor = GetColor(240, 239, 3),
                Chord4ShadowColor = GetColor(195, 99, 60),
                Chord5ShadowColor = GetColor(100, 0, 47),
                Chord6ColoursColor = GetColor(187, 0, 0)
            };
            break;
        case ColorNameType.Pink:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(81, 11, 62),
                Chord2LinesColor = GetColor(212, 16, 122),
                Chord3ShineColor = GetColor(255, 239, 10),
                Chord4ShadowColor = GetColor(238, 176, 173),
                Chord5ShadowColor = GetColor(159, 71, 170),
                Chord6ColoursColor = GetColor(255, 67, 116)
            };
            break;
        case ColorNameType.Purple_Light:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(67, 14, 54),
                Chord2LinesColor = GetColor(187, 68, 99),
                Chord3ShineColor = GetColor(251, 243, 17),
                Chord4ShadowColor = GetColor(245, 174, 207),
                Chord5ShadowColor = GetColor(182, 54, 54),
                Chord6ColoursColor = GetColor(206, 105, 220)
            };
            break;
        case ColorNameType.Purple:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(63, 5, 72),
                Chord2LinesColor = GetColor(127, 56, 137),
                Chord3ShineColor = GetColor(255, 162, 0),
                Chord4ShadowColor = GetColor(167, 159, 242),
                Chord5ShadowColor = GetColor(127, 56, 86),
                Chord6ColoursColor = GetColor(163, 85, 174)
            };
            break;
        case ColorNameType.Purple_Dark:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(64, 19, 92),
                Chord2LinesColor = GetColor(91, 49, 118),
                Chord3ShineColor = GetColor(242, 237, 13),
                Chord4ShadowColor = GetColor(110, 107, 172),
                Chord5ShadowColor = GetColor(96, 42, 55),
                Chord6ColoursColor = GetColor(112, 55, 148)
            };
            break;
        case ColorNameType.Green_Light:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(88, 91, 1),
                Chord2LinesColor = GetColor(135, 182, 5),
                Chord3ShineColor = GetColor(250, 254, 3),
                Chord4ShadowColor = GetColor(248, 255, 126),
                Chord5ShadowColor = GetColor(122, 192, 47),
                Chord6ColoursColor = GetColor(192, 249, 35)
            };
            break;
        case ColorNameType.Green:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(3, 80, 11),
                Chord2LinesColor = GetColor(106, 158, 1),
                Chord3ShineColor = GetColor(233, 242, 1),
                Chord4ShadowColor = GetColor(184, 236, 57),
                Chord5ShadowColor = GetColor(48, 143, 58),
                Chord6ColoursColor = GetColor(127, 188, 3)
            };
            break;
        case ColorNameType.Green_Swamp:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(47, 61, 12),
                Chord2LinesColor = GetColor(103, 104, 14),
                Chord3ShineColor = GetColor(243, 246, 1),
                Chord4ShadowColor = GetColor(190, 211, 50),
                Chord5ShadowColor = GetColor(126, 97, 41),
                Chord6ColoursColor = GetColor(103, 135, 15)
            };
            break;
        case ColorNameType.Blue_Light:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(28, 72, 106),
                Chord2LinesColor = GetColor(94, 183, 224),
                Chord3ShineColor = GetColor(239, 250, 23),
                Chord4ShadowColor = GetColor(195, 248, 229),
                Chord5ShadowColor = GetColor(72, 143, 229),
                Chord6ColoursColor = GetColor(86, 208, 237)
            };
            break;
        case ColorNameType.Blue:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(5, 32, 97),
                Chord2LinesColor = GetColor(60, 127, 207),
                Chord3ShineColor = GetColor(255, 240, 0),
                Chord4ShadowColor = GetColor(105, 185, 190),
                Chord5ShadowColor = GetColor(76, 79, 169),
                Chord6ColoursColor = GetColor(72, 143, 229)
            };
            break;
        case ColorNameType.Blue_Dark:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(0, 24, 82),
                Chord2LinesColor = GetColor(12, 56, 138),
                Chord3ShineColor = GetColor(193, 194, 48),
                Chord4ShadowColor = GetColor(84, 158, 182),
                Chord5ShadowColor = GetColor(60, 32, 132),
                Chord6ColoursColor = GetColor(51, 73, 158)
            };
            break;
        case ColorNameType.Brown_Honey:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(91, 51, 45),
                Chord2LinesColor = GetColor(186, 114, 0),
                Chord3ShineColor = GetColor(249, 244, 0),
                Chord4ShadowColor = GetColor(238, 205, 116),
                Chord5ShadowColor = GetColor(172, 99, 77),
                Chord6ColoursColor = GetColor(204, 155, 0)
            };
            break;
        case ColorNameType.Brown:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(61, 27, 27),
                Chord2LinesColor = GetColor(155, 47, 10),
                Chord3ShineColor = GetColor(246, 235, 3),
                Chord4ShadowColor = GetColor(202, 145, 84),
                Chord5ShadowColor = GetColor(143, 21, 19),
                Chord6ColoursColor = GetColor(170, 73, 29)
            };
            break;
        case ColorNameType.Brown_Dark:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(56, 27, 19),
                Chord2LinesColor = GetColor(73, 27, 0),
                Chord3ShineColor = GetColor(208, 191, 4),
                Chord4ShadowColor = GetColor(155, 98, 0),
                Chord5ShadowColor = GetColor(88, 10, 6),
                Chord6ColoursColor = GetColor(96, 39, 14)
            };
            break;
        case ColorNameType.Grey:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(54, 54, 54),
                Chord2LinesColor = GetColor(188, 197, 207),
                Chord3ShineColor = GetColor(252, 244, 114),
                Chord4ShadowColor = GetColor(247, 253, 200),
                Chord5ShadowColor = GetColor(175, 158, 201),
                Chord6ColoursColor = GetColor(220, 227, 236)
            };
            break;
        case ColorNameType.Grey_Light:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(50, 50, 37),
                Chord2LinesColor = GetColor(111, 111, 87),
                Chord3ShineColor = GetColor(243, 243, 13),
                Chord4ShadowColor = GetColor(179, 164, 104),
                Chord5ShadowColor = GetColor(124, 95, 75),
                Chord6ColoursColor = GetColor(134, 134, 134)
            };
            break;
        case ColorNameType.Grey_Medium:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(37, 37, 24),
                Chord2LinesColor = GetColor(79, 73, 30),
                Chord3ShineColor = GetColor(204, 204, 28),
                Chord4ShadowColor = GetColor(139, 128, 81),
                Chord5ShadowColor = GetColor(95, 66, 57),
                Chord6ColoursColor = GetColor(91, 91, 91)
            };
            break;
        case ColorNameType.Grey_Dark:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(25, 25, 15),
                Chord2LinesColor = GetColor(43, 41, 23),
                Chord3ShineColor = GetColor(192, 192, 19),
                Chord4ShadowColor = GetColor(107, 98, 57),
                Chord5ShadowColor = GetColor(60, 43, 38),
                Chord6ColoursColor = GetColor(58, 58, 58)
            };
            break;
        case ColorNameType.Black:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(0, 0, 0),
                Chord2LinesColor = GetColor(18, 2, 5),
                Chord3ShineColor = GetColor(189, 189, 6),
                Chord4ShadowColor = GetColor(58, 58, 58),
                Chord5ShadowColor = GetColor(33, 10, 0),
                Chord6ColoursColor = GetColor(20, 20, 20)
            };
            break;
        // Translucent palette: GetColor maps alpha 63.75 to 0.25 and 51 to 0.2, and both shadows
        // are black with zero alpha.
        case ColorNameType.Locked_Chord:
            bcol = new BuildingColors() {
                Chord1LinesColor = GetColor(33, 57, 77, 63.75f),
                Chord2LinesColor = GetColor(33, 57, 77, 63.75f),
                Chord3ShineColor = GetColor(253, 216, 3, 63.75f),
                Chord4ShadowColor = GetColor(0, 0, 0, 0),
                Chord5ShadowColor = GetColor(0, 0, 0, 0),
                Chord6ColoursColor = GetColor(33, 57, 77, 51)
            };
            break;
        default:
            throw new System.Exception(string.Format("Unknown {0} {1}", colorNameType.GetType(), colorNameType));
        }

        // This runs after the switch, so every case derives its text color from its own fill.
        // Purple's fill (163, 85, 174) gives weighted squares of about 0.0365, 0.0383 and 0.0061,
        // whose root of about 0.284 is below 0.355, so light text is chosen. Yellow's fill (248,
        // 209, 0) gives about 0.562, so dark text is chosen.
        bcol.Chord7TextColor = ComputeColorLum(bcol.Chord6ColoursColor) > 0.355f ? ChordTextColorDark : ChordTextColorLight;

        return bcol;
    }

    /// <summary>
    /// Scales 0 to 255 channel values to Unity's 0 to 1 range. Alpha defaults to 255, which means
    /// fully opaque, and is a float so fractional inputs work: 63.75 becomes 0.25.
    /// </summary>
    private static Color GetColor(int r, int g, int b, float a = 255) {
        return new Color((r / 255f), (g / 255f), (b / 255f), (a / 255f));
    }

    /// <summary>
    /// Resolves a step to a palette in three stages: the locked override, then the scheme
    /// dictionary, then the ColorNameType switch.
    /// </summary>
    public static BuildingColors GetBuildingColors(StepType stepType, bool isLocked = false) {
        // The locked flag takes precedence over the scheme, so every locked step gets the same
        // translucent palette whatever its step.
        if (isLocked)
            return GetBuildingColors(ColorNameType.Locked_Chord);

        switch (GetUserColorScheme()) {
        case ColorScheme.Classplash:
            return GetBuildingColors(GetClassplashColorDictionary()[stepType]);
        case ColorScheme.Boomwhackers:
            return GetBuildingColors(GetBoomwhackersColorDictionary()[stepType]);
        case ColorScheme.Custom:
            // The step is checked against stepTypeToCustomColorNameType before
            // GetCustomColorDictionary is indexed; a step not among those keys throws an exception
            // naming it.
            if (stepTypeToCustomColorNameType.ContainsKey(stepType)) {
                return GetBuildingColors(GetCustomColorDictionary()[stepType]);
            }
            throw new System.Exception(string.Format("Unknown {0} {1}", stepType.GetType(), stepType));
        case ColorScheme.Colorblind:
            return GetBuildingColors(GetColorblindColorDictionary()[stepType]);
        // Reached only for a scheme value outside the four cases; it logs a warning and returns
        // the locked palette instead of throwing.
        default:
            Debug.LogWarning("Color scheme can not be null!");
            return GetBuildingColors(ColorNameType.Locked_Chord);
        }
    }

    /// <summary>
    /// Gives the fill colors for a chord root. A natural note yields the same color in both
    /// outputs, while an altered note yields the fills of two adjacent natural steps. Both outputs
    /// use the current scheme with isLocked false.
    /// </summary>
    public static void GetMainChordColors(StepType rootStep, int alterStep, out UnityEngine.Color rootColor, out UnityEngine.Color alterColor) {
        // The switch below accepts only 0 to 11; any other value returned by
        // MusicUtils.ConvertStepAndAlterToSemitone throws.
        int semitone = MusicUtils.ConvertStepAndAlterToSemitone(rootStep, alterStep);
        StepType rootStepColor;
        StepType alterStepColor = StepType.None;
        // Semitones 1, 3, 6, 8 and 10 pair a natural step with the one above it; for example, 6
        // gives F as the root step and G as the alteration step.
        switch (semitone) {
        case 0:
            rootStepColor = StepType.C;
            break;
        case 1:
            rootStepColor = StepType.C;
            alterStepColor = StepType.D;
            break;
        case 2:
            rootStepColor = StepType.D;
            break;
        case 3:
            rootStepColor = StepType.D;
            alterStepColor = StepType.E;
            break;
        // With alterStep 0 this is plain E; with any other alterStep, E is paired with the step
        // above it, F.
        case 4:
            if (alterStep == 0)
                rootStepColor = StepType.E;
            else {
                rootStepColor = StepType.E;
                alterStepColor = StepType.F;
            }
            break;
        case 5:
            rootStepColor = StepType.F;
            break;
        case 6:
            rootStepColor = StepType.F;
            alterStepColor = StepType.G;
            break;
        case 7:
            rootStepColor = StepType.G;
            break;
        case 8:
            rootStepColor = StepType.G;
            alterStepColor = StepType.A;
            break;
        case 9:
            rootStepColor = StepType.A;
            break;
        case 10:
            rootStepColor = StepType.A;
            alterStepColor = StepType.B;
            break;
        case 11:
            // With alterStep 0 this is plain B; otherwise it pairs with C, wrapping around to the
            // bottom of the step order.
            if (alterStep == 0)
                rootStepColor = StepType.B;
            else {
                rootStepColor = StepType.B;
                alterStepColor = StepType.C;
            }
            break;
        default:
            throw new System.Exception(string.Format("Unknown {0} {1}", semitone.GetType(), semitone));
        }

        // Unpaired semitones reuse the root step, so both outputs are always assigned and are
        // equal.
        if (alterStepColor == StepType.None)
            alterStepColor = rootStepColor;

        // With alterStep -1 the pair is swapped, so rootColor takes the upper step. Semitone 1
        // with alterStep -1 gives rootColor from D and alterColor from C; semitone 1 with
        // alterStep 1 gives rootColor from C and alterColor from D.
        if (alterStep == -1) {
            rootColor = ChordBuildingColors.GetBuildingColors(alterStepColor).Chord6ColoursColor;
            alterColor = ChordBuildingColors.GetBuildingColors(rootStepColor).Chord6ColoursColor;
        }
        else {
            rootColor = ChordBuildingColors.GetBuildingColors(rootStepColor).Chord6ColoursColor;
            alterColor = ChordBuildingColors.GetBuildingColors(alterStepColor).Chord6ColoursColor;
        }
    }
}
