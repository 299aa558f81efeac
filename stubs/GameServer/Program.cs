// Stand-in for the game server: listens on 127.0.0.1, reads WebRequestPost's body and hands each ctr/act to Server.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

public static class Program
{
    public static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>
    /// GameServer PORT [STATE_FILE]: PORT 0 takes a free port. The state file also comes from
    /// GAME_SERVER_STATE; the default is game-server-state.json in the temp directory.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out int port) || port < 0 || port > 65535)
        {
            Console.Error.WriteLine("usage: GameServer PORT [STATE_FILE]  (PORT 0: a free port; STATE_FILE also from GAME_SERVER_STATE)");
            return 2;
        }
        string statePath = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
        if (string.IsNullOrEmpty(statePath))
            statePath = Path.Combine(Path.GetTempPath(), "game-server-state.json");

        var server = new Server(Path.GetFullPath(statePath));
        if (port == 0)
            port = FreePort();

        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"state file {Path.GetFullPath(statePath)}");
        Console.WriteLine($"listening on http://127.0.0.1:{port}/");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Serve(server, context));
        }
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static void Serve(Server server, HttpListenerContext context)
    {
        int status;
        JsonObject reply;
        string what, note;
        try
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            if (context.Request.HttpMethod != "POST")
            {
                (status, reply, what, note) = (405, Error("POST only"), context.Request.HttpMethod, context.Request.RawUrl);
            }
            else if (!TryParseBody(body, out Dictionary<string, string> request, out string index, out string problem))
            {
                (status, reply, what, note) = (400, Error(problem), "?", problem);
            }
            else
            {
                what = Get(request, "ctr") + "/" + Get(request, "act") + " uID=" + Get(request, "uID") + " index=" + index;
                try
                {
                    (status, reply, note) = server.Handle(request);
                }
                catch (Exception e)
                {
                    (status, reply, note) = (500, Error(e.Message), e.GetType().Name + ": " + e.Message);
                }
            }
        }
        catch (Exception e)
        {
            (status, reply, what, note) = (400, Error(e.Message), "?", e.Message);
        }

        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOut));
        Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {what} -> {status} {bytes.Length}b {note}".TrimEnd());
        try
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            Console.WriteLine($"reply not sent: {e.Message}");
        }
    }

    /// <summary>
    /// The body is "data=" + JSON of the request's fields (not URL-encoded), then "&amp;crc=..&amp;pid=..&amp;index=..";
    /// the JSON may itself hold "&amp;crc=", so it ends at the last one. The crc is not checked: its secret
    /// is set in the client's inspector and is not in the code.
    /// </summary>
    public static bool TryParseBody(string body, out Dictionary<string, string> request, out string index, out string problem)
    {
        request = null;
        index = null;
        problem = null;
        if (!body.StartsWith("data=", StringComparison.Ordinal))
        {
            problem = "body does not start with data=";
            return false;
        }
        int crcAt = body.LastIndexOf("&crc=", StringComparison.Ordinal);
        string json = crcAt < 0 ? body.Substring(5) : body.Substring(5, crcAt - 5);
        if (crcAt >= 0)
        {
            foreach (string pair in body.Substring(crcAt + 1).Split('&'))
            {
                if (pair.StartsWith("index=", StringComparison.Ordinal))
                    index = pair.Substring(6);
            }
        }

        JsonObject fields;
        try
        {
            fields = JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException e)
        {
            problem = "data is not JSON: " + e.Message;
            return false;
        }
        if (fields == null)
        {
            problem = "data is not a JSON object";
            return false;
        }

        request = new Dictionary<string, string>();
        foreach (var field in fields)
        {
            request[field.Key] = field.Value == null ? null
                : field.Value.GetValueKind() == JsonValueKind.String ? field.Value.GetValue<string>()
                : field.Value.ToJsonString();
        }
        return true;
    }

    public static string Get(Dictionary<string, string> request, string key)
    {
        return request.TryGetValue(key, out string value) ? value : null;
    }

    public static JsonObject Error(string message)
    {
        return new JsonObject { ["error"] = 1, ["message"] = message };
    }
}
