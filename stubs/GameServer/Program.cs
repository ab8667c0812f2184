// Stand-in for the game's web servers (games.example, games.adnetwork.example): a loopback HTTPS server reached as a proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public static class Server
    {
        const string ResourceFolder = "resource";

        // the servers' certificate, made once; its public part goes to server.crt for the client to trust
        static readonly X509Certificate2 Certificate = MakeCertificate();

        static X509Certificate2 MakeCertificate()
        {
            var request = new CertificateRequest("CN=GameServer stand-in", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("games.example");
            names.AddDnsName("games.adnetwork.example");
            request.CertificateExtensions.Add(names.Build());
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        }

        public static IDisposable Start(int port, string dataDir)
        {
            File.WriteAllText(Path.Combine(dataDir, "server.crt"), Certificate.ExportCertificatePem());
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
                    (string[] first, byte[] body) = Read(stream);
                    // example/run's readiness probe connects and sends nothing
                    if (first.Length < 3) return;
                    // a proxy request: the target is the whole URL
                    string target = first[1];
                    if (first[0] == "CONNECT")
                    {
                        // https: a tunnel to host:443, then TLS and the request inside it, its target a path
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                        stream.Flush();
                        SslStream tls = new SslStream(client.GetStream());
                        tls.AuthenticateAsServer(Certificate);
                        stream = new BufferedStream(tls);
                        (first, body) = Read(stream);
                        // a client that refuses the certificate closes the tunnel
                        if (first.Length < 3) return;
                        target = "https://" + target + first[1];
                    }
                    Uri uri = new Uri(target);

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

        // a request's first line, split, and its body
        static (string[], byte[]) Read(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            int b;
            while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
            }
            string[] lines = head.ToString().Split("\r\n");
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in lines.Skip(1).Where(l => l.Contains(':')))
            {
                headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
            }
            byte[] body = new byte[headers.TryGetValue("Content-Length", out string len) ? int.Parse(len) : 0];
            stream.ReadExactly(body);
            return (lines[0].Split(' '), body);
        }

        static (int, string, byte[]) Handle(string method, Uri uri, string body, string dataDir)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            string res = Path.Combine(dataDir, ResourceFolder);
            // both servers answer over https only
            if (uri.Scheme == "https" && uri.Host == "games.example")
            {
                if (method == "POST" && path == "/api/get_game_resource")
                {
                    string versionFile = Path.Combine(dataDir, "version.txt");
                    // no resource published: an error code in place of 1000
                    if (!File.Exists(versionFile)) return Json("{\"code\":\"1001\",\"data\":null}");
                    string version = File.ReadAllText(versionFile).Trim();
                    return Json("{\"code\":\"1000\",\"data\":{\"name\":\"" + version + "\",\"path\":\"https:\\/\\/games.example\\/" + ResourceFolder + "\"}}");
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
            else if (uri.Scheme == "https" && uri.Host == "games.adnetwork.example")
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
