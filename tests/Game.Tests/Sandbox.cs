using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a part of a test in a fresh load of the game and the engine, as a new start of the game is:
/// every static is new, and persistentDataPath points at the folder given.
/// </summary>
public static class Sandbox
{
    public static string NewFolder() => Directory.CreateTempSubdirectory("game-test-").FullName;

    /// <summary>Calls the static method of the test class in a fresh load; the arguments cross as plain values.</summary>
    public static object Run(string dataPath, Type type, string method, params object[] args)
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        var context = new Context();
        using var scope = context.EnterContextualReflection();
        try
        {
            var assembly = context.LoadFromAssemblyPath(typeof(Sandbox).Assembly.Location);
            return assembly.GetType(type.FullName).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
        finally
        {
            context.Unload();
        }
    }

    class Context : AssemblyLoadContext
    {
        public Context() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            // The binary formatter keeps a cache of the types it has read, so each run gets its own.
            bool shared = name.Name.StartsWith("System") && name.Name != "System.Runtime.Serialization.Formatters"
                || name.Name.StartsWith("Microsoft") || name.Name.StartsWith("xunit");
            return !shared && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }
}

/// <summary>What a test does inside a fresh load: start the game as the host does, and build scenes.</summary>
public static class Game
{
    /// <summary>Boots as the host does and runs until the UI is up.</summary>
    public static void Boot()
    {
        EngineLoop.Boot(typeof(Player).Assembly, "main");
        EngineLoop.Run(1f);
    }

    public static GameObject Build(string json) => SceneBuilder.Build(json.Replace('\'', '"'));

    public static bool Logged(string text) => UnityEngine.Debug.Messages.Any(m => m.message.Contains(text));

    /// <summary>Fails on any exception or error the game logged.</summary>
    public static void AssertNoErrors()
    {
        var bad = UnityEngine.Debug.Messages.Where(m => m.type == LogType.Exception || m.type == LogType.Error).Select(m => m.message).ToList();
        Assert.True(bad.Count == 0, string.Join("\n", bad));
    }
}
