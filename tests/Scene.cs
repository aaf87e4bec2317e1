using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: tests run one at a time, each on an empty scene and its own data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Scene : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "building-tests-" + Guid.NewGuid().ToString("N"));
    // The stand-in server, as the start script runs it beside the program; its files in ServerPath.
    protected readonly string ServerPath;
    readonly StandIn.Server server;

    protected Scene()
    {
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", DataPath);
        SceneManager.LoadScene("Test");
        // A fresh program start: the licence gate holds its start values until its first check
        // comes back (from the server, which refuses).
        foreach (var (field, value) in new (string, object)[] { ("_licensed", true), ("_lastCheck", 0f), ("_busy", false) })
            typeof(LicenseGate).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        // The check runner outlives scene loads: a check of an earlier test must not come back in this one.
        foreach (MonoBehaviour runner in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true))
            if (runner.GetType().Name == "LicensePingRunner") UnityEngine.Object.DestroyImmediate(runner.gameObject);
        ServerPath = Path.Combine(DataPath, "server");
        Directory.CreateDirectory(ServerPath);
        int port = StandIn.Server.FreePort();
        server = StandIn.Server.Start(port, ServerPath);
        Environment.SetEnvironmentVariable("UNITY_WEB_BASE", "http://127.0.0.1:" + port + "/");
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Player.Run(line);
    }

    public void Dispose()
    {
        server.Stop();
        Environment.SetEnvironmentVariable("UNITY_WEB_BASE", null);
        Directory.Delete(DataPath, true);
    }
}
