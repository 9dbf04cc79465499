using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the example does: a fresh engine with its scenes, a data folder of
// its own, and the game's static login state cleared (a new process would start with it cleared).
public abstract class GameTest : IDisposable
{
    protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Start();
    }

    // Also a later run of the game on the same data folder.
    protected void Start()
    {
        AuthManager.loggedIn = false;
        AuthManager.isGuest = false;
        AuthManager.noConnection = false;
        AuthManager.PlayFabId = string.Empty;
        AuthManager.AccountInfo = null;
        UserManager.isInitialized = false;
        UnityEngine.Random.InitState(1);
        GameHost.Setup(dataFolder);
        Run("wait 0.2");
    }

    protected static string Run(string line)
    {
        return GameHost.Run(line);
    }

    protected static T Get<T>(string nameOrPath) where T : Component
    {
        return GameHost.Get<T>(nameOrPath);
    }

    protected static string Text(string nameOrPath)
    {
        return Get<UnityEngine.UI.Text>(nameOrPath).text;
    }

    protected static bool Active(string nameOrPath)
    {
        return GameHost.Find(nameOrPath).activeInHierarchy;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        try
        {
            Directory.Delete(dataFolder, true);
        }
        catch (IOException)
        {
        }
    }
}
