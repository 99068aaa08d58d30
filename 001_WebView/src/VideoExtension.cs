/*
 * Maps a Video value to its name, returning a placeholder string for any value without a case.
 */
using UnityEngine;


public static class VideoExtension {
    public static string GetName(this Video v) {
        switch (v) {
            case Video.WomTrailer: return "WomTrailer";
        }
        return "<video name missing>";
    }
}
