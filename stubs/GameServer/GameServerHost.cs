// Stands in for the game server: the HTTP side of dispatch.php on 127.0.0.1. It reads the form of a
// request (url-encoded body, multipart body or query string), lets World answer it and sends the
// reply as raw gzip bytes of the JSON text, without a Content-Encoding header (the client gunzips
// the body itself).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>The game-server stand-in: start it in-process (tests) or as a console program.</summary>
public class GameServerHost
{
    private readonly HttpListener listener = new HttpListener();
    private readonly World world;

    private GameServerHost(int port, string dataFile)
    {
        this.world = new World(dataFile);
        this.Url = "http://127.0.0.1:" + port;
        this.listener.Prefixes.Add(this.Url + "/");
        this.listener.Prefixes.Add("http://localhost:" + port + "/");
        this.listener.Start();
        new Thread(this.Loop) { IsBackground = true, Name = "GameServer" }.Start();
    }

    /// <summary>"http://127.0.0.1:PORT".</summary>
    public string Url { get; private set; }

    /// <summary>Starts a server on 127.0.0.1:port with the data file (null = data.json beside this assembly).</summary>
    public static GameServerHost Start(int port, string dataFile)
    {
        return new GameServerHost(port, dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "data.json"));
    }

    /// <summary>Stops listening.</summary>
    public void Stop()
    {
        try { this.listener.Stop(); this.listener.Close(); } catch (ObjectDisposedException) { }
    }

    public static int Main(string[] args)
    {
        int port;
        if (args.Length == 0 || !int.TryParse(args[0], out port))
        {
            port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port) ? port : 8087;
        }

        var host = Start(port, args.Length > 1 ? args[1] : null);
        Console.WriteLine("listening on " + host.Url);
        Console.Out.Flush();
        var started = DateTime.UtcNow;
        while (Console.In.ReadLine() != null) { }

        // End of input at once means no input was ever connected (a background job reads /dev/null):
        // then the server runs until it is killed.
        if ((DateTime.UtcNow - started).TotalSeconds < 1) { Thread.Sleep(Timeout.Infinite); }
        host.Stop();
        return 0;
    }

    private void Loop()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try { context = this.listener.GetContext(); } catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => this.Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        try
        {
            Hashtable reply;
            var form = ReadForm(context.Request);
            lock (this.world) { reply = this.world.Dispatch(form); }
            byte[] body;
            using (var ms = new MemoryStream())
            {
                using (var zip = new GZipStream(ms, CompressionMode.Compress))
                {
                    byte[] text = Encoding.UTF8.GetBytes(Json.Encode(reply));
                    zip.Write(text, 0, text.Length);
                }

                body = ms.ToArray();
            }

            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer: " + e);
            try { context.Response.Abort(); } catch (Exception) { }
        }
    }

    private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        var form = new Dictionary<string, string>();
        ParseUrlEncoded(request.Url.Query.TrimStart('?'), form);
        if (!request.HasEntityBody) { return form; }
        byte[] body;
        using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); body = ms.ToArray(); }
        string type = request.ContentType ?? string.Empty;
        var boundary = Regex.Match(type, "boundary=\"?([^\";]+)");
        if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary.Success)
        {
            // Latin-1 keeps one char per byte, so binary parts survive the split.
            var latin = Encoding.GetEncoding(28591);
            foreach (string part in latin.GetString(body).Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = head < 0 ? Match.Empty : Regex.Match(part.Substring(0, head), "name=\"([^\"]*)\"");
                if (!name.Success) { continue; }
                string value = part.Substring(head + 4);
                if (value.EndsWith("\r\n", StringComparison.Ordinal)) { value = value.Substring(0, value.Length - 2); }
                form[name.Groups[1].Value] = Encoding.UTF8.GetString(latin.GetBytes(value));
            }
        }
        else
        {
            ParseUrlEncoded(Encoding.UTF8.GetString(body), form);
        }

        return form;
    }

    private static void ParseUrlEncoded(string text, Dictionary<string, string> form)
    {
        foreach (string pair in text.Split('&'))
        {
            if (pair.Length == 0) { continue; }
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            form[Uri.UnescapeDataString(key.Replace('+', ' '))] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
        }
    }
}
