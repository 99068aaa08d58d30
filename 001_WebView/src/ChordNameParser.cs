/*
 * Turns a chord symbol into a Chord object. ChordNameTokenizer first splits the name into
 * ParserTokens, and ChordParsingTree then matches them against a branching token tree that the
 * constructor builds once. The tree has two roots. The main root holds a required root note
 * followed by chord-kind sequences. The extension root holds added or removed degrees, bass notes,
 * sus and alt, and these may start wherever a path can end. Parse follows every matching path in
 * parallel, one token at a time. It then replays each surviving path's callbacks on a fresh Chord
 * and drops paths that stop on a node that does not update the chord. ChooseBestChord ranks the
 * remaining candidates by preference flags, then by fewest degrees, then by fewest altered
 * degrees. The static helpers convert number and accidental tokens into steps, alters, chord kinds
 * and ChordDegree entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Functional;

/// <summary>
/// The tree is built in the constructor and is not modified afterwards. All per-parse state lives
/// in locals of ChordParsingTree.Parse and in the Chord objects it creates.
/// </summary>
public class ChordNameParser
{
    /// <summary>
    /// Built once by SetupChordParsingTree and only read afterwards.
    /// </summary>
    private readonly ChordNameParser.ChordParsingTree tree;

    public ChordNameParser()
    {
        this.tree = this.SetupChordParsingTree();
    }

    /// <summary>
    /// Never returns null. When no path survives, the result is a Chord whose RootStep is
    /// StepType.None. That happens for empty input, for a token order the tree does not accept, and
    /// when Parse abandons the parse because live paths exceed MaxNumberOfPathsDuringParse.
    /// </summary>
    public Chord ParseChord(string chordName, bool doWriteOriginalName = true)
    {
        List<ParserToken> tokens = ChordNameTokenizer.ParseChordNameIntoTokens(chordName);
        // Returns null when no candidate chord remains.
        Chord chord = this.tree.Parse(tokens);

        if (chord == null)
        {   // invalid chord name
            // Marks the result as unparsed instead of returning null, so callers test RootStep
            // against StepType.None.
            chord = new Chord() { RootStep = StepType.None };
        }

        // When the flag is false, OriginalName keeps whatever value a new Chord starts with.
        if (doWriteOriginalName)
        {
            chord.OriginalName = chordName;
        }
        return chord;
    }

    /// <summary>
    /// Deletes every comma, space, parenthesis, tab, carriage return and line feed from the name.
    /// It constructs a new Regex on each call.
    /// </summary>
    private string FilterName(string chordName)
    {
        return new Regex("[, ()\t\n\r ]").Replace(chordName, "");
    }

    /// <summary>
    /// Order matters here. Add locates a parent sequence by walking the nodes already in the tree,
    /// so baseChord and lowerBaseChord must be added before any sequence that names them as parent.
    /// Because baseChord's open parenthesis, accidental, close parenthesis and space nodes are
    /// optional, each kind sequence attached to baseChord is hung after the note, after the
    /// accidental, after the close parenthesis and after the trailing space. Extension sequences
    /// (isExtension true, no parent) hang off the separate extension root.
    /// </summary>
    private ChordNameParser.ChordParsingTree SetupChordParsingTree()
    {
        // Each const is only a shorter name for a ParserToken value, which keeps the sequence
        // tables compact.
        const ParserToken O = ParserToken.OpenParenthesis;
        const ParserToken S = ParserToken.Space;
        const ParserToken C = ParserToken.CloseParenthesis;

        const ParserToken N2 = ParserToken.Number2;
        const ParserToken N3 = ParserToken.Number3;
        const ParserToken N4 = ParserToken.Number4;
        const ParserToken N5 = ParserToken.Number5;
        const ParserToken N6 = ParserToken.Number6;
        const ParserToken N7 = ParserToken.Number7;
        const ParserToken N9 = ParserToken.Number9;
        const ParserToken N11 = ParserToken.Number11;
        const ParserToken N13 = ParserToken.Number13;

        const ParserToken Nt = ParserToken.Natural;
        const ParserToken Ns = ParserToken.Sharpen;
        const ParserToken Nx = ParserToken.DoubleSharpen;
        const ParserToken Nf = ParserToken.Flatten;
        const ParserToken Nb = ParserToken.DoubleFlatten;

        const ParserToken M = ParserToken.Major;
        const ParserToken M7 = ParserToken.Major7;
        const ParserToken A = ParserToken.Augmented;
        const ParserToken _A = ParserToken.AugmentedOrSharpen;
        const ParserToken m = ParserToken.Minor;
        const ParserToken _m = ParserToken.MinorOrFlatten;
        const ParserToken d = ParserToken.Diminished;
        const ParserToken Hd = ParserToken.HalfDiminished;

        const ParserToken Su = ParserToken.Suspended;

        const ParserToken Dom = ParserToken.Dominant;

        const ParserToken Alt = ParserToken.Altered;

        const ParserToken Add = ParserToken.Add;

        const ParserToken Rmv = ParserToken.Remove;

        const ParserToken Com = ParserToken.Comma;

        const ParserToken Nnc = ParserToken.NoteC;
        const ParserToken Nnd = ParserToken.NoteD;
        const ParserToken Nne = ParserToken.NoteE;
        const ParserToken Nnf = ParserToken.NoteF;
        const ParserToken Nng = ParserToken.NoteG;
        const ParserToken Nna = ParserToken.NoteA;
        const ParserToken Nnb = ParserToken.NoteB;

        const ParserToken Nlc = ParserToken.NoteLowerC;
        const ParserToken Nld = ParserToken.NoteLowerD;
        const ParserToken Nle = ParserToken.NoteLowerE;
        const ParserToken Nlf = ParserToken.NoteLowerF;
        const ParserToken Nlg = ParserToken.NoteLowerG;
        const ParserToken Nla = ParserToken.NoteLowerA;
        const ParserToken Nlb = ParserToken.NoteLowerB;

        const ParserToken Slh = ParserToken.Slash;

        // The note groups list the seven note tokens in the same order as the steps they map to,
        // because the callbacks convert a note token by subtracting a fixed offset.
        List<ParserToken> noteGroup =
            new List<ParserToken>() { Nnc, Nnd, Nne, Nnf, Nng, Nna, Nnb };
        List<ParserToken> noteLowerGroup =
            new List<ParserToken>() { Nlc, Nld, Nle, Nlf, Nlg, Nla, Nlb };
        List<ParserToken> numberGroup =
            new List<ParserToken>() { N2, N3, N4, N5, N6, N7, N9, N11, N13 };
        // Only 7, 9, 11 and 13. Every node that feeds GetSeventhishKind draws its number from this
        // group, so that method always receives a number it maps.
        List<ParserToken> numberGroupExtensions =
            new List<ParserToken>() { N7, N9, N11, N13 };
        // Besides the true accidentals, this group accepts the Major, Augmented,
        // AugmentedOrSharpen, Minor, MinorOrFlatten and Diminished tokens. GetAlterFromToken maps
        // these to +1 or -1 when they sit next to a degree number.
        List<ParserToken> accidentalGroup =
            new List<ParserToken>() { Nt, Ns, Nx, Nf, Nb, M, A, _A, m, _m, d };
        // The root accidental accepts only true accidentals. A following Major, Minor,
        // MinorOrFlatten, Augmented or Diminished token can therefore only be consumed by a
        // chord-kind node, never read as an alter of the root.
        List<ParserToken> accidentalGroupNoMajorAugmentedMinorDiminished =
            new List<ParserToken>() { Nt, Ns, Nx, Nf, Nb };

        var tree = new ChordParsingTree();

        // Sequence every main-root chord must start with: an optional open parenthesis or space,
        // the required root note, an optional accidental, an optional close parenthesis or space,
        // and an optional space.
        var baseChord = new NodeInfoSequence
        {  // open parenthesis optional
           new NodeInfo{ IsOptional = true, Name = $"{1} OpenP", Tokens = new List<ParserToken>() { O, S } },
           // anchor note (required)
           new NodeInfo
           {
               Name = $"{2} Note",
               Tokens = noteGroup,
               UpdateChord = (chord, tokens, i) =>
               {
                   // The step is the note token's numeric value minus 1. Kind starts as Major so
                   // that a bare root yields a major chord. Callbacks replay in path order, so a
                   // later kind node on the same path overwrites this value.
                   chord.RootStep = (StepType)tokens[i] - 1;
                   chord.Kind = ChordKindType.Major;
               }
           },
           // accidental is optional,
           new NodeInfo
           {
               Name = $"{3} Acc",
               IsOptional = true,
               Tokens = accidentalGroupNoMajorAugmentedMinorDiminished,
               UpdateChord = (chord, tokens, i) =>
               {
                   // Natural yields 0 here, so RootAlter is left untouched. A sharp writes 1 and a
                   // double flat writes -2.
                   int tokenAlter = GetAlterFromAccidentalToken(tokens[i]);
                   if (tokenAlter != 0)
                   {
                       chord.RootAlter = tokenAlter;
                   }
                   chord.Kind = ChordKindType.Major;
               }
           },
           // closed parenthesis optional
           new NodeInfo() { IsOptional = true, Name = $"{4} CloseP", Tokens = new List<ParserToken>() { C,  S} },
           // space after chord
           new NodeInfo() { IsOptional = true, Name = $"{5} Space", Tokens = new List<ParserToken>() { S } }
        };
        // A null parent means the sequence starts directly under the main root.
        tree.Add(false, null, baseChord);

        // A lone Major token after the root.
        tree.Add(false, baseChord, new NodeInfoSequence //CM
        {  // chord kind: major
           new NodeInfo
           {
               Name = $"{6} Maj",
               Tokens = new List<ParserToken>() { M },
               UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Major
           }
        });

        // Both Minor and MinorOrFlatten read as minor here, because the root accidental node does
        // not accept MinorOrFlatten.
        tree.Add(false, baseChord, new NodeInfoSequence //Cm
        {  // chord kind: minor
           new NodeInfo
           {
               Name = $"{7} Min",
               Tokens = new List<ParserToken>() { m, _m },
               UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Minor
           }
        });

        // Both nodes set Augmented, so a trailing 5 gives the same kind as the bare augmented
        // token.
        tree.Add(false, baseChord, new NodeInfoSequence //Caug, Caug5
        {  // chord kind: augmented
           new NodeInfo
           {
               Name = $"{8} Aug",
               Tokens = new List<ParserToken>() { A, _A },
               UpdateChord = (chord, _, __) =>
               {
                   chord.Kind = ChordKindType.Augmented;
               }
           },
           new NodeInfo
           {
               Name = $"{9} Num5",
               IsOptional = true,
               Tokens = new List<ParserToken>() { N5  },
               UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Augmented
           }
        });

        // Both nodes set Diminished, so a trailing 5 gives the same kind as the bare diminished
        // token.
        tree.Add(false, baseChord, new NodeInfoSequence //Cdim, Cdim5
        {  // chord kind: diminished
           new NodeInfo
           {
               Name = $"{10} Dim",
               Tokens = new List<ParserToken>() { d },
               UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Diminished
           },
           new NodeInfo
           {
               Name = $"{11} Num5",
               IsOptional = true,
               Tokens = new List<ParserToken>() { N5 },
               UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Diminished
           }
        });

        // HalfDiminished alone gives HalfDiminished. With a number, the kind is taken from the
        // HalfDiminished family; for example Number9 gives HalfDiminished9 and Number7 gives
        // HalfDiminished.
        tree.Add(false, baseChord, new NodeInfoSequence
        {  // chord kind: half diminished
           new NodeInfo
           {
               Name = $"{12} HalfDim",
               Tokens = new List<ParserToken>() { Hd },
               UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.HalfDiminished
           },
           new NodeInfo
           {
               Name = $"{13} Num7ish",
               IsOptional = true,
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.HalfDiminished)
           }
        });

        // The Dominant token alone gives Dominant7. A following number selects within the
        // Dominant7 family.
        tree.Add(false, baseChord, new NodeInfoSequence
        {  // chord kind: dominant7
           new NodeInfo
           {
               Name = $"{14} Dom",
               Tokens = new List<ParserToken>() { Dom },
               UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Dominant7
           },
           new NodeInfo
           {
               Name = $"{15} Num7ish",
               IsOptional = true,
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Dominant7)
           }
        });

        // A bare number after the root: Number7 gives Dominant7, Number9 gives Dominant9, Number11
        // gives Eleventh11 and Number13 gives Thirteenth13. The same tokens also match a path
        // where the root ends and extension 84 adds the number as a degree. ChooseBestChord keeps
        // this one because it has zero degrees against one.
        tree.Add(false, baseChord, new NodeInfoSequence //C7
        {  // chord kind: dominant7
           new NodeInfo
           {
               Name = $"{16} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Dominant7)
           }
        });

        // The Major or Major7 node has no callback. A path that stops on it leaves needsProcessing
        // true and is dropped, so a lone Major token takes its kind from the sequence at 152.
        // Example: Major7 then Number9 gives Major9.
        tree.Add(false, baseChord, new NodeInfoSequence //CM7
        {  // chord kind: major7 or major9...
           new NodeInfo
           {
               Name = $"{17} Maj",
               Tokens = new List<ParserToken>() { M, M7 }
           },
           new NodeInfo
           {
               Name = $"{18} Num7ish",
               IsOptional = false,
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Major7)
           }
        });

        // The number comes first and the major token second, so the callback reads the number at
        // tokens[i-1]. Example: Number9 then Major gives Major9.
        tree.Add(false, baseChord, new NodeInfoSequence //C7M
        {
           new NodeInfo
           {
               Name = $"{19} Num7ish",
               IsOptional = false,
               Tokens = numberGroupExtensions
           },
           new NodeInfo
           {
               Name = $"{20} Maj",
               Tokens = new List<ParserToken>() { M, M7, _A },
               UpdateChord = (chord, tokens, i) => chord.Kind = GetSeventhishKind(tokens[i-1], ChordKindType.Major7)
           }
        });

        // A single Major7 token gives Major7 without any number.
        tree.Add(false, baseChord, new NodeInfoSequence //CM7
        {  // M7
           new NodeInfo
           {
               Name = $"{21} Tri",
               Tokens = new List<ParserToken>() { M7 },
               UpdateChord = (chord,  _, __) => chord.Kind = ChordKindType.Major7
           }
        });

        // The minor node has no callback, so a path ending on it is rejected and a lone minor
        // token is resolved by the sequence at 162. Example: Minor then Number11 gives Minor11.
        tree.Add(false, baseChord, new NodeInfoSequence //Cm7
        {  // chord kind: minor seventh
           new NodeInfo
           {
               Name = $"{22} Min",
               Tokens = new List<ParserToken>() { m, _m }
           },
           new NodeInfo
           {
               Name = $"{23} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Minor7)
           }
        });

        // Reversed order: the number first, then the minor token. The callback reads the number
        // from tokens[i-1].
        tree.Add(false, baseChord, new NodeInfoSequence //C7m
        {  // chord kind: minor seventh
           new NodeInfo
           {
               Name = $"{24} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = null
           },
           new NodeInfo
           {
               Name = $"{25} Min",
               Tokens = new List<ParserToken>() { m, _m },
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i-1], ChordKindType.Minor7)
           }
        });

        // Example: Augmented then Number9 gives Augmented9. A lone augmented token is resolved by
        // the sequence at 172.
        tree.Add(false, baseChord, new NodeInfoSequence //Caug7
        {  // chord kind: augmented
           new NodeInfo
           {
               Name = $"{26} Aug",
               Tokens = new List<ParserToken>() { A, _A },
               UpdateChord = null
           },
           new NodeInfo
           {
               Name = $"{27} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Augmented7)
           }
        });

        // Example: Diminished then Number7 gives Diminished7. A lone diminished token is resolved
        // by the sequence at 192.
        tree.Add(false, baseChord, new NodeInfoSequence //Cdim7
        {  // chord kind: diminished
           new NodeInfo
           {
               Name = $"{28} Dim",
               Tokens = new List<ParserToken>() { d },
               UpdateChord = null
           },
           new NodeInfo
           {
               Name = $"{29} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Diminished7)
           }
        });

        // Major, an optional open parenthesis or space, minor, a number and an optional close
        // parenthesis. Only the number node sets the kind, taken from the Dominant7 family; for
        // example Major, Minor, Number9 gives Dominant9. The trailing close parenthesis is
        // optional and has no callback, so stopping on it does not invalidate the path.
        tree.Add(false, baseChord, new NodeInfoSequence
        {
           new NodeInfo
           {
               Name = $"{30} Maj",
               Tokens = new List<ParserToken>() { M },
               UpdateChord = null
           },
           new NodeInfo
           {
               Name = $"{31} OpenP",
               IsOptional = true,
               Tokens = new List<ParserToken>() { O, S }
           },
           new NodeInfo
           {
               Name = $"{32} Min",
               Tokens = new List<ParserToken>() { m, _m },
               UpdateChord = null
           },
           new NodeInfo
           {
               Name = $"{33} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Dominant7)
           },
           new NodeInfo
           {
               Name = $"{34} CloseP",
               Tokens = new List<ParserToken>() { C },
               IsOptional = true
           }
        });

        // Like the previous sequence with the number before the minor token. The minor node's
        // callback therefore reads the number at tokens[i-1].
        tree.Add(false, baseChord, new NodeInfoSequence
        {
           new NodeInfo
           {
               Name = $"{35} Maj",
               Tokens = new List<ParserToken>() { M },
               UpdateChord = null
           },
           new NodeInfo
           {
               Name = $"{36} OpenP",
               IsOptional = true,
               Tokens = new List<ParserToken>() { O, S }
           },
           new NodeInfo
           {
               Name = $"{37} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = null,
           },
           new NodeInfo
           {
               Name = $"{38} Min",
               Tokens = new List<ParserToken>() { m, _m },
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i-1], ChordKindType.Dominant7)
           },
           new NodeInfo
           {
               Name = $"{39} CloseP",
               Tokens = new List<ParserToken>() { C },
               IsOptional = true
           }

        });

        // Minor, an optional parenthesis, then Major7 gives MinorMajor7.
        tree.Add(false, baseChord, new NodeInfoSequence
        {
           new NodeInfo
           { // chord kind: minor major7th
                Name = $"{40} Min",
                Tokens = new List<ParserToken>() { m, _m },
           },
           new NodeInfo
           {
               Name = $"{41} OpenP",
               IsOptional = true,
               Tokens = new List<ParserToken>() { O, S }
           },
            new NodeInfo
          {
              Name = $"{42} Maj",
              Tokens = new List<ParserToken>() { M7 },
              UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.MinorMajor7
          },
            new NodeInfo
          {
               Name = $"{43} CloseP",
               Tokens = new List<ParserToken>() { C },
               IsOptional = true
          }
        });

        // Minor, an optional parenthesis, Major or Major7, then a number. The kind comes from the
        // MinorMajor7 family; for example Minor, Major7, Number9 gives MinorMajor9.
        tree.Add(false, baseChord, new NodeInfoSequence // C_min_maj9_11_13
        {  // chord kind: minor major7th
           new NodeInfo
           {
               Name = $"{44} Min",
               Tokens = new List<ParserToken>() { m, _m },
           },
           new NodeInfo
           {
               Name = $"{45} OpenP",
               IsOptional = true,
               Tokens = new List<ParserToken>() { O, S }
           },
           new NodeInfo
           {
               Name = $"{46} Maj",
               Tokens = new List<ParserToken>() { M, M7 }
           },
           new NodeInfo
           {
               Name = $"{47} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.MinorMajor7)
           },
           new NodeInfo
           {
               Name = $"{48} CloseP",
               Tokens = new List<ParserToken>() { C },
               IsOptional = true
           }
        });

        // Minor, an optional parenthesis, a number, then Major. The final node reads the number
        // one token back, so Minor, Number11, Major gives MinorMajor11.
        tree.Add(false, baseChord, new NodeInfoSequence
        {
           new NodeInfo
           { // chord kind: minor major7th
                Name = $"{49} Min",
                Tokens = new List<ParserToken>() { m, _m },
           },
           new NodeInfo
           {
               Name = $"{50} OpenP",
               IsOptional = true,
               Tokens = new List<ParserToken>() { O, S }
           },
           new NodeInfo
           {
               Name = $"{51} Num7ish",
               Tokens = numberGroupExtensions
           },
           new NodeInfo
          {
              Name = $"{52} Maj",
              Tokens = new List<ParserToken>() { M },
              UpdateChord = (chord, tokens, i) => chord.Kind = GetSeventhishKind(tokens[i-1], ChordKindType.MinorMajor7)
          },
           new NodeInfo
          {
               Name = $"{53} CloseP",
               Tokens = new List<ParserToken>() { C },
               IsOptional = true
          }
        });

        // The major node sets AugmentedMajor7, and the optional number node overwrites it within
        // the same family. Augmented, Major, Number9 gives AugmentedMajor9; without the number the
        // result stays AugmentedMajor7.
        tree.Add(false, baseChord, new NodeInfoSequence //C+M7, C+M9
        {
           new NodeInfo
           {
               Name = $"{54} Aug",
               Tokens = new List<ParserToken>() { A, _A },
               UpdateChord = null
           },
           // there can be an optional open parenthesis, and a space
           new NodeInfo
           {
               Name = $"{55} Space",
               IsOptional = true,
               Tokens = new List<ParserToken>() { O, S }
           },
           new NodeInfo
           {
               Name = $"{56} Maj",
               Tokens = new List<ParserToken>() { M, M7 },
               UpdateChord = (chord,  _, __) => chord.Kind = ChordKindType.AugmentedMajor7
           },
           new NodeInfo
           {
               Name = $"{57} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.AugmentedMajor7),
               IsOptional = true
           },
           new NodeInfo
           {
               Name = $"{58} CloseP",
               Tokens = new List<ParserToken>() { C },
               IsOptional = true
           }
        });

        // Because the Major token is optional, Number6 directly after the root also gives Major6.
        tree.Add(false, baseChord, new NodeInfoSequence //C6 CM6
        {
           new NodeInfo
           {
               Name = $"{59} Maj",
               Tokens = new List<ParserToken>() { M },
               IsOptional = true
           },
           new NodeInfo
           {
               Name = $"{60} Num6",
               Tokens = new List<ParserToken>() { N6 },
               UpdateChord = (chord,  _, __) => chord.Kind = ChordKindType.Major6
           }
        });

        // Only the Minor token is accepted here; MinorOrFlatten followed by Number6 is not matched
        // by this sequence.
        tree.Add(false, baseChord, new NodeInfoSequence //Cm6
        {
           new NodeInfo
           {
               Name = $"{61} Min",
               Tokens = new List<ParserToken>() { m }
           },
           new NodeInfo
           {
               Name = $"{62} Num6",
               Tokens = new List<ParserToken>() { N6 },
               UpdateChord = (chord,  _, __) => chord.Kind = ChordKindType.Minor6
           }
        });

        #region SUSPENDED4 Csus4, Csus, Csus4#3, Csus7

        // The sus node sets Suspended4 first. The optional number node then calls
        // ProcessSuspended, which may overwrite the kind. That node is preferred and not an
        // extension, so ChooseBestChord ranks a path ending there above paths that read the same
        // tokens through the extension sus sequences.
        tree.Add(false, baseChord, new NodeInfoSequence
        { //Csus4, Csus, Csus#4
           new NodeInfo
           {
              Name = $"{63} Sus",
              Tokens = new List<ParserToken>() { Su },
              UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Suspended4
           },
           new NodeInfo
           {
               Name = $"{64} Acc",
               IsOptional = true,
               Tokens = accidentalGroup
           },
           new NodeInfo{ Name = $"65 Num", IsOptional = true, IsPreferred = true, Tokens =  numberGroup,
             UpdateChord = (chord,  tokens, i) =>
             {
               ParserToken token = tokens[i];
               // When the optional accidental is skipped, the previous token is the Suspended
               // token itself, so no alter is passed. Suspended, Number2 gives Suspended2.
               // Suspended, Sharpen, Number4 gives Major with Remove 3 and Add 4 at alter +1.
               ParserToken alterToken = tokens[i-1] == Su ? ParserToken.None : tokens[i-1];
               ProcessSuspended(chord, token, alterToken);
             }
           }
        });

        // The accidental follows the number here and is required. The callback takes the number
        // from tokens[i-1] and the accidental from tokens[i].
        tree.Add(false, baseChord, new NodeInfoSequence
        { //Csus4#
           new NodeInfo
           {
              Name = $"{66} Sus",
              Tokens = new List<ParserToken>() { Su },
              UpdateChord = (chord, _, __) => chord.Kind = ChordKindType.Suspended4
           },
           new NodeInfo{ Name = $"{67} Num", Tokens =  numberGroup },
           new NodeInfo
           {
               Name = $"{68} Acc",
               IsPreferred = true,
               Tokens = accidentalGroup,
               UpdateChord = (chord,  tokens, i) =>
               {
                  ParserToken token = tokens[i-1];
                  ParserToken alterToken = tokens[i];
                  ProcessSuspended(chord, token, alterToken);
               }
           }
        });


        #endregion

        // A bare 5 after the root gives Power. It competes with Major plus an added 5 from the
        // extension root, and the candidate with no degrees wins.
        tree.Add(false, baseChord, new NodeInfoSequence
        {  // chord kind: power
           new NodeInfo
           {
               Name = $"{69} Num5",
               Tokens = new List<ParserToken>() { N5 },
               UpdateChord = (chord,  _, __) => chord.Kind = ChordKindType.Power
           }
        });

        // Major followed by 5 keeps the plain Major kind.
        tree.Add(false, baseChord, new NodeInfoSequence //CM5
        {  // chord kind: major
           new NodeInfo
           {
               Name = $"{71} Maj",
               Tokens = new List<ParserToken>() { M }
           },
           new NodeInfo
           {
               Name = $"{72} Num5",
               Tokens = new List<ParserToken>() { N5 },
               UpdateChord = (chord,  _, __) => chord.Kind = ChordKindType.Major
           }
        });

        // Minor or MinorOrFlatten followed by 5 keeps the plain Minor kind.
        tree.Add(false, baseChord, new NodeInfoSequence //Cm5
        {  // chord kind: minor
           new NodeInfo
           {
               Name = $"{73} Min",
               Tokens = new List<ParserToken>() { m, _m }
           },
           new NodeInfo
           {
               Name = $"{74} Num5",
               Tokens = new List<ParserToken>() { N5 },
               UpdateChord = (chord,  _,  __) => chord.Kind = ChordKindType.Minor
           }
        });

        // A root spelled with a lower-case note token. It defaults to Minor and has no parenthesis
        // or trailing-space nodes, so its child sequences attach only after the note and after the
        // accidental.
        var lowerBaseChord = new NodeInfoSequence
        {
           // there is an anchor note tokenized as NoteLower
           new NodeInfo
           { // chord kind: minor
               Name = $"{75} NoteLower",
               Tokens = noteLowerGroup,
               UpdateChord = (chord,  tokens, i) =>
               {
                   ParserToken token = tokens[i];
                   // Lower-case note tokens convert to steps with an offset of 8 instead of 1.
                   chord.RootStep = (StepType)token - 8;
                   chord.Kind = ChordKindType.Minor;
               }
           },
           // accidental is optional,
           new NodeInfo
           {
               Name = $"{76} Acc",
               IsOptional = true,
               Tokens = accidentalGroupNoMajorAugmentedMinorDiminished,
               UpdateChord = (chord,  tokens, i) =>
               {
                   int tokenAlter = GetAlterFromAccidentalToken(tokens[i]);
                   if (tokenAlter != 0)
                   {
                       chord.RootAlter = tokenAlter;
                   }
                   // Re-sets Minor so that a root followed by an accidental still reports minor.
                   chord.Kind = ChordKindType.Minor;
               }
           }
        };
        // Starts under the same main root as baseChord. The two sequences cannot collide because
        // their first tokens come from different note groups.
        tree.Add(false, null, lowerBaseChord);

        // Worked case: NoteLowerC then Number7. This path gives Minor7 with no degrees. The path
        // through extension 84 gives Minor plus Add 7. The candidate with fewer degrees, Minor7,
        // is chosen.
        tree.Add(false, lowerBaseChord, new NodeInfoSequence //c7
        {  // chord kind: minor seventh
           new NodeInfo
           {
               Name = $"{77} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.Minor7)
           }
        });

        // Major then a number after a lower-case root gives the MinorMajor7 family; for example
        // Number9 gives MinorMajor9.
        tree.Add(false, lowerBaseChord, new NodeInfoSequence //cM7
        {  // chord kind: minor major7th
           new NodeInfo
           {
               Name = $"{78} Maj",
               Tokens = new List<ParserToken>() { M }
           },
           new NodeInfo
           {
               Name = $"{79} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord,  tokens, i) => chord.Kind = GetSeventhishKind(tokens[i], ChordKindType.MinorMajor7)
           }
        });

        // Number6 after a lower-case root gives Minor6.
        tree.Add(false, lowerBaseChord, new NodeInfoSequence //c6
        {  // chord kind: minor sixth
           new NodeInfo
           {
               Name = $"{80} Num6",
               Tokens = new List<ParserToken>() { N6 },
               UpdateChord = (chord,  _, __) => chord.Kind = ChordKindType.Minor6
           }
        });

        // separators between extensions
        tree.Add(true, null, new NodeInfoSequence
        {
           new NodeInfo
           {
               // Optional, with no callback and no child nodes, so CanEndHere is true and another
               // extension may start right after it. Because it is optional, replay does not set
               // needsProcessing back to true when a path ends on it.
               Name = $"{81} _",
               IsOptional = true,
               Tokens = new List<ParserToken>() { O, C, Com, Slh, S }
           }
        });

        // The Add token is optional, so a bare number after any completed chord also becomes an
        // added degree. For example, Major root then Number9 adds degree 9 with alter 0.
        tree.Add(true, null, new NodeInfoSequence //add9
        {
           new NodeInfo { Name = $"{82} Add", IsOptional = true, Tokens = new List<ParserToken>() { Add } },
           new NodeInfo { Name = $"{83} OpenP", IsOptional = true, Tokens = new List<ParserToken>() { O, S } },
           new NodeInfo
           {
               Name = $"{84} Num",
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], ParserToken.None, false)
           },
           new NodeInfo { Name = $"{85} CloseP", IsOptional = true, Tokens = new List<ParserToken>() { C, S } }
        });

        // Add, number, then accidental. The alter comes from the accidental at tokens[i] and the
        // number from tokens[i-1]. Degree-type changes are not allowed.
        tree.Add(true, null, new NodeInfoSequence //add9#
        {
           new NodeInfo { Name = $"{86} Add", Tokens = new List<ParserToken>() { Add } },
           new NodeInfo { Name = $"{87} OpenP", IsOptional = true, Tokens = new List<ParserToken>() { O, S } },
           new NodeInfo { Name = $"{88} Num", Tokens = numberGroup },
           new NodeInfo
           {
               Name = $"{89} Acc",
               Tokens = accidentalGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i-1], tokens[i], false)
           },
           new NodeInfo { Name = $"{90} CloseP", IsOptional = true, Tokens = new List<ParserToken>() { C, S } }
        });

        // Number followed by accidental without Add. Passing true lets AddChordExtension turn an
        // altered 5 or 3 into a Change when the chord kind's bits call for it.
        tree.Add(true, null, new NodeInfoSequence //9#
        {
           new NodeInfo { Name = $"{91} Num", Tokens = numberGroup },
           new NodeInfo
           {
               Name = $"{92} Acc",
               Tokens = accidentalGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i-1], tokens[i], true)
           }
        });

        // Add, accidental, then number. The callback reads the accidental one token back.
        tree.Add(true, null, new NodeInfoSequence //add#9
        {
           new NodeInfo { Name = $"{93} Add", Tokens = new List<ParserToken>() { Add } },
           new NodeInfo { Name = $"{94} OpenP", IsOptional = true, Tokens = new List<ParserToken>() { O, S } },
           new NodeInfo { Name = $"{95} Acc", Tokens = accidentalGroup },
           new NodeInfo
           {
               Name = $"{96} Num",
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], tokens[i-1], false)
           },
           new NodeInfo { Name = $"{97} CloseP", IsOptional = true, Tokens = new List<ParserToken>() { C, S } }
        });

        // Accidental followed by number without Add. Like the sequence at 783, it may turn an
        // altered 5 or 3 into a Change.
        tree.Add(true, null, new NodeInfoSequence //#9
        {
           new NodeInfo { Name = $"{98} Acc", Tokens = accidentalGroup },
           new NodeInfo
           {
               Name = $"{99} Num",
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], tokens[i-1], true)
           }
        });

        // The number after the Remove token produces a Remove degree with no alter.
        tree.Add(true, null, new NodeInfoSequence //no3
        {
           new NodeInfo { Name = $"{100} No", Tokens = new List<ParserToken>() { Rmv } },
           new NodeInfo { Name = $"{101} OpenP", IsOptional = true, Tokens = new List<ParserToken>() { O, S } },
           new NodeInfo
           {
               Name = $"{102} Num",
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Remove, tokens[i], ParserToken.None, false)
           },
           new NodeInfo { Name = $"{103} CloseP", IsOptional = true, Tokens = new List<ParserToken>() { C, S } }
        });

        // Remove, number, then accidental produce a Remove degree carrying the accidental's alter.
        tree.Add(true, null, new NodeInfoSequence //no5b
        {
           new NodeInfo { Name = $"{104} No", Tokens = new List<ParserToken>() { Rmv } },
           new NodeInfo { Name = $"{105} OpenP", IsOptional = true, Tokens = new List<ParserToken>() { O, S } },
           new NodeInfo { Name = $"{106} Num", Tokens = numberGroup },
           new NodeInfo
           {
               Name = $"{107} Acc",
               Tokens = accidentalGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Remove, tokens[i-1], tokens[i], false)
           },
           new NodeInfo { Name = $"{108} CloseP", IsOptional = true, Tokens = new List<ParserToken>() { C, S } }
        });

        // Remove, accidental, then number. The accidental is read from tokens[i-1].
        tree.Add(true, null, new NodeInfoSequence //nob5
        {
           new NodeInfo { Name = $"{109} No", Tokens = new List<ParserToken>() { Rmv } },
           new NodeInfo { Name = $"{110} OpenP", IsOptional = true, Tokens = new List<ParserToken>() { O, S } },
           new NodeInfo { Name = $"{111} Acc", Tokens = accidentalGroup },
           new NodeInfo
           {
               Name = $"{112} Num",
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Remove, tokens[i], tokens[i-1], false)
           },
           new NodeInfo { Name = $"{113} CloseP", IsOptional = true, Tokens = new List<ParserToken>() { C, S } }
        });

        // Slash then an upper-case note sets the bass step with the same offset of 1 used for the
        // root. BassAlter is set to 0 explicitly.
        tree.Add(true, null, new NodeInfoSequence //C/E
        {
           new NodeInfo { Name = $"{114} Slash", Tokens = new List<ParserToken>() { Slh } },
           new NodeInfo
           {
               Name = $"{115} Note",
               Tokens = noteGroup,
               UpdateChord = (chord, tokens, i) =>
               {
                   ParserToken token = tokens[i];
                   chord.BassStep = (StepType)token - 1;
                   chord.BassAlter = 0;
               }
           }
        });

        // Slash, note, accidental. The note is read one token back, and the bass alter uses only
        // true accidentals, so a quality token here gives 0.
        tree.Add(true, null, new NodeInfoSequence //C/Eb
        {
           new NodeInfo { Name = $"{116} Slash", Tokens = new List<ParserToken>() { Slh } },
           new NodeInfo { Name = $"{117} Note", Tokens = noteGroup },
           new NodeInfo
           {
               Name = $"{118} Acc",
               Tokens = accidentalGroup,
               UpdateChord = (chord, tokens, i) =>
               {
                   ParserToken token = tokens[i-1];
                   chord.BassStep = (StepType)token - 1;
                   chord.BassAlter = GetAlterFromAccidentalToken(tokens[i]);
               }
           }
        });

        // Slash then a lower-case note uses the offset of 8.
        tree.Add(true, null, new NodeInfoSequence //C/e
        {
           new NodeInfo { Name = $"{119} Slash", Tokens = new List<ParserToken>() { Slh } },
           new NodeInfo
           {
               Name = $"{120} Note",
               Tokens = noteLowerGroup,
               UpdateChord = (chord, tokens, i) =>
               {
                   ParserToken token = tokens[i];
                   chord.BassStep = (StepType)token - 8;
                   chord.BassAlter = 0;
               }
           }
        });

        // Lower-case bass note followed by an accidental. The note is read one token back.
        tree.Add(true, null, new NodeInfoSequence //C/eb
        {
           new NodeInfo { Name = $"{121} Slash", Tokens = new List<ParserToken>() { Slh } },
           new NodeInfo { Name = $"{122} Note", Tokens = noteLowerGroup },
           new NodeInfo
           {
               Name = $"{123} Acc",
               Tokens = accidentalGroup,
               UpdateChord = (chord, tokens, i) =>
               {
                   ParserToken token = tokens[i-1];
                   chord.BassStep = (StepType)token - 8;
                   chord.BassAlter = GetAlterFromAccidentalToken(tokens[i]);
               }
           }
        });

        // The slash is optional, so Slash, Number9 and a bare Number9 both add degree 9.
        tree.Add(true, null, new NodeInfoSequence //C/9
        {
           new NodeInfo { Name = $"{124} Slash", IsOptional = true, Tokens = new List<ParserToken>() { Slh } },
           new NodeInfo
           {
               Name = $"{125} Num",
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], ParserToken.None, false)
           }
        });

        // The accidental after the number may turn an altered 5 or 3 into a Change, as in the
        // sequence at 783.
        tree.Add(true, null, new NodeInfoSequence //C/9#
        {
           new NodeInfo { Name = $"{126} Slash", IsOptional = true, Tokens = new List<ParserToken>() { Slh } },
           new NodeInfo { Name = $"{127} Num", Tokens = numberGroup },
           new NodeInfo
           {
               Name = $"{128} Acc",
               Tokens = accidentalGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i-1], tokens[i], true)
           }
        });

        // The accidental before the number may turn an altered 5 or 3 into a Change, as in the
        // sequence at 808.
        tree.Add(true, null, new NodeInfoSequence //C/#9
        {
           new NodeInfo { Name = $"{129} Slash", IsOptional = true, Tokens = new List<ParserToken>() { Slh } },
           new NodeInfo { Name = $"{130} Acc", Tokens = accidentalGroup },
           new NodeInfo
           {
               Name = $"{131} Num",
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], tokens[i-1], true)
           }
        });

        // A lone sus after a completed chord removes 3 and adds 4 directly.
        tree.Add(true, null, new NodeInfoSequence //...sus
        {
           new NodeInfo
           {
               Name = $"{132} Sus",
               Tokens = new List<ParserToken>() { Su },
               UpdateChord = (chord, tokens, i) =>
               {
                   AddChordExtension(chord, ChordDegreeType.Remove, N3, ParserToken.None, false);
                   AddChordExtension(chord, ChordDegreeType.Add, N4, ParserToken.None, false);
               }
           }
        });

        // Reaches the same degrees as the previous sequence. ProcessSuspended in extension mode
        // removes 3, skips the extra 4 because the step is 4, then adds 4 with no alter.
        tree.Add(true, null, new NodeInfoSequence //...sus
        {
           new NodeInfo
           {
               Name = $"{133} Sus",
               Tokens = new List<ParserToken>() { Su },
               UpdateChord = (chord, tokens, i) => ProcessSuspended(chord, N4, ParserToken.None, true)
           }
        });

        // Preferred extension. Example: Suspended, Number9 gives Remove 3, Add 4, Add 7, Add 9. As
        // at 605, a skipped accidental makes the previous token the Suspended token, so the alter
        // is omitted.
        tree.Add(true, null, new NodeInfoSequence //...sus4, ...sus#4
        {
           new NodeInfo { Name = $"{134} Sus", Tokens = new List<ParserToken>() { Su } },
           new NodeInfo { Name = $"{135} Acc", IsOptional = true, Tokens = accidentalGroup },
           new NodeInfo
           {
               Name = $"{136} Num",
               IsPreferred = true,
               Tokens = numberGroup,
               UpdateChord = (chord, tokens, i) =>
               {
                   ParserToken token = tokens[i];
                   ParserToken alterToken = tokens[i-1] == Su ? ParserToken.None : tokens[i-1];
                   ProcessSuspended(chord, token, alterToken, true);
               }
           }
        });

        // Number before accidental. The accidental node is required and preferred.
        tree.Add(true, null, new NodeInfoSequence //...sus4#
        {
           new NodeInfo { Name = $"{137} Sus", Tokens = new List<ParserToken>() { Su } },
           new NodeInfo { Name = $"{138} Num", Tokens = numberGroup },
           new NodeInfo
           {
               Name = $"{139} Acc",
               IsPreferred = true,
               Tokens = accidentalGroup,
               UpdateChord = (chord, tokens, i) =>
               {
                   ParserToken token = tokens[i-1];
                   ParserToken alterToken = tokens[i];
                   ProcessSuspended(chord, token, alterToken, true);
               }
           }
        });

        // Major then a number adds that number with Sharpen. For step 7 the alter stays +1.
        tree.Add(true, null, new NodeInfoSequence //...M7
        {
           new NodeInfo { Name = $"{140} Maj", Tokens = new List<ParserToken>() { M } },
           new NodeInfo
           {
               Name = $"{141} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], ParserToken.Sharpen, false)
           }
        });

        // Number then Major. The number is read one token back and added with Sharpen.
        tree.Add(true, null, new NodeInfoSequence //...7M
        {
           new NodeInfo { Name = $"{142} Num7ish", Tokens = numberGroupExtensions },
           new NodeInfo
           {
               Name = $"{143} Maj",
               Tokens = new List<ParserToken>() { M },
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i-1], ParserToken.Sharpen, false)
           }
        });

        // Minor then a number adds it with Flatten. AddChordExtension raises -1 to 0 for step 7,
        // so Minor, Number7 stores alter 0 while Minor, Number9 stores -1.
        tree.Add(true, null, new NodeInfoSequence //...m7
        {
           new NodeInfo { Name = $"{144} Min", Tokens = new List<ParserToken>() { m, _m } },
           new NodeInfo
           {
               Name = $"{145} Num7ish",
               Tokens = numberGroupExtensions,
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], ParserToken.Flatten, false)
           }
        });

        // Number then Minor. The number is read one token back and added with Flatten.
        tree.Add(true, null, new NodeInfoSequence //...7m
        {
           new NodeInfo { Name = $"{146} Num7ish", Tokens = numberGroupExtensions },
           new NodeInfo
           {
               Name = $"{147} Min",
               Tokens = new List<ParserToken>() { m, _m },
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i-1], ParserToken.Flatten, false)
           }
        });

        // Adds 6 with no alter; the Major token itself contributes no alter.
        tree.Add(true, null, new NodeInfoSequence //...M6
        {
           new NodeInfo { Name = $"{148} Maj", Tokens = new List<ParserToken>() { M } },
           new NodeInfo
           {
               Name = $"{149} Num6",
               Tokens = new List<ParserToken>() { N6 },
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i], ParserToken.None, false)
           }
        });

        // Number6 then Major adds 6 with no alter.
        tree.Add(true, null, new NodeInfoSequence //...6M
        {
           new NodeInfo { Name = $"{150} Num6", Tokens = new List<ParserToken>() { N6 } },
           new NodeInfo
           {
               Name = $"{151} Maj",
               Tokens = new List<ParserToken>() { M },
               UpdateChord = (chord, tokens, i) => AddChordExtension(chord, ChordDegreeType.Add, tokens[i-1], ParserToken.None, false)
           }
        });

        // Sets only the IsAltered flag and adds no degree.
        tree.Add(true, null, new NodeInfoSequence
        {
           new NodeInfo { Name = $"{152} Alt", Tokens = new List<ParserToken>() { Alt }, UpdateChord = (chord, _, __) => chord.IsAltered = true }
        });

        return tree;
    }

    /// <summary>
    /// Translates a sus number and optional alter into a kind and degrees. With isExtension false
    /// it is called from the root-level sus sequences and may set chord.Kind. With isExtension true
    /// it only adds degrees. In both modes, a step of 7, 9, 11 or 13 ends by stacking every odd
    /// degree from 7 up to that step.
    /// </summary>
    private static void ProcessSuspended(Chord chord, ParserToken token, ParserToken alterToken, bool isExtension = false)
    {
        // A non-number token yields 0. That falls into the default branches, which in
        // non-extension mode give Major with Remove 3.
        int tmpStep = GetStepFromToken(token);

        if (!isExtension)
        {
            if (tmpStep == 2 || tmpStep == 4)
            {
                // This compares against the zero value of ParserToken, which callers pass as
                // ParserToken.None to mean "no accidental".
                if (alterToken == 0)
                {
                    chord.Kind = tmpStep == 2 ? ChordKindType.Suspended2 : ChordKindType.Suspended4;
                }
                else
                {
                    // An altered 2 or 4 cannot be expressed as a sus kind, so the chord becomes
                    // Major with 3 removed and the altered degree added.
                    chord.Kind = ChordKindType.Major;
                    AddChordExtension(chord, ChordDegreeType.Remove, ParserToken.Number3);
                    AddChordExtension(chord, ChordDegreeType.Add, token, alterToken);
                }
            }
            else
            {
                switch (tmpStep)
                {
                    case 7:
                    case 9:
                    case 11:
                    case 13:
                        // Sus with 7 to 13 keeps Suspended4. The stacked degrees are added by the
                        // switch at 1158.
                        chord.Kind = ChordKindType.Suspended4;
                        break;
                    default:
                        // Any other step, such as 3, 5 or 6, gives Major with 3 removed and adds
                        // no degree for the step itself.
                        chord.Kind = ChordKindType.Major;
                        AddChordExtension(chord, ChordDegreeType.Remove, ParserToken.Number3);
                        break;
                }
            }
        }
        else
        {
            // Extension mode always removes 3 first, whatever the step.
            AddChordExtension(chord, ChordDegreeType.Remove, ParserToken.Number3, ParserToken.None);
            switch (tmpStep)
            {
                case 2:
                case 4:
                    break;
                default:
                    // Only a 2 or a 4 stands in for the third. Every other step also gets a plain
                    // 4 added.
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number4, ParserToken.None);
                    break;
            }
            switch (tmpStep)
            {
                case 7:
                case 9:
                case 11:
                case 13:
                    break;
                default:
                    // Steps 7 to 13 are skipped here because the stacking switch below adds them.
                    AddChordExtension(chord, ChordDegreeType.Add, token, alterToken);
                    break;
            }

        }


        // Stacks the degrees up to the step and puts the alter on the top one only. Example: step
        // 11 with Sharpen adds 7 (alter 0), 9 (alter 0) and 11 (alter +1). For step 7 with
        // Flatten, AddChordExtension then raises the -1 to 0.
        switch (tmpStep)
        {
            case 7:
            case 9:
            case 11:
            case 13:
                if (tmpStep == 7)
                {
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number7, alterToken);
                }
                else if (tmpStep == 9)
                {
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number7, ParserToken.None);
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number9, alterToken);
                }
                else if (tmpStep == 11)
                {
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number7, ParserToken.None);
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number9, ParserToken.None);
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number11, alterToken);
                }
                else if (tmpStep == 13)
                {
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number7, ParserToken.None);
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number9, ParserToken.None);
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number11, ParserToken.None);
                    AddChordExtension(chord, ChordDegreeType.Add, ParserToken.Number13, alterToken);
                }

                break;
        }
    }

    /// <summary>
    /// Picks the kind inside the family given by kindBase, using the number token. Example:
    /// (Number9, Minor7) gives Minor9 and (Number7, Major7) gives Major7. It throws for a base
    /// outside the eight listed families, and throws from the end for a number other than 7, 9, 11
    /// or 13 within a listed family.
    /// </summary>
    private static ChordKindType GetSeventhishKind(ParserToken numberToken, ChordKindType kindBase)
    {
        switch (kindBase)
        {
            case ChordKindType.Dominant7:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.Dominant7;
                    case ParserToken.Number9: return ChordKindType.Dominant9;
                    case ParserToken.Number11: return ChordKindType.Eleventh11;
                    case ParserToken.Number13: return ChordKindType.Thirteenth13;
                }
                break;
            case ChordKindType.Major7:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.Major7;
                    case ParserToken.Number9: return ChordKindType.Major9;
                    case ParserToken.Number11: return ChordKindType.Major11;
                    case ParserToken.Number13: return ChordKindType.Major13;
                }
                break;
            case ChordKindType.MinorMajor7:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.MinorMajor7;
                    case ParserToken.Number9: return ChordKindType.MinorMajor9;
                    case ParserToken.Number11: return ChordKindType.MinorMajor11;
                    case ParserToken.Number13: return ChordKindType.MinorMajor13;
                }
                break;
            case ChordKindType.Minor7:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.Minor7;
                    case ParserToken.Number9: return ChordKindType.Minor9;
                    case ParserToken.Number11: return ChordKindType.Minor11;
                    case ParserToken.Number13: return ChordKindType.Minor13;
                }
                break;
            case ChordKindType.AugmentedMajor7:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.AugmentedMajor7;
                    case ParserToken.Number9: return ChordKindType.AugmentedMajor9;
                    case ParserToken.Number11: return ChordKindType.AugmentedMajor11;
                    case ParserToken.Number13: return ChordKindType.AugmentedMajor13;
                }
                break;
            case ChordKindType.Augmented7:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.Augmented7;
                    case ParserToken.Number9: return ChordKindType.Augmented9;
                    case ParserToken.Number11: return ChordKindType.Augmented11;
                    case ParserToken.Number13: return ChordKindType.Augmented13;
                }
                break;
            case ChordKindType.HalfDiminished:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.HalfDiminished;
                    case ParserToken.Number9: return ChordKindType.HalfDiminished9;
                    case ParserToken.Number11: return ChordKindType.HalfDiminished11;
                    case ParserToken.Number13: return ChordKindType.HalfDiminished13;
                }
                break;
            case ChordKindType.Diminished7:
                switch (numberToken)
                {
                    case ParserToken.Number7: return ChordKindType.Diminished7;
                    case ParserToken.Number9: return ChordKindType.Diminished9;
                    case ParserToken.Number11: return ChordKindType.Diminished11;
                    case ParserToken.Number13: return ChordKindType.Diminished11;
                }
                break;
            default:
                // Reached only for a kindBase with no case above.
                throw new Exception($"Unknown {kindBase.GetType()} {kindBase}");
        }
        // Reached when the inner switch matched no number and fell through to the break.
        throw new Exception($"Unknown {numberToken.GetType()} {numberToken}");
    }

    /// <summary>
    /// Appends one ChordDegree to chord.Degrees and never removes or merges existing ones, so
    /// repeated calls for the same step produce repeated entries. It runs during replay, after
    /// earlier callbacks on the same path have set chord.Kind, and the Change decision depends on
    /// that.
    /// </summary>
    private static void AddChordExtension(Chord chord, ChordDegreeType degreeType, ParserToken numberToken, ParserToken alterToken = ParserToken.None, bool allowChangeDegreeType = false)
    {
        int step = GetStepFromToken(numberToken);
        // GetAlterFromToken maps quality tokens too: Major and Augmented give +1, and Minor and
        // Diminished give -1.
        int alter = alterToken != 0 ? GetAlterFromToken(alterToken) : 0;
        if (step == 6 && alterToken == ParserToken.Major)
        {
            // A 6 paired with Major carries no alter; for example Number6 then Major through the
            // sequence at 783 adds a plain 6.
            alter = 0;
        }
        else
        {
            if (step == 7 && alter < 0 && alterToken != ParserToken.Diminished)
            {
                // A flattened 7 is stored one step higher: Flatten or Minor (-1) becomes 0 and
                // DoubleFlatten (-2) becomes -1. A Diminished token keeps -1.
                ++alter;
            }
        }
        // Only an altered degree can become a Change. For step 5 the kind must have bit 128 set in
        // ToBits(), and for step 3 it must have bit 16 set. Otherwise the requested degree type is
        // kept.
        if (allowChangeDegreeType && (alter != 0))
        {
            if ((step == 5) && (chord.Kind.ToBits() & 128) != 0)
            {
                degreeType = ChordDegreeType.Change;
            }
            else if ((step == 3) && (chord.Kind.ToBits() & 16) != 0)
            {
                degreeType = ChordDegreeType.Change;
            }
        }
        ChordDegree degree = new ChordDegree(step, alter, degreeType);
        chord.Degrees.Add(degree);
    }

    /// <summary>
    /// Used for root and bass notes. Only true accidentals produce an alter; Natural and every
    /// quality token give 0.
    /// </summary>
    private static int GetAlterFromAccidentalToken(ParserToken token)
    {
        switch (token)
        {
            case ParserToken.Sharpen: return 1;
            case ParserToken.Flatten: return -1;
            case ParserToken.DoubleSharpen: return 2;
            case ParserToken.DoubleFlatten: return -2;
            default: return 0;
        }
    }

    /// <summary>
    /// Used for degrees. Unlike the accidental-only mapping, it also turns Major, Augmented and
    /// AugmentedOrSharpen into +1, and Minor, Diminished and MinorOrFlatten into -1.
    /// </summary>
    private static int GetAlterFromToken(ParserToken token)
    {
        switch (token)
        {
            case ParserToken.Sharpen: return 1;
            case ParserToken.Major: return 1;
            case ParserToken.Augmented: return 1;
            case ParserToken.AugmentedOrSharpen: return 1;
            case ParserToken.DoubleSharpen: return 2;
            case ParserToken.Flatten: return -1;
            case ParserToken.Minor: return -1;
            case ParserToken.Diminished: return -1;
            case ParserToken.MinorOrFlatten: return -1;
            case ParserToken.DoubleFlatten: return -2;
            default: return 0;
        }
    }

    /// <summary>
    /// Tokens outside the nine numbers give 0.
    /// </summary>
    private static int GetStepFromToken(ParserToken token)
    {
        switch (token)
        {
            case ParserToken.Number2: return 2;
            case ParserToken.Number3: return 3;
            case ParserToken.Number4: return 4;
            case ParserToken.Number5: return 5;
            case ParserToken.Number6: return 6;
            case ParserToken.Number7: return 7;
            case ParserToken.Number9: return 9;
            case ParserToken.Number11: return 11;
            case ParserToken.Number13: return 13;
            default: return 0;
        }
    }

    #region private

    /// <summary>
    /// An ordered list of NodeInfo. Add turns it into one chain of TreeNodes per parent node.
    /// </summary>
    private class NodeInfoSequence : List<NodeInfo>
    {
    }

    /// <summary>
    /// Describes one position in a sequence. A single NodeInfo is shared by every TreeNode that Add
    /// creates for it, one per parent, so its flags apply to all of them.
    /// </summary>
    private class NodeInfo
    {
        public string Name;
        /// <summary>
        /// Add registers the node under each of these tokens. When this sequence is used as a
        /// parent, only the first token is used to locate its nodes.
        /// </summary>
        public List<ParserToken> Tokens;

        public bool IsOptional;
        /// <summary>
        /// Read by ChooseBestChord: a path whose last node is preferred outranks paths whose last
        /// node is not.
        /// </summary>
        public bool IsPreferred;
        /// <summary>
        /// Written by Add from its isExtension argument.
        /// </summary>
        public bool IsExtension;

        /// <summary>
        /// Called during replay with the candidate chord, the full token list and the index of the
        /// token this node matched. A callback may read tokens[i-1] because the previous node in
        /// its own sequence matched that token.
        /// </summary>
        public Action<Chord, List<ParserToken>, int> UpdateChord = null;

        /// <summary>
        /// Debug text: a leading asterisk marks an optional node, and " [x]" marks a node with a
        /// callback.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (this.IsOptional)
            {
                sb.Append("*");
            }
            sb.Append(this.Name);
            if (UpdateChord != null)
            {
                sb.Append(" [x]");
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Holds two roots: Root for complete chord sequences and RootForExtensions for sequences that
    /// may follow any node where a path can end. Add builds the tree; Parse matches tokens against
    /// it.
    /// </summary>
    private class ChordParsingTree
    {
        private class TreeNode
        {
            public NodeInfo Info;
            /// <summary>
            /// One token may lead to several nodes, because several sequences can start with the
            /// same token. Parse follows all of them.
            /// </summary>
            public Dictionary<ParserToken, List<TreeNode>> NextNodes = new Dictionary<ParserToken, List<TreeNode>>();

            /// <summary>
            /// True when the node updates the chord, or when it is an optional leaf such as a
            /// trailing close parenthesis or separator. Parse only jumps to an extension from such
            /// a node.
            /// </summary>
            public bool CanEndHere => this.Info.UpdateChord != null || (this.Info.IsOptional && this.NextNodes.Count == 0);

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Info.ToString());
                if (this.NextNodes.Count > 0)
                {
                    // Lists the tokens that lead onward from this node.
                    sb.Append(" | next: " + this.NextNodes.Keys.ToList().ToStringAllElements(", "));
                }
                return sb.ToString();
            }

        }

        /// <summary>
        /// If more live paths than this exist before a token is consumed, the parse is abandoned
        /// and no chord is produced.
        /// </summary>
        private const int MaxNumberOfPathsDuringParse = 5000;
        private readonly TreeNode Root = new TreeNode();
        private readonly TreeNode RootForExtensions = new TreeNode();

        /// <summary>
        /// First walks parentNodeInfos from the chosen root to collect the parent nodes. Each step
        /// looks up the info's first token and takes every child registered under it. An optional
        /// step keeps the nodes reached so far as well, so children attach both after taking it and
        /// after skipping it. Then it appends nodeInfos the same way, creating a fresh TreeNode per
        /// parent node.
        /// </summary>
        public void Add(bool isExtension, NodeInfoSequence parentNodeInfos, NodeInfoSequence nodeInfos)
        {
            List<TreeNode> parentNodes = new List<TreeNode>() { isExtension ? this.RootForExtensions : this.Root };
            List<TreeNode> newNodes = new List<TreeNode>();
            if (parentNodeInfos != null)
            {
                foreach (NodeInfo parentNodeInfo in parentNodeInfos)
                {
                    foreach (TreeNode parentNode in parentNodes)
                    {
                        // Collects every child under that token, including children added by other
                        // sequences that share the token.
                        if (parentNode.NextNodes.TryGetValue(parentNodeInfo.Tokens[0], out List<TreeNode> nodes))
                        {
                            foreach (TreeNode node in nodes)
                            {
                                newNodes.Add(node);
                            }
                        }
                    }
                    if (!parentNodeInfo.IsOptional)
                    {
                        // A required step replaces the set, because the sequence cannot continue
                        // without matching it.
                        parentNodes = newNodes;
                        newNodes = new List<TreeNode>();
                    }
                    else
                    {
                        // An optional step widens the set. Nodes after it attach both to the node
                        // before it and to it, which lets Parse handle skips without empty
                        // transitions.
                        parentNodes.AddRange(newNodes);
                    }
                    newNodes.Clear();
                }
            }
            foreach (NodeInfo nodeInfo in nodeInfos)
            {
                nodeInfo.IsExtension = isExtension;
                foreach (TreeNode parentNode in parentNodes)
                {
                    // One node per parent keeps paths from different parents apart. The same node
                    // is registered under each of the info's tokens.
                    TreeNode newNode = new TreeNode() { Info = nodeInfo };
                    foreach (ParserToken token in nodeInfo.Tokens)
                    {
                        if (!parentNode.NextNodes.TryGetValue(token, out List<TreeNode> parentNodesNextNodes))
                        {
                            parentNodesNextNodes = parentNode.NextNodes[token] = new List<TreeNode>();
                        }
                        parentNodesNextNodes.Add(newNode);
                    }
                    newNodes.Add(newNode);
                }
                if (!nodeInfo.IsOptional)
                {
                    parentNodes = newNodes;
                    newNodes = new List<TreeNode>();
                }
                else
                {
                    // Skipping an optional node is encoded by also attaching the following nodes
                    // to the current parents.
                    parentNodes.AddRange(newNodes);
                }
                newNodes.Clear();
            }
        }

        /// <summary>
        /// Advances all live paths one token at a time. A path that has no child for the token
        /// dies. A path at a node that can end may also branch into the extension root, which
        /// allows extensions to chain. Surviving paths are then replayed into chords, and the best
        /// one is returned, or null if none qualifies.
        /// </summary>
        public Chord Parse(List<ParserToken> tokens)
        {
            // The root has no NodeInfo and is not stored in the path. This keeps AllNodesToHere[i]
            // aligned with tokens[i] during replay.
            var anchor = new TreePath(new List<TreeNode>(), this.Root, addNode: false);
            var currentPaths = new List<TreePath>() { anchor };
            var nextPaths = new List<TreePath>();

            foreach (ParserToken token in tokens)
            {
                // Clearing the paths makes CreatePossibleChordsFromTreePaths return an empty list,
                // so Parse returns null.
                if (currentPaths.Count > MaxNumberOfPathsDuringParse)
                {
                    currentPaths.Clear();
                    break;
                }

                for (int i = 0; i < currentPaths.Count; i++)
                { // progress each possible state, keeping track of each possible path
                    TreePath path = currentPaths[i];
                    // Continue within the current sequence.
                    if (path.Node.NextNodes.TryGetValue(token, out List<TreeNode> nodes))
                    {
                        foreach (TreeNode node in nodes)
                        {
                            TreePath newPath = new TreePath(path.AllNodesToHere, node);
                            nextPaths.Add(newPath);
                        }
                    }
                    // The Info check excludes the root anchor, whose null Info would make
                    // CanEndHere fail. Without this branch, nothing could follow a completed
                    // chord.
                    if (path.Node.Info != null && path.Node.CanEndHere)
                    { // allow extended chords
                        if (this.RootForExtensions.NextNodes.TryGetValue(token, out nodes))
                        {
                            foreach (TreeNode node in nodes)
                            {
                                TreePath newPath = new TreePath(path.AllNodesToHere, node);
                                nextPaths.Add(newPath);
                            }
                        }
                    }
                }

                // The lists swap roles so the old current list is reused for the next token.
                List<TreePath> tmp = currentPaths;
                currentPaths = nextPaths;
                nextPaths = tmp; // avoid unnecessary memory allocation
                nextPaths.Clear();
            }

            // Paths are not checked for completion during the loop. Completion is decided here, by
            // replaying each path.
            var possibleChords = CreatePossibleChordsFromTreePaths(tokens, currentPaths);

            if (possibleChords.Count == 0)
            {
                return null;
            }
            else
            {
                return ChooseBestChord(possibleChords);
            }

        }

        /// <summary>
        /// For each surviving path, builds a fresh Chord by calling each node's callback in token
        /// order. The path is kept only if its last required node without a callback is later
        /// followed by a node with a callback. Example: Minor, Number7 through the sequence at 295
        /// is kept, while Minor alone stopping on that sequence's first node is dropped.
        /// </summary>
        private static List<(Chord chord, TreePath treePath)> CreatePossibleChordsFromTreePaths(List<ParserToken> tokens, List<TreePath> currentPaths)
        {

            var possibleChords = new List<(Chord chord, TreePath treePath)>();

            foreach (TreePath treePath in currentPaths)
            {
                Chord chord = new Chord();
                bool needsProcessing = true;
                for (int i = 0; i < tokens.Count; i++)
                {
                    // Every surviving path holds exactly one node per token, because each step
                    // appends one node and the anchor added none.
                    TreeNode node = treePath.AllNodesToHere[i];
                    if (node.Info != null)
                    {
                        if (node.Info.UpdateChord != null)
                        {
                            node.Info.UpdateChord(chord, tokens, i);
                            needsProcessing = false;
                        }
                        else if (!node.Info.IsOptional)
                        {
                            // A required node without a callback leaves the path unfinished until
                            // some later callback runs.
                            needsProcessing = true; // mandatory nodes that do not update the chord, also need processing
                        }
                    }
                }
                // Empty input leaves needsProcessing true for the anchor path, so no chord is
                // produced.
                if (!needsProcessing)
                {
                    possibleChords.Add((chord, treePath));
                }
            }

            return possibleChords;
        }

        /// <summary>
        /// Ranking: a preferred main-sequence end beats a preferred extension end, which beats a
        /// non-preferred end. Within a rank, fewer degrees wins, then fewer altered degrees. On a
        /// full tie the earlier candidate stays. For example, tokens NoteC, Number7 give Dominant7
        /// with zero degrees against Major plus Add 7, and Dominant7 wins.
        /// </summary>
        private static Chord ChooseBestChord(List<(Chord chord, TreePath treePath)> possibleChords)
        {

            // Counts degrees whose Alter is nonzero; the degree type is not considered.
            int CountAlters(Chord chord)
            {
                int n = 0;
                foreach (ChordDegree chordExtension in chord.Degrees)
                {
                    if (chordExtension.Alter != 0)
                    {
                        ++n;
                    }
                }
                return n;
            }

            (Chord firstChord, TreePath firstTreePath) = possibleChords[0];
            Chord bestChord = firstChord;
            TreePath bestChordTreePath = firstTreePath;

            // Starts at the first chord's count of altered degrees, so a tie on degree count
            // compares real counts.
            int bestChordNumberOfAlters = CountAlters(firstChord);

            // Passing -1 makes it recount the alters. Callers that already counted them pass the
            // count.
            void SaveChordAsBest(Chord chord, TreePath treePath, int numberOfAlters)
            {
                bestChord = chord;
                bestChordTreePath = treePath;
                bestChordNumberOfAlters = numberOfAlters == -1 ? CountAlters(chord) : numberOfAlters;
            }

            for (int i = 1; i < possibleChords.Count; i++)
            {
                (Chord thisChord, TreePath thisTreePath) = possibleChords[i];

                if (bestChord == null)
                {
                    bestChord = thisChord;
                    continue;
                }
                // else: we compare the chords

                NodeInfo bestInfo = bestChordTreePath.Node.Info;
                // Both infos come from the last node of each path, so only the node where a
                // candidate ends affects the ranking.
                NodeInfo thisInfo = thisTreePath.Node.Info;
                bool selectThisChordOverBest = false;
                bool keepCurrentBestChord = false;

                // A preferred extension ending loses only to a preferred main-sequence ending. Two
                // preferred endings of the same kind fall through to the degree comparison.
                if (thisInfo.IsPreferred)
                {
                    if (thisInfo.IsExtension)
                    {
                        if (bestInfo.IsPreferred)
                        {
                            if (!bestInfo.IsExtension)
                            {
                                keepCurrentBestChord = true;
                            }
                        }
                        else
                        {
                            selectThisChordOverBest = true;
                        }
                    }
                    else
                    {
                        if (!bestInfo.IsPreferred || bestInfo.IsExtension)
                        {
                            selectThisChordOverBest = true;
                        }
                    }
                }
                else if (bestInfo.IsPreferred)
                {
                    // A non-preferred candidate never displaces a preferred best.
                    keepCurrentBestChord = true;
                }

                if (!keepCurrentBestChord)
                {
                    if (selectThisChordOverBest)
                    {
                        SaveChordAsBest(thisChord, thisTreePath, -1);
                    }
                    else if (bestChord.Degrees.Count > thisChord.Degrees.Count)
                    {
                        // The candidate with fewer degrees wins, which favours a kind that implies
                        // the notes over the same notes added as separate degrees.
                        SaveChordAsBest(thisChord, thisTreePath, -1);
                    }
                    else if (bestChord.Degrees.Count == thisChord.Degrees.Count)
                    {
                        // On equal degree counts, the candidate with fewer altered degrees wins.
                        // If the counts are equal too, the current best stays.
                        int thisChordNumberOfAlters = CountAlters(thisChord);
                        if (bestChordNumberOfAlters > thisChordNumberOfAlters)
                        {
                            SaveChordAsBest(thisChord, thisTreePath, thisChordNumberOfAlters);
                        }
                    }
                }
            }
            return bestChord;
        }

        /// <summary>
        /// Debug dump listing every token path from each root down to a leaf, main root first.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("=============== ROOT ===============");
            ToStringNode(Root, sb);
            sb.AppendLine("=============== EXTENSIONS ===============");
            ToStringNode(RootForExtensions, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Depth-first walk that prints the accumulated token prefix at each leaf. A node
        /// registered under several tokens is visited once per token, so it appears on several
        /// lines.
        /// </summary>
        private void ToStringNode(TreeNode node, StringBuilder sb, string prefix = null)
        {
            if (node.NextNodes.Count == 0)
            {
                sb.AppendLine(prefix);
                return;
            }
            foreach (var item in node.NextNodes)
            {
                string newPrefix = (prefix != null ? prefix + " " : "") + item.Key.ToShortString();
                foreach (var nextNode in item.Value)
                {
                    this.ToStringNode(nextNode, sb, newPrefix);
                }
            }
        }

        /// <summary>
        /// A path's current node plus every node visited, one per consumed token. The constructor
        /// copies the list, so paths that branch from the same parent never share or alter each
        /// other's history.
        /// </summary>
        private struct TreePath
        {
            public TreeNode Node;
            public List<TreeNode> AllNodesToHere;
            public TreePath(List<TreeNode> allNodesToHere, TreeNode node, bool addNode = true)
            {
                this.AllNodesToHere = new List<TreeNode>(allNodesToHere);
                if (addNode)
                {
                    this.AllNodesToHere.Add(node);
                }
                this.Node = node;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(AllNodesToHere.ToStringAllElements(" -> ", node => node.Info.ToString()));
                return sb.ToString();
            }
        }
    }

    #endregion private
}
