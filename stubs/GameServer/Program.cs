// Stand-in for the game's web servers (games.example, games.adnetwork.example): a loopback HTTP server reached as a proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public static class Server
    {
        const string ResourceFolder = "resource";

        public static IDisposable Start(int port, string dataDir)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(client, dataDir));
                }
            });
            return listener;
        }

        static void Serve(TcpClient client, string dataDir)
        {
            using (client)
            {
                try
                {
                    Stream stream = new BufferedStream(client.GetStream());
                    StringBuilder head = new StringBuilder();
                    int b;
                    while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
                    {
                        head.Append((char)b);
                    }
                    string[] lines = head.ToString().Split("\r\n");
                    string[] first = lines[0].Split(' ');
                    // example/run's readiness probe connects and sends nothing
                    if (first.Length < 3) return;
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string line in lines.Skip(1).Where(l => l.Contains(':')))
                    {
                        headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out string len) ? int.Parse(len) : 0];
                    stream.ReadExactly(body);
                    // a proxy request: the target is the whole URL
                    Uri uri = new Uri(first[1]);

                    (int status, string type, byte[] reply) = Handle(first[0], uri, Encoding.UTF8.GetString(body), dataDir);
                    Console.WriteLine(first[0] + " " + uri + " -> " + status);
                    byte[] top = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type
                        + "\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(top);
                    stream.Write(reply);
                    stream.Flush();
                }
                catch (Exception e) { Console.WriteLine("GameServer: " + e.Message); }
            }
        }

        static (int, string, byte[]) Handle(string method, Uri uri, string body, string dataDir)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            string res = Path.Combine(dataDir, ResourceFolder);
            if (uri.Host == "games.example")
            {
                if (method == "POST" && path == "/api/get_game_resource")
                {
                    string version = File.ReadAllText(Path.Combine(dataDir, "version.txt")).Trim();
                    return Json("{\"code\":\"1000\",\"data\":{\"name\":\"" + version + "\",\"path\":\"http:\\/\\/games.example\\/" + ResourceFolder + "\"}}");
                }
                if (method == "POST" && path == "/api/put_log")
                {
                    Console.WriteLine("put_log " + string.Join(" ", body.Split('&').Select(p => Uri.UnescapeDataString(p.Replace('+', ' ')))));
                    return Json("{\"code\":\"1000\"}");
                }
                if (method == "GET" && path == "/" + ResourceFolder + "/Infor.ini")
                {
                    return (200, "text/plain", Encoding.UTF8.GetBytes(string.Join("\n", Infor(res, res))));
                }
                if (method == "GET" && path.StartsWith("/" + ResourceFolder + "/"))
                {
                    string file = Path.Combine(res, path.Substring(ResourceFolder.Length + 2));
                    if (File.Exists(file))
                    {
                        // the client writes data.json as text and every other file from base64
                        byte[] bytes = File.ReadAllBytes(file);
                        return (200, "text/plain", path.Contains("data.json") ? bytes : Encoding.ASCII.GetBytes(Convert.ToBase64String(bytes)));
                    }
                }
            }
            else if (uri.Host == "games.adnetwork.example")
            {
                if (method == "POST" && path == "/api/infoAdv")
                {
                    return Json("{\"code\":\"1000\",\"data\":[" + File.ReadAllText(Path.Combine(dataDir, "ads", "creative.json")).Trim() + "]}");
                }
                if (method == "POST" && path == "/api/get_apps")
                {
                    return Json("{\"code\":\"1000\",\"data\":" + File.ReadAllText(Path.Combine(dataDir, "ads", "apps.json")).Trim() + "}");
                }
                // the images that creative.json and apps.json name, under ads/
                string image = Path.Combine(dataDir, "ads", path.Substring(1));
                if (method == "GET" && File.Exists(image))
                {
                    return (200, "image/png", File.ReadAllBytes(image));
                }
            }
            return (404, "text/plain", Encoding.ASCII.GetBytes("Not Found"));
        }

        static (int, string, byte[]) Json(string text)
        {
            return (200, "application/json", Encoding.UTF8.GetBytes(text));
        }

        // every file and folder under the resource folder: "path|base64 MD5" or "folder/|DIR", a folder before its files
        static IEnumerable<string> Infor(string root, string dir)
        {
            foreach (string file in Directory.GetFiles(dir).OrderBy(s => s, StringComparer.Ordinal))
            {
                yield return Relative(root, file) + "|" + Convert.ToBase64String(MD5.HashData(File.ReadAllBytes(file)));
            }
            foreach (string sub in Directory.GetDirectories(dir).OrderBy(s => s, StringComparer.Ordinal))
            {
                yield return Relative(root, sub) + "/|DIR";
                foreach (string line in Infor(root, sub)) yield return line;
            }
        }

        static string Relative(string root, string path)
        {
            return Path.GetRelativePath(root, path).Replace('\\', '/');
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            Server.Start(port, dataDir);
            Console.WriteLine("GameServer on 127.0.0.1:" + port + ", data " + dataDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
