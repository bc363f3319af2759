// Stand-in for the project's REST backend (the game/admin server, which is not here): a small HTTP server on 127.0.0.1.
// For any request (any method, any path) whose query has action=X it answers 200 with the file X.json of its data
// folder (application/json); a request without action for a page NAME.php (e.g. ipcheck.php) answers with NAME.json;
// another request without action answers with the file its path names in the data folder, as it is (e.g.
// /data/image_10mb.png, the bandwidth test's download); otherwise, or when that file is missing, 404. In a served file the text {{backend}} is
// replaced by this server's base address (http://127.0.0.1:<port>), so replies can hold URLs back to it. Requests keeps the asked URLs.
// Start: dotnet run --project stubs/Backend -- [port] [datafolder]   (defaults: 8085 and the data folder beside the project)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>The backend stand-in; tests and the player start and stop it in their own process.</summary>
public sealed class BackendServer : IDisposable
{
    public const int DefaultPort = 8085;

    private readonly HttpListener listener = new HttpListener();
    private readonly Task loop;

    public int Port { get; }
    public string DataFolder { get; }
    /// <summary>"http://127.0.0.1:port" without a trailing slash.</summary>
    public string BaseUrl => "http://127.0.0.1:" + Port;
    /// <summary>The path and query of each request answered so far, oldest first.</summary>
    public readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

    private BackendServer(int port, string dataFolder)
    {
        Port = port;
        DataFolder = Path.GetFullPath(dataFolder);
        listener.Prefixes.Add(BaseUrl + "/");
        listener.Start();
        loop = Task.Run(Serve);
    }

    /// <summary>Starts serving <paramref name="dataFolder"/> (null: the default folder); port 0 picks a free port.</summary>
    public static BackendServer Start(int port = DefaultPort, string dataFolder = null)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        return new BackendServer(port, dataFolder ?? DefaultDataFolder());
    }

    /// <summary>stubs/Backend/data: found by walking up from the running program's folder, else beside this source file.</summary>
    public static string DefaultDataFolder() => FindDataFolder();

    private static string FindDataFolder([CallerFilePath] string sourceFile = "")
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (File.Exists(Path.Combine(dir.FullName, "Backend.csproj")))
                return Path.Combine(dir.FullName, "data");
            string nested = Path.Combine(dir.FullName, "stubs", "Backend", "data");
            if (Directory.Exists(nested))
                return nested;
        }
        string besideSource = Path.Combine(Path.GetDirectoryName(sourceFile) ?? "", "data");
        return Directory.Exists(besideSource) ? besideSource : Path.GetFullPath("data");
    }

    public void Stop()
    {
        if (!listener.IsListening) return;
        listener.Stop();
        listener.Close();
        try { loop.Wait(2000); } catch (AggregateException) { }
    }

    public void Dispose() => Stop();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; } // stopped
            try { Answer(ctx); }
            catch (Exception e) { Console.WriteLine("backend: error " + e.Message); }
        }
    }

    private void Answer(HttpListenerContext ctx)
    {
        string action = ctx.Request.QueryString["action"];
        if (string.IsNullOrEmpty(action) && ctx.Request.Url.AbsolutePath.EndsWith(".php"))
            action = Path.GetFileNameWithoutExtension(ctx.Request.Url.AbsolutePath);
        string file = null;
        bool json = !string.IsNullOrEmpty(action);
        // Only a plain file name: no path separators or "..".
        if (json && action.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && action != "." && action != "..")
            file = Path.Combine(DataFolder, action + ".json");
        else if (!json)
        {
            // Without action: the data folder's file under the asked path (only inside that folder).
            file = Path.GetFullPath(Path.Combine(DataFolder, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
            if (!file.StartsWith(DataFolder + Path.DirectorySeparatorChar)) file = null;
        }

        Requests.Enqueue(ctx.Request.RawUrl);
        var response = ctx.Response;
        if (file != null && File.Exists(file))
        {
            byte[] body = json ? Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{{backend}}", BaseUrl)) : File.ReadAllBytes(file);
            response.StatusCode = 200;
            response.ContentType = json ? "application/json" : "application/octet-stream";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
        else
        {
            response.StatusCode = 404;
        }
        Console.WriteLine("backend: " + ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " -> " + response.StatusCode);
        response.Close();
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        int port = BackendServer.DefaultPort;
        if (args.Length > 0 && !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: Backend [port] [datafolder]");
            return 2;
        }
        string folder = args.Length > 1 ? args[1] : null;

        using (BackendServer server = BackendServer.Start(port, folder))
        {
            Console.WriteLine("backend: serving " + server.DataFolder + " at " + server.BaseUrl + "/ (Ctrl+C stops)");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
        }
        return 0;
    }
}
