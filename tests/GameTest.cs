using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Example;
using Microsoft.AspNetCore.Builder;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine, server and PlayerPrefs file for each test, with the console captured. Requests go
// to a closed loopback port unless the test starts the web stand-in.
public abstract class GameTest : IDisposable
{
    protected const string Room = "General (PG)";
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    WebApplication web;

    protected GameTest()
    {
        Host.Reset();
        SmartFoxServerStandIn.Reset();
        PlayerPrefs.filePath = prefsFile;
        Microphone.devices = new[] { "Test Mic" };
        Application.version = "1.0";
        Application.platform = RuntimePlatform.LinuxPlayer;
        UnityWebRequest.webBaseUrl = "http://127.0.0.1:9";
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Host.Reset();
        web?.StopAsync().Wait();
        File.Delete(prefsFile);
    }

    protected string Log => output.ToString();

    /// <summary>Joins as the example does and builds its game scene.</summary>
    protected static GameSceneController Scene(string player = "alice", string room = Room)
    {
        GameScene.Build(GameScene.Join(player, room));
        Host.Frame(1f / 30f);
        return Get<GameSceneController>("GameController");
    }

    /// <summary>Quits (which saves PlayerPrefs) and starts again from the saved file.</summary>
    protected static GameSceneController Restart()
    {
        Application.Quit();
        Host.Reset();
        SmartFoxServerStandIn.Reset();
        PlayerPrefs.filePath = PlayerPrefs.filePath;
        return Scene();
    }

    /// <summary>Typed lines, each followed by one frame, as the example runs them.</summary>
    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            GameScene.Run(line);
            Host.Frame(1f / 30f);
        }
    }

    protected static void Frames(float seconds) => Host.Run(seconds);

    /// <summary>Runs frames until the condition holds, giving web requests real time to end.</summary>
    protected static bool Until(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed.TotalSeconds < 10)
        {
            Host.Frame(1f / 30f);
            Thread.Sleep(2);
        }
        return condition();
    }

    protected static T Get<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>(true).First(c => c.name == name);

    protected static string Text(string name) => Get<TMPro.TMP_Text>(name).text;

    protected static bool Active(string name) => Get<Transform>(name).gameObject.activeInHierarchy;

    protected static Sfs2X.Entities.Variables.RoomVariable Variable(string name) =>
        GlobalManager.Instance.sfs.LastJoinedRoom.GetVariable(name);

    /// <summary>A second player's own client in the room.</summary>
    protected static SmartFox Player(string name, string room = Room)
    {
        SmartFox client = new SmartFox();
        client.Connect(new ConfigData { Zone = "AcroRage-Clean" });
        client.ProcessEvents();
        client.Send(new LoginRequest(name, "", "AcroRage-Clean"));
        client.Send(new JoinRoomRequest(room));
        client.ProcessEvents();
        return client;
    }

    /// <summary>Starts the web backend stand-in on a free loopback port and points requests at it.</summary>
    protected string StartWeb(string version = "1.0")
    {
        web = WebServer.WebBackend.Create(version);
        web.Urls.Add("http://127.0.0.1:0");
        web.StartAsync().Wait();
        return UnityWebRequest.webBaseUrl = web.Urls.First();
    }
}
