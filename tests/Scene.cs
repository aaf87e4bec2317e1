using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: tests run one at a time, each on an empty scene and its own data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Scene : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "building-tests-" + Guid.NewGuid().ToString("N"));

    protected Scene()
    {
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", DataPath);
        SceneManager.LoadScene("Test");
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Player.Run(line);
    }

    public void Dispose() => Directory.Delete(DataPath, true);
}
