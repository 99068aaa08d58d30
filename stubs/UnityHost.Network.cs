// The host's part (not Unity API) for the network: the URLs the program asked for with
// UnityWebRequest or WWW, in order (file:// ones too). A fresh world (Reset) clears them.
using System.Collections.Generic;

public static partial class UnityHost
{
    static readonly List<string> requestedUrls = new List<string>();

    /// <summary>Every URL sent (UnityWebRequest.SendWebRequest, new WWW), in order.</summary>
    public static IReadOnlyList<string> RequestedUrls => requestedUrls;

    internal static void RecordWebRequest(string url)
    {
        lock (requestedUrls) requestedUrls.Add(url);
    }

    internal static void ClearWebRequests()
    {
        lock (requestedUrls) requestedUrls.Clear();
    }
}
