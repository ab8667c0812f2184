using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine is one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets its own data folder, its own copy of the server stand-in's data served on a free
// loopback port, and a reset engine with the example's scenes registered.
public abstract class GameTest : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "tf-" + Guid.NewGuid().ToString("N"));
    protected string Data => Path.Combine(root, "data");
    protected string ServerData => Path.Combine(root, "server");
    IDisposable server;

    // The server stand-in's data folder in the checkout, found from this file's own path.
    static string SourceData([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "../stubs/GameServer/data");

    protected GameTest()
    {
        foreach (string f in Directory.GetFiles(SourceData(), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(ServerData, Path.GetRelativePath(SourceData(), f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Data);
        StartServer();
        UnityPurchasing.TestPays = false;
        Game.Setup();
        UnityEngine.Random.InitState(7);
    }

    protected void StartServer()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        server = GameServer.Server.Start(port, ServerData);
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("SSL_CERT_FILE", Path.Combine(ServerData, "server.crt"));
    }

    protected void StopServer()
    {
        server?.Dispose();
        server = null;
    }

    // Runs the commands in turn and returns what they printed.
    protected string Do(params string[] commands) => string.Join("\n", commands.Select(Game.Do));

    // Starts the game from the Loading scene and waits until Home is up.
    protected void Launch(float seconds = 3)
    {
        Game.Setup();
        Game.Start();
        Do("wait " + seconds);
    }

    // Quits (PlayerPrefs saved) and starts again on the same data folder.
    protected void Relaunch()
    {
        Do("quit");
        Launch();
    }

    protected static bool Logged(string text) => Host.Logs.Any(l => l.Contains(text));

    protected static T Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public void Dispose()
    {
        StopServer();
        try { Directory.Delete(root, true); } catch (IOException) { }
    }
}
