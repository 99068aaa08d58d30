// Stand-in for the Muji app's licence server (a web server of its own, not rebuilt), at the address
// that the [Application] prefab names (ProtectedData.webserverCheckURL / webserverConfirmURL). It
// refuses every check with the answer that the code reads as an invalid key ("DoesNotExist"), and
// never answers Ok: no key is made and nothing passes. The host (the player, the tests) starts it
// once a process; it keeps what it was sent for the host.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class LicenceServer
{
    public const string Url = "http://127.0.0.1:8750/";

    static HttpListener listener;
    static readonly List<string> requests = new List<string>();

    /// <summary>The path and form of each request, in order.</summary>
    public static IReadOnlyList<string> Requests
    {
        get { lock (requests) return requests.ToArray(); }
    }

    /// <summary>Listens at <see cref="Url"/> unless it already does.</summary>
    public static void Start()
    {
        lock (requests)
        {
            if (listener != null) return;
            var starting = new HttpListener();
            starting.Prefixes.Add(Url);
            starting.Start();
            listener = starting;
        }
        new Thread(Serve) { IsBackground = true, Name = "Licence server" }.Start();
    }

    static void Serve()
    {
        var refusal = Encoding.UTF8.GetBytes("{\"Result\":\"DoesNotExist\"}");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            using (var body = new StreamReader(context.Request.InputStream))
                lock (requests) requests.Add(context.Request.Url.AbsolutePath + "?" + body.ReadToEnd());
            context.Response.OutputStream.Write(refusal, 0, refusal.Length);
            context.Response.Close();
        }
    }
}
