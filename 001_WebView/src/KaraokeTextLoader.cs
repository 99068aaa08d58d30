/*
 * Reads karaoke lines for the current Muji's song from a CSV sheet in Resources. Row one names the
 * language zones, and each zone owns four adjacent columns: words, start time, duration and
 * per-word colorize times. Load finds the song's header row and the rows after it, then fills one
 * KaraokeText per row, pairing each word with its time.
 */
using System;
using System.Globalization;
using Ideafixxxer.CsvParser;
using UnityEngine;

public static class KaraokeTextLoader
{
	// 1st row = zones
	// 3rd row and onwards = lines content
	// Number of words in the Words column must match the number of words in Colorize Time
	public static KaraokeText[] Load(MujiType mujiType)
	{
		string[][] sheet =
			CsvParser.Parse(Resources.Load<TextAsset>("Localization/Karaoke").text);
		// zoneIndex is the first of the zone's four columns, and IndexOf gives -1 when the
		// language's zone has no column.
		int zoneIndex =
			Array.IndexOf(sheet[0], UserSettings.Active.Language.ToZone());
		var songName = mujiType.MujiTypeToSongName();
		int karaokeTextLength;
		int index = IndexOfSongInfo(sheet, songName, zoneIndex, out karaokeTextLength);
		// A song that is not found gives index -1, so callers get null rather than an empty array.
		if (index < 0 || karaokeTextLength <= 0)
			return null;
		var karaokeText = new KaraokeText[karaokeTextLength];
		for (int k = 0; k < karaokeTextLength; k++)
		{
			var line = sheet[index + k];
			FillKaraokeText(ref karaokeText[k], line, zoneIndex);
		}
		return karaokeText;
	}

	private static int IndexOfSongInfo(
		string[][] sheet, string songName, int zoneIndex, out int length)
	{
		int index = -1;
		// Scanning starts at row 2, skipping the zone row and the second row.
		for (int k = 2; k < sheet.Length; k++)
		{
			if (sheet[k][SONG_NAME_COLUMN_INDEX] == songName)
			{
				index = k;
				break;
			}
		}

		int j = index + 1;
		for (; j < sheet.Length; j++)
		{
			var line = sheet[j];
			// The block ends at the first row whose zone cell is empty or that names another song
			// in column 0. The header row is counted and filled too, since it also carries a line.
			if (string.IsNullOrEmpty(line[zoneIndex]) ||
				!string.IsNullOrEmpty(line[SONG_NAME_COLUMN_INDEX]))
				break;
		}

		// Example: header at row 5 and the loop stops at row 9 gives length 4, rows 5 to 8.
		length = j - index;
		
		return index;
	}

	private const int SONG_NAME_COLUMN_INDEX = 0;
	
	private static void FillKaraokeText(
		ref KaraokeText karaokeText, string[] line, int zoneIndex)
	{
		karaokeText.Time = GetTime(line, zoneIndex);
		karaokeText.Duration = GetDuration(line, zoneIndex);
				
		string[] words = GetWords(line, zoneIndex);
		float[] timesForWords = GetTimesForWords(line, zoneIndex);
		// Mismatched counts abort the whole load with an exception, so no word is left without a
		// time.
		if (words.Length != timesForWords.Length)
			throw new ArgumentException(
				$"words and timesForWords have different lengths");
		
		karaokeText.Words = new TextAndTime[words.Length];
		for (int i = 0; i < karaokeText.Words.Length; i++)
		{
			karaokeText.Words[i].Word = words[i];
			karaokeText.Words[i].ColorizeTime = timesForWords[i];
		}
	}

	private static string[] GetWords(string[] line, int zoneIndex)
	{
		int wordIndex = zoneIndex + 0;
		// Words are split on single spaces after trimming, so two adjacent spaces yield an empty
		// word. The time column is split the same way, which keeps the two counts comparable.
		string[] words = line[wordIndex].Trim().Split(' ');
		return words;
	}

	private static float GetTime(string[] line, int zoneIndex)
	{
		int timeIndex = zoneIndex + 1;
		// The sheet writes times with a dot, whatever the device's locale.
		return float.Parse(line[timeIndex], CultureInfo.InvariantCulture);
	}

	private static float GetDuration(string[] line, int zoneIndex)
	{
		int durationIndex = zoneIndex + 2;
		return float.Parse(line[durationIndex], CultureInfo.InvariantCulture);
	}

	private static float[] GetTimesForWords(string[] line, int zoneIndex)
	{
		int timesForWordsIndex = zoneIndex + 3;
		string[] colTimes = line[timesForWordsIndex].Trim().Split(' ');
		var floats = new float[colTimes.Length];
		for (int i = 0; i < colTimes.Length; i++)
		{
			floats[i] = float.Parse(colTimes[i], CultureInfo.InvariantCulture);
		}
		return floats;
	}
}
