using System.Collections.Generic;
using UnityEngine;

//This class holds a single subtitle element of a srt subtitle file
public class SubtitleElement
{
    public float startSeconds;//This subtitle will show up at this time of the videoplayer
    public float endSeconds;//This subtitle will hide at this time of the videoplayer
    public int index;//No real use so far
    /// <summary>
    /// Filled in file order, one entry per text line of the block.
    /// </summary>
    public List<string> lines;//The text for this element. If lines.Count >= 2, we have a 2-line subtitle

    public SubtitleElement()
    {
        this.lines = new List<string>();
        this.index = -1;
        this.startSeconds = -1;
        this.endSeconds = -1;
    }
}

public class SubtitleReader : MonoBehaviour
{
    //Called when timestamp is of the form 00:00:05,627
    private static float GetSecondsFromTimeStamp(string timestamp)
    {
        // Only "H:M:S,ms" splits into three parts. A stray ":" or missing hour field returns -1,
        // which callers treat as a parse failure.
        string[] timeParts = timestamp.Split(':');
        if (timeParts.Length != 3) return -1;

        var result = 0f;

        try
        {
            result += int.Parse(timeParts[0]) * 3600;
            result += int.Parse(timeParts[1]) * 60;
            // A timestamp with no comma throws on secondsParts[1]; the catch turns that into -1.
            string[] secondsParts = timeParts[2].Split(',');//example: 30,243
            result += int.Parse(secondsParts[0]);
            // The part after the comma counts as thousandths, so "30,243" adds 30 + 0.243 seconds.
            // A two-digit fraction such as "30,24" would add only 0.024.
            result += int.Parse(secondsParts[1]) * 0.001f;

            return result;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Encountered exception on SubtitleReader.GetSecondsFromTimestamp! Exception message is: " + ex.Message);
            return -1;
        }
    }

    public static List<SubtitleElement> ReadSubtitles(string path)
    {
        var result = new List<SubtitleElement>();

        var asset = Resources.Load<TextAsset>(path);
        // Null here and on any malformed block, so callers must check for null rather than an
        // empty list.
        if (asset == null) return null;

        // Splitting on '\n' alone leaves '\r' on Windows line endings. int.Parse ignores trailing
        // whitespace, but the '\r' stays at the end of each text line.
        var subtitlesLines = asset.text.Split('\n');

        SubtitleElement newElement = new SubtitleElement();
        bool readingIndex = false;
        bool readingTime = false;

        foreach (var line in subtitlesLines)
        {
            // Every blank line adds an element, so consecutive blank lines add empty elements with
            // index, start and end all -1.
            if (string.IsNullOrWhiteSpace(line))
            {
                //Empty line -> save old element, create a new one and reset state
                result.Add(newElement);
                newElement = new SubtitleElement();
                readingIndex = false;
                readingTime = false;
                continue;
            }
            else
            {
                int parsedIndex;
                if (!readingIndex)
                {
                    if(!int.TryParse(line, out parsedIndex))
                    {
                        Debug.LogError("Error in subtitle, expecting subtitle index but got: " + line);
                        return null;
                    }
                    readingIndex = true;
                    newElement.index = int.Parse(line);
                    continue;
                }

                if (!readingTime)
                {
                    string[] subStrings = line.Split(new string[] { "-->" }, System.StringSplitOptions.None);

                    if (subStrings.Length != 2)
                    {
                        Debug.LogError("Error in subtitle, expecting two timestamps separated by --> but got: " + line);
                        return null;
                    }

                    var startSeconds = GetSecondsFromTimeStamp(subStrings[0]);
                    var endSeconds = GetSecondsFromTimeStamp(subStrings[1]);

                    if (startSeconds == -1)
                    {
                        Debug.LogError("Error in subtitle, expected start timestamp of form H:M:s,ms but got: " + line);
                        return null;
                    }

                    if (endSeconds == -1)
                    {
                        Debug.LogError("Error in subtitle, expected end timestamp of form H:M:s,ms but got: " + line);
                        return null;
                    }

                    newElement.startSeconds = startSeconds;
                    newElement.endSeconds = endSeconds;
                    readingTime = true;
                    continue;
                }

                //We assume the rest is text
                newElement.lines.Add(line);
            }
        }

        // Adds the last block when the file has no trailing blank line. If it does end blank, this
        // adds one more empty element.
        result.Add(newElement);

        return result;
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
