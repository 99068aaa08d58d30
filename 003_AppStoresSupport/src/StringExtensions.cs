/*
 * String helpers for first-letter casing and quoting, plus prefix and suffix checks that compare
 * characters one by one.
 */
using System;
using UnityEngine;

public static class StringExtensions
{
    public static string ToTitleCase(this string text)
    {
        // Keeps the first character as given and lower-cases the rest: "HELLO" gives "Hello",
        // "hELLO" gives "hello". Needs non-empty text.
        return text[0] + text.Substring(1).ToLower();
    }

    public static string Quotify(this string text)
    {
        return "\"" + text + "\"";
    }

    public static bool StartsWithFast(this String str, string prefix)
    {
        if (prefix.Length > str.Length) { return false; }
        for(var i = 0; i < prefix.Length; i++)
        {
            if (str[i] != prefix[i]) { return false; }
        }
        return true;
    }

    public static bool EndsWithFast(this String str, string suffix)
    {
        if (suffix.Length > str.Length) { return false; }
        // Compares the last suffix.Length characters: "file.txt" with ".txt" starts at index 4.
        var startingIndex = str.Length - suffix.Length;
        for(var i = 0; i < suffix.Length; i++)
        {
            if (str[startingIndex + i] != suffix[i]) { return false; }
        }
        return true;
    }
}
