/*
 * Reads tempo, track name, time signature and channel from a MIDI file through NAudio, and each
 * public method opens the file again from its path with strict parsing off. The file is opened
 * outside each try, so a missing or unreadable file throws to the caller, and only the event scans
 * are guarded. Results are kept in fields, so a scan that finds nothing returns the value left by
 * an earlier call. MidiEventT is a lazy type filter that GetBpm uses to gather the tempo events of
 * track 0 into the static tempos list.
 */
using NAudio.Midi;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MidiPropertiesGetter : MonoBehaviour
{
    private string trackName = "";

    /// <summary>
    /// Replaced on every GetBpm call. Because it is static, all instances share the tempo events of
    /// the last file read.
    /// </summary>
    public static List<TempoEvent> tempos;

    private string timeSignature = "4/4";

    private int timeSignatureNumerator = 4;

    private int timeSignatureDenominator = 4;

    private int trackChannel;

    /// <summary>
    /// Looked up once when the component is created, then used as the prefix of both scan error
    /// dialogs.
    /// </summary>
    private string genericErrorText = Language.Get("error-generic");

    private string totalTime;

    public float GetBpm(string midiFile)
    {
        bool strictParsing = false;
        MidiFile midiF = new MidiFile(midiFile, strictParsing);
        tempos = new List<TempoEvent>(MidiEventT<TempoEvent>(midiF));

        // Takes the first tempo event of track 0. A file with no tempo event there has the MIDI
        // default tempo of 120 bpm.
        return tempos.Count > 0 ? (float)tempos[0].Tempo : 120f;
    }

    public string GetTrackName(string midiFile, int trackId)
    {
        bool strictParsing = false;
        MidiFile midiF = new MidiFile(midiFile, strictParsing);
        trackName = "";

        try
        {
            // The first SequenceTrackName text is used. Any exception gives "notrack", and a track
            // without a name gives "".
            foreach (var midiEvent in midiF.Events.GetTrackEvents(trackId))
            {
                if (midiEvent.CommandCode == MidiCommandCode.MetaEvent)
                {
                    var metaEvent = (MetaEvent)midiEvent;
                    if (metaEvent.MetaEventType == MetaEventType.SequenceTrackName)
                    {
                        var te = (TextEvent)metaEvent;
                        trackName = te.Text;
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
            trackName = "notrack";
        }

        return trackName;
    }

    public string GetTimeSignature(string midiFile, int trackId)
    {
        bool strictParsing = false;
        MidiFile midiF = new MidiFile(midiFile, strictParsing);

        try
        {
            // trackId is not used, so the time signature always comes from track 0. The loop has
            // no break, so the last TimeSignature event there wins.
            foreach (var midiEvent in midiF.Events.GetTrackEvents(0))
            {
                if (midiEvent.CommandCode == MidiCommandCode.MetaEvent)
                {
                    if (((MetaEvent)midiEvent).MetaEventType == MetaEventType.TimeSignature)
                    {
                        var te = (TimeSignatureEvent)midiEvent;
                        timeSignatureNumerator = te.Numerator;
                        // Denominator is used as an exponent of two, so 3 gives 8, and a numerator
                        // of 6 yields "6/8".
                        timeSignatureDenominator = (int)Mathf.Pow(2f, te.Denominator);
                        timeSignature = timeSignatureNumerator + "/" + timeSignatureDenominator;
                    }
                }
            }
        }
        catch
        {
            AppMessageDialog.Create(genericErrorText + Language.Get("error-time-signature"), null, null, null);
        }

        // With no TimeSignature event, or when the scan fails, the previous value is returned,
        // which is "4/4" on the first call.
        return timeSignature;
    }

    public int GetTrackChannel(string midiFile, int trackIndex)
    {
        bool strictParsing = false;
        MidiFile midiF = new MidiFile(midiFile, strictParsing);
        try
        {
            foreach (var midiEvent in midiF.Events.GetTrackEvents(trackIndex))
            {
                // The channel of the first note-on becomes the track channel and is also written
                // to MidiValues.channelNumber, numbered 0 to 15 as the MIDI players number them
                // (NAudio numbers them 1 to 16).
                if (midiEvent.CommandCode == MidiCommandCode.NoteOn)
                {
                    trackChannel = midiEvent.Channel - 1;
                    MidiValues.channelNumber = trackChannel;
                    break;
                }
            }
        }
        catch
        {
            AppMessageDialog.Create(genericErrorText + Language.Get("error-channels"), null, null, null);
        }

        // A track with no note-on returns the last channel found, which is 0 on first use, and
        // leaves MidiValues.channelNumber unchanged.
        return trackChannel;
    }

    internal static IEnumerable<T> MidiEventT<T>(MidiFile midi, int tkid = 0, int max = -1) where T : MidiEvent
    {
        // LIMIT caps matches, not events scanned. A max of -1, or one at least the track length,
        // allows every match; a max of 1 yields only the first, and a max of 0 yields none.
        int LIMIT = midi.Events[tkid].Count;
        int counter = 0;
        if (max != -1 && max < LIMIT)
            LIMIT = max;
        // As an iterator, this runs only when enumerated, so an invalid tkid throws in the
        // caller's loop, such as the List constructor in GetBpm.
        for (int i = 0; i < midi.Events[tkid].Count; i++)
        {
            if (counter == LIMIT)
                break;
            if (midi.Events[tkid][i] is T)
            {
                counter++;
                yield return midi.Events[tkid][i] as T;
            }
        }
    }
}
