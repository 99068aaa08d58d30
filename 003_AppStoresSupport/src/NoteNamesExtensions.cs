using System;
using UnityEngine;


public static class NoteNamesExtensions
{
    // The other spellings of NoteNames values. They are not enum members, so that Enum.GetValues
    // gives each naming once.
    extension(NoteNames)
    {
        /// <summary>
        /// German letters: C D E F G A H.
        /// </summary>
        public static NoteNames H => NoteNames.CDEFGAH;

        /// <summary>
        /// Letters: C D E F G A B.
        /// </summary>
        public static NoteNames C => NoteNames.CDEFGAB;

        /// <summary>
        /// Do Re Mi Fa Sol La Si.
        /// </summary>
        public static NoteNames D => NoteNames.DoReMiFaSolLaSi;

        /// <summary>
        /// Do Re Mi Fa Sol La Ti.
        /// </summary>
        public static NoteNames Do => NoteNames.DoReMiFaSolLaTi;

        /// <summary>
        /// The international letters, C D E F G A B.
        /// </summary>
        public static NoteNames International => NoteNames.CDEFGAB;
    }

    /// <summary>
    /// Gives the localized label of the whole naming system. Any value other than the four listed
    /// throws.
    /// </summary>
    public static string ToLocalizedName(this NoteNamesType noteNames)
    {
        switch (noteNames)
        {
            case NoteNamesType.CDEFGAB:
                return Language.Get("c-d-e-b");

            case NoteNamesType.CDEFGAH:
                return Language.Get("c-d-e-h");

            case NoteNamesType.DoReMiFaSolLaSi:
                return Language.Get("do-re-mi-si");

            case NoteNamesType.DoReMiFaSolLaTi:
                return Language.Get("do-re-mi-ti");

            default:
                throw new Exception("Unknown " + noteNames.GetType() + " " + noteNames);
        }
    }
}
