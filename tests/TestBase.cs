using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world and saves into its own temporary folder.
/// </summary>
public abstract class TestBase : IDisposable
{
    protected readonly string dataPath;

    protected TestBase()
    {
        Host.Clear();
        dataPath = Path.Combine(Path.GetTempPath(), "reverie-test-" + Guid.NewGuid().ToString("N"));
        // Saves go under this variable, so each test starts with empty save data.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
    }

    public void Dispose()
    {
        Host.Clear();
        // The folder exists only if the test saved something.
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }
}
