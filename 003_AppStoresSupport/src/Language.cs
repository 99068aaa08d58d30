using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The texts of the apps in the loaded language, from one table in Resources
/// ("Localization/Language", CSV): the first row is "key" and the zones ("en-GB", "pt-PT", ...),
/// each other row a key and its text in each zone. Loading a language raises LanguageChangeEvent.
/// </summary>
public static class Language
{
    private const string TABLE_PATH = "Localization/Language";

    private static string[] zones;
    private static Dictionary<string, string[]> texts;

    // The column of the loaded zone; the first zone's until a language loads.
    private static int zoneIndex;

    /// <summary>
    /// The loaded zone, e.g. "en-GB"; null until a language loads.
    /// </summary>
    public static string Zone { get; private set; }

    public static bool IsInitialized => Zone != null;

    /// <summary>
    /// Loads one of the hub's languages. With force (a user's choice) it replaces the loaded
    /// language; without, it loads only while no language is loaded.
    /// </summary>
    public static void Load(LanguageZone zone, bool force = false)
    {
        if (force || !IsInitialized)
        {
            Load(zone == LanguageZone.Portuguese_PT ? "pt-PT" : zone == LanguageZone.German_DE ? "de-DE" : "en-GB");
        }
    }

    /// <summary>
    /// Loads the language of a zone of the table. A zone the table lacks is logged and changes
    /// nothing.
    /// </summary>
    public static void Load(string zone)
    {
        readTable();
        int index = Array.IndexOf(zones, zone);
        if (index < 0)
        {
            Debug.LogWarning("Language: no zone " + zone + " in " + TABLE_PATH);
            return;
        }

        zoneIndex = index;
        Zone = zone;
        Events.Raise(new LanguageChangeEvent());
    }

    /// <summary>
    /// Returns the text of the key in the loaded language. A key with no text there is logged and
    /// comes back as "[key]".
    /// </summary>
    public static string Get(string key)
    {
        readTable();
        string[] row;
        if (key != null && texts.TryGetValue(key, out row) && zoneIndex < row.Length && row[zoneIndex] != "")
        {
            return row[zoneIndex];
        }

        Debug.LogWarning("Language: no text for key \"" + key + "\" in " + (Zone ?? "the table"));
        return "[" + key + "]";
    }

    private static void readTable()
    {
        if (texts != null) return;

        texts = new Dictionary<string, string[]>();
        TextAsset table = Resources.Load<TextAsset>(TABLE_PATH);
        List<string[]> rows = table != null ? parseCsv(table.text) : new List<string[]>();
        if (rows.Count == 0)
        {
            Debug.LogWarning("Language: no table at " + TABLE_PATH);
            zones = new string[0];
            return;
        }

        zones = rows[0].Skip(1).ToArray();
        for (int i = 1; i < rows.Count; i++)
        {
            if (rows[i][0] != "")
            {
                texts[rows[i][0]] = rows[i].Skip(1).ToArray();
            }
        }
    }

    /// <summary>
    /// Splits CSV text into rows of cells. A cell in double quotes may hold commas, line breaks
    /// and doubled quotes ("").
    /// </summary>
    private static List<string[]> parseCsv(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',' || c == '\n')
            {
                row.Add(cell.ToString());
                cell.Clear();
                if (c == '\n')
                {
                    rows.Add(row.ToArray());
                    row.Clear();
                }
            }
            else if (c != '\r') cell.Append(c);
        }

        if (cell.Length > 0 || row.Count > 0)
        {
            row.Add(cell.ToString());
            rows.Add(row.ToArray());
        }

        return rows;
    }
}
