using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the server stand-in (stubs/GameServer) in its own process for the tests of the
/// "Server" collection, and gives each test a clean engine with its own PlayerPrefs folder.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    public const string PORTAL = "https://www.garvotia.example";

    private readonly Process _server;
    private readonly StringWriter _log = new StringWriter();

    public ServerFixture()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Game.sln")))
        {
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        }
        string dll = Path.Combine(root, "stubs", "GameServer", "bin", "Debug", "net10.0", "GameServer.dll");
        var start = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        _server = Process.Start(start);
        var ready = new ManualResetEventSlim();
        _server.OutputDataReceived += (s, e) =>
        {
            lock (_log) _log.WriteLine(e.Data);
            if (e.Data == "GameServer ready") ready.Set();
        };
        _server.ErrorDataReceived += (s, e) => { lock (_log) _log.WriteLine(e.Data); };
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();
        if (!ready.Wait(TimeSpan.FromSeconds(60)))
        {
            Dispose();
            throw new InvalidOperationException("the server stand-in did not start:\n" + _log);
        }
    }

    /// <summary>A clean engine and an empty PlayerPrefs folder, as on a new device.</summary>
    public static void NewDevice()
    {
        // The last test's connections end with its device, so the server stand-in doesn't wait on
        // its seats.
        ConnectionManager manager = UnityEngine.Object.FindObjectOfType<ConnectionManager>();
        if (manager != null)
        {
            manager.CloseAllConnections();
        }
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("poker-test").FullName);
        EngineLoop.Reset();
    }

    /// <summary>Switches the stand-in's maintenance on or off (its own admin route).</summary>
    public static void SetMaintenance(bool on)
    {
        using var client = new HttpClient();
        client.PostAsync(PORTAL + "/_standin/maintenance?on=" + (on ? 1 : 0), null).Result.EnsureSuccessStatusCode();
    }

    public void Dispose()
    {
        if (!_server.HasExited)
        {
            _server.Kill(true);
            _server.WaitForExit();
        }
    }
}

[CollectionDefinition("Server")]
public class ServerCollection : ICollectionFixture<ServerFixture>
{
}
