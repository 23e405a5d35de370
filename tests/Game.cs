using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Managers;
using Player;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the Player does (starting scene, GameManager, hot-update load of Splendor)
/// and plays it through the Player's typed commands.
/// </summary>
public static class Game
{
    public static readonly List<string> Log = new List<string>();
    private static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "splendor-tests");

    static Game()
    {
        if (Directory.Exists(DataRoot))
        {
            Directory.Delete(DataRoot, true);
        }
        // The tests use the Splendor types they reference, so that copy is loaded first and the
        // prefabs find their components in it.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Splendor.SplendorGame).TypeHandle);
    }

    /// <summary>Boots with a fresh data folder (or the given one) and the given options (e.g. net) and runs until the game settles.</summary>
    public static string Boot(string ctrl = "MainMenuLoader", string data = null, StartOptions options = null)
    {
        Engine.Reset();
        Log.Clear();
        data ??= Path.Combine(DataRoot, Guid.NewGuid().ToString("N"));
        Engine.LogSink = line => Log.Add(line);
        options ??= new StartOptions();
        options.Ctrl = ctrl;
        options.Data = data;
        StartScene.Build(options);
        Program.Settle(0);
        return data;
    }

    /// <summary>Runs a typed command as the Player does.</summary>
    public static void Do(string command)
    {
        Program.Run(command);
    }

    public static IEnumerable<string> Errors => Log.Where(l => l.StartsWith("Exception:"));

    public static GameObject Find(string path)
    {
        return GameObject.Find("Canvas/" + path);
    }

    public static T Ui<T>() where T : Component
    {
        return GameObject.Find("Canvas/UIRoot").GetComponentsInChildren<T>(true).FirstOrDefault();
    }
}
