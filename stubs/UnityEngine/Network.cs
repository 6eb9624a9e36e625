// Stands in for the Unity engine: WWW (a real HTTP request on a worker thread) and WWWForm.
// Hosts other than this machine are sent to the server named by the environment variable GAME_SERVER.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW
    {
        static readonly object Gate = new object();
        static int pending;
        volatile bool done;
        string errorText;
        byte[] data = new byte[0];

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Uri target;
            this.errorText = Redirect(url, out target);
            if (this.errorText != null) { this.done = true; return; }
            lock (Gate) { pending++; }
            ThreadPool.QueueUserWorkItem(_ => this.Run(target, postData, headers));
        }

        public bool isDone { get { return this.done; } }
        public string error { get { return this.done ? this.errorText : null; } }
        public byte[] bytes { get { return this.done ? this.data : new byte[0]; } }
        public int bytesDownloaded { get { return this.bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(this.bytes); } }
        /// <summary>
        /// A new empty Texture on each call in this stub; Unity decodes the downloaded bytes as an
        /// image.
        /// </summary>
        public Texture texture { get { return new Texture(); } }

        /// <summary>Loopback URLs stay; any other host is replaced by GAME_SERVER's scheme, host and port.</summary>
        static string Redirect(string url, out Uri target)
        {
            Uri u, server;
            target = null;
            // Only absolute http and https URLs are accepted here, so a file URL, which Unity's
            // WWW can load, ends at once with this error.
            if (!Uri.TryCreate(url, UriKind.Absolute, out u) || (u.Scheme != "http" && u.Scheme != "https")) { return "URL is not valid: " + url; }
            if (u.IsLoopback) { target = u; return null; }
            if (!Uri.TryCreate(Environment.GetEnvironmentVariable("GAME_SERVER") ?? string.Empty, UriKind.Absolute, out server) || !server.IsLoopback)
            {
                return "Cannot resolve destination host " + u.Host + " (GAME_SERVER is not set to a server on this machine)";
            }

            target = new UriBuilder(u) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
            return null;
        }

        void Run(Uri target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(target);
                request.Proxy = null;
                request.Method = postData == null ? "GET" : "POST";
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { request.ContentType = h.Value; }
                    else if (h.Key.Equals("User-Agent", StringComparison.OrdinalIgnoreCase)) { request.UserAgent = h.Value; }
                    else { request.Headers[h.Key] = h.Value; }
                }

                if (postData != null)
                {
                    request.ContentType = request.ContentType ?? "application/x-www-form-urlencoded";
                    request.ContentLength = postData.Length;
                    using (var s = request.GetRequestStream()) { s.Write(postData, 0, postData.Length); }
                }

                using (var response = (HttpWebResponse)request.GetResponse()) { this.data = ReadAll(response); }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                if (response != null) { this.data = ReadAll(response); }
                this.errorText = response != null ? (int)response.StatusCode + " " + response.StatusDescription : ex.Message;
            }
            catch (Exception ex)
            {
                this.errorText = ex.Message;
            }

            lock (Gate)
            {
                this.done = true;
                pending--;
                Monitor.PulseAll(Gate);
            }
        }

        static byte[] ReadAll(WebResponse response)
        {
            using (var s = response.GetResponseStream())
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        /// <summary>Used by the frame loop: while requests are under way, give them a few milliseconds.</summary>
        internal static void WaitForReplies()
        {
            lock (Gate)
            {
                if (pending > 0) { Monitor.Wait(Gate, 20); }
            }
        }
    }

    /// <summary>Form fields url-encoded; multipart/form-data once binary data is added.</summary>
    public sealed class WWWForm
    {
        readonly List<string[]> fields = new List<string[]>();
        readonly List<byte[]> values = new List<byte[]>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value)
        {
            this.fields.Add(new[] { fieldName, null, null });
            this.values.Add(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            this.multipart = true;
            this.fields.Add(new[] { fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream" });
            this.values.Add(contents);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", this.multipart ? "multipart/form-data; boundary=" + this.boundary : "application/x-www-form-urlencoded" } };
            }
        }

        public byte[] data
        {
            get
            {
                var m = new MemoryStream();
                for (int i = 0; i < this.fields.Count; i++)
                {
                    var f = this.fields[i];
                    string head = !this.multipart
                        ? (i > 0 ? "&" : string.Empty) + WebUtility.UrlEncode(f[0]) + "="
                        : "--" + this.boundary + "\r\nContent-Disposition: form-data; name=\"" + f[0] + "\""
                          + (f[1] != null ? "; filename=\"" + f[1] + "\"\r\nContent-Type: " + f[2] : string.Empty) + "\r\n\r\n";
                    var value = this.multipart ? this.values[i] : Encoding.ASCII.GetBytes(WebUtility.UrlEncode(Encoding.UTF8.GetString(this.values[i])));
                    var bytes = Encoding.UTF8.GetBytes(head);
                    m.Write(bytes, 0, bytes.Length);
                    m.Write(value, 0, value.Length);
                    if (this.multipart) { m.Write(new byte[] { 13, 10 }, 0, 2); }
                }

                if (this.multipart)
                {
                    var end = Encoding.ASCII.GetBytes("--" + this.boundary + "--\r\n");
                    m.Write(end, 0, end.Length);
                }

                return m.ToArray();
            }
        }
    }
}
