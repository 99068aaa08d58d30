// Stand-in for Unity's old WWW (a yieldable request, sent when made) and WWWForm (fields and files
// as a URL-encoded or multipart body), on the UnityWebRequest stand-in: file:// and loopback http go
// through, any other host fails with "Cannot resolve destination host". Part of the Unity stand-in
// (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mimeType)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
        bool containsFiles;

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e) =>
            fields.Add((fieldName, e.GetBytes(value ?? ""), null, null));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            fields.Add((fieldName, contents ?? Array.Empty<byte>(), fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        /// <summary>The Content-Type of the body.</summary>
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            { "Content-Type", containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" },
        };

        /// <summary>The body: name=value pairs joined by '&amp;' (URL-encoded), or multipart when it holds files.</summary>
        public byte[] data
        {
            get
            {
                if (!containsFiles)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Escape(f.name) + "=" + Escape(Encoding.UTF8.GetString(f.value)))));
                var ms = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    Write("--" + boundary + "\r\n");
                    if (f.fileName == null)
                        Write($"Content-Disposition: form-data; name=\"{f.name}\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    else
                        Write($"Content-Disposition: form-data; name=\"{f.name}\"; filename=\"{f.fileName}\"\r\nContent-Type: {f.mimeType}\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        /// <summary>URL-encoding as a form does: unreserved characters stay, a space is '+', the rest %XX of UTF-8.</summary>
        internal static string Escape(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '-' || c == '_' || c == '.' || c == '~') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>A request sent when made; yield it in a coroutine to wait for it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form)
        {
            request = form == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            request = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST,
                new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData.Length == 0 ? null : postData));
            if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            if (postData != null && request.GetRequestHeader("Content-Type") == null) request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            request.SendWebRequest();
        }

        public override bool keepWaiting => !request.isDone;

        public bool isDone => request.isDone;

        public string url => request.url;

        /// <summary>Null on success; the connection error, or the HTTP status ("404 Not Found") for an HTTP error.</summary>
        public string error
        {
            get
            {
                if (!request.isDone) return null;
                if (request.result == UnityWebRequest.Result.ProtocolError)
                {
                    var e = request.error ?? "";
                    return e.StartsWith("HTTP/1.1 ") ? e.Substring(9) : e;
                }
                return request.result == UnityWebRequest.Result.Success ? null : request.error;
            }
        }

        /// <summary>The response as text ("" until it has come, or when it failed).</summary>
        public string text => request.isDone ? request.downloadHandler?.text ?? "" : "";

        public byte[] bytes => request.isDone ? request.downloadHandler?.data ?? Array.Empty<byte>() : Array.Empty<byte>();

        public float progress => request.downloadProgress < 0 ? 0 : request.downloadProgress;

        public float uploadProgress => request.uploadProgress < 0 ? 0 : request.uploadProgress;

        /// <summary>The response's headers, with its status line under "STATUS".</summary>
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var h = request.isDone ? request.GetResponseHeaders() ?? new Dictionary<string, string>() : new Dictionary<string, string>();
                if (request.isDone && request.responseCode > 0) h["STATUS"] = "HTTP/1.1 " + request.responseCode;
                return h;
            }
        }

        public static string EscapeURL(string s) => WWWForm.Escape(s);

        public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);

        public void Dispose() => request.Dispose();
    }
}
