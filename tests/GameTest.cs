using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts in a fresh folder of saved data, starts its scene as the start does and
/// drives it with the typed commands.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "coingrid-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", dir);
    }

    protected static string Run(string command) => Commands.Run(command);

    protected static string Screen(string path = null) => Commands.Run(path == null ? "screen" : "screen " + path);

    protected static T Find<T>(string path) where T : Component => Commands.Find(path).GetComponent<T>();

    /// <summary>Whether an event (static when o is null) still calls a destroyed object.</summary>
    protected static bool CallsDestroyed(Type type, string name, object o = null) =>
        ((Delegate)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(o))
            ?.GetInvocationList().Any(h => h.Target is UnityEngine.Object t && t == null) ?? false;

    public void Dispose()
    {
        EngineHost.Reset();
        Directory.Delete(dir, true);
    }
}
