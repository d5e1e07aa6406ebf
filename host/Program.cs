using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does what the engine does when the game starts. It loads the first scene, "main", runs
/// the game's [RuntimeInitializeOnLoadMethod] methods, then runs the loop at 30 frames a second until
/// the game quits or for the seconds given, printing the log. persistentDataPath is the setting
/// UNITY_PERSISTENT_DATA_PATH.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
        Debug.MessageLogged += (type, message) => Console.WriteLine("[" + type + "] " + message);

        EngineLoop.Boot(typeof(Player).Assembly, "main");

        const float frame = 1f / 30f;
        var clock = Stopwatch.StartNew();
        for (float t = 0; t < seconds && !Application.quitRequested; t += frame)
        {
            EngineLoop.Frame(frame);
            int wait = (int)((t + frame) * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }

        EngineLoop.Shutdown();
        return 0;
    }
}
