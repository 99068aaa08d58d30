using System;
using UnityEngine;


public static class NoteNamesExtensions
{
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
