// Test support: the content server stand-in on loopback, a fresh start of the game through the start's
// scene builder, and frames with a fixed time step.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ContentServer>
{
}

// python3 -m http.server serving stubs/server on a free loopback port, as the README runs it.
public class ContentServer : IDisposable
{
    public static string Root;
    public readonly string Url;
    readonly Process process;

    public ContentServer()
    {
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "Game.csproj")))
        {
            Root = Path.GetDirectoryName(Root);
        }
        var probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        process = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory stubs/server")
        {
            WorkingDirectory = Root,
            RedirectStandardError = true,
            RedirectStandardOutput = true,
        });
        process.ErrorDataReceived += (s, e) => { };
        process.BeginErrorReadLine();
        using var http = new HttpClient();
        for (int i = 0; i < 100; i++)
        {
            try
            {
                http.GetStringAsync(Url + "version.txt").Wait();
                return;
            }
            catch (AggregateException)
            {
                Thread.Sleep(100);
            }
        }
        throw new InvalidOperationException("content server did not start");
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}

// One run of the game, as the start runs it, with frames of a fixed step.
public static class Play
{
    public static string Data;

    // A new data folder, or the given one for a second start. Statics are set back as a new process has
    // them, since every test shares this one.
    public static void Boot(string serverUrl, string data = null)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        GameManager.localVersionNumber = 14;
        GameManager.lvlStats.Clear();
        GameManager.currentPOI = null;
        GameManager.currentStars = 0;
        GameManager.totalStars = 0;
        GameManager.reset = false;
        Quest.levelPoiQuestActiveList.Clear();
        UserInterface.ResetPrompt();
        EngineHost.echo = false;
        Game.Boot(Data, serverUrl);
    }

    public static void Frames(int n = 1)
    {
        Game.Run(n, 0.1f);
    }

    // Frames until the condition holds, a little real time each for the HTTP requests; fails after maxFrames.
    public static void Until(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return;
            }
            Frames(1);
            Thread.Sleep(2);
        }
        Assert.Fail("condition not reached; last log lines:\n" + string.Join("\n", EngineHost.log.TakeLast(15)));
    }

    public static void Input(string line)
    {
        Assert.True(PlayerInput.Execute(line), line);
        Frames(1);
    }

    public static bool Logged(string text)
    {
        return EngineHost.log.Any(l => l.Contains(text));
    }

    public static bool Shows(string text)
    {
        return PlayerInput.Look().Any(l => l.Contains(text));
    }

    public static List<string> Errors()
    {
        return EngineHost.log.Where(l => l.StartsWith("Error")).ToList();
    }

    public static SimpleJSON.JSONNode SaveData()
    {
        return SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(Data, "local", "saveData.json")));
    }

    public static bool Prompted()
    {
        return PlayerInput.Look().Any(l => l.StartsWith("accept [button]"));
    }

    // A first start with the server: update and download accepted, then the start button.
    public static void ToSelection(string serverUrl)
    {
        Boot(serverUrl);
        Until(Prompted);
        Input("click accept");
        Until(() => Logged("Downloadsize"));
        Until(Prompted);
        Input("click accept");
        Until(() => Shows("startButton [button]"));
        Input("click startButton");
    }
}
