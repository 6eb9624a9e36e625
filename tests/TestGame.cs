using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the real program in-process, as the start program does: the server stand-in on a free loopback port,
/// the start's scene builders, frames run by the engine stand-in and input given as start's commands.
/// </summary>
public static class TestGame
{
    static GameServerHost server;

    /// <summary>Starts the program fresh; clearPrefs also forgets what earlier starts saved.</summary>
    public static void Boot(bool clearPrefs = true)
    {
        if (server == null)
        {
            server = GameServerHost.Start(FreePort(), null);
            Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        }

        if (clearPrefs)
        {
            EngineHost.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "tests-playerprefs-" + Guid.NewGuid().ToString("N") + ".txt");
        }

        // A fresh process starts without the input handlers that earlier boots in this one subscribed, and with the
        // game's static timers at zero.
        Assets.TimerController.ResetTickTimer();
        Assets.TimerController.TimeEvents.Clear();
        foreach (var f in typeof(Assets.PlayerInputEvent).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType))) { f.SetValue(null, null); }
        Program.Boot();
    }

    /// <summary>Boots, then plays against a second server started from a copy of the stand-in's data, edited.</summary>
    public static void WithServerData(Func<string, string> edit, Action play)
    {
        Boot();
        string data = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(data, edit(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "data.json"))));
        var second = GameServerHost.Start(FreePort(), data);
        Environment.SetEnvironmentVariable("GAME_SERVER", second.Url);
        try
        {
            play();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
            second.Stop();
        }
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Runs start's commands, failing on a command error; returns what the last one printed.</summary>
    public static string Run(params string[] lines)
    {
        string reply = null;
        foreach (var line in lines)
        {
            reply = Commands.Run(line);
            Assert.False(reply != null && reply.StartsWith("error:"), line + " -> " + reply);
        }

        return reply;
    }

    /// <summary>Runs frames until the condition holds (fails after the time given).</summary>
    public static void WaitFor(Func<bool> done, float seconds = 30f)
    {
        Assert.True(EngineHost.RunUntil(done, seconds), "timed out");
    }

    public static string UniqueName(string prefix)
    {
        return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }
}
