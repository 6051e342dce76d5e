using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does (the host's scene builder, frame loop and typed commands),
/// each test with its own PlayerPrefs file and the time request pointed at 127.0.0.1.
/// </summary>
public abstract class GameTest : IDisposable
{
    static GameTest()
    {
        StartTimeServer();
    }

    readonly string prefsFile = Path.GetTempFileName();
    readonly StringWriter log = new StringWriter();
    protected Player player;

    static void StartTimeServer()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _ = TimeServer.Serve(listener);
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("no_proxy", "");
    }

    /// <summary>The saved state of a player past the tutorial's first round, hall 0 open, who played today.</summary>
    protected static Dictionary<string, object> Saved(float money = 8000)
    {
        return new Dictionary<string, object>
        {
            ["firstMoney"] = 1, ["money"] = money, ["bofuGuide"] = 1, ["putGuide"] = 1, ["hasShowRate"] = 1,
            ["areaUnlock_0"] = 1, ["maxAreaIndex"] = 0, ["frameState_0"] = -1, ["frameState_1"] = -1, ["frameState_2"] = -1,
            ["DayOfYear"] = DateTime.Now.DayOfYear,
        };
    }

    /// <summary>Adds package slot 'slot' holding a painting, hung in 'frame' when frame is 0 or more.</summary>
    protected static Dictionary<string, object> WithPainting(Dictionary<string, object> prefs, int slot, int painting, int frame = -1)
    {
        prefs["packageMaxIndex"] = Math.Max(slot + 1, prefs.TryGetValue("packageMaxIndex", out object max) ? (int)max : 0);
        prefs["packageState_" + slot] = painting;
        prefs["packageFake_" + slot] = 0;
        if (frame >= 0)
        {
            prefs["packageDisplay_" + slot] = 1;
            prefs["packageFrame_" + slot] = frame;
            prefs["framePackageIndex_" + frame] = slot;
            prefs["frameState_" + frame] = painting;
            prefs["frameIsFake_" + frame] = 0;
        }
        return prefs;
    }

    /// <summary>Unlocks halls 0 to maxArea, their frames empty.</summary>
    protected static Dictionary<string, object> WithHalls(Dictionary<string, object> prefs, int maxArea)
    {
        prefs["maxAreaIndex"] = maxArea;
        int frame = 0;
        for (int h = 0; h <= maxArea; h++)
        {
            prefs["areaUnlock_" + h] = 1;
            for (int k = 0; k < Scenes.AreaFrameCount[h]; k++, frame++)
            {
                if (!prefs.ContainsKey("frameState_" + frame)) prefs["frameState_" + frame] = -1;
            }
        }
        return prefs;
    }

    protected void Start(string scene = "Gallery", Dictionary<string, object> prefs = null, string screen = "750x1334", int seed = 1)
    {
        if (prefs != null) WritePrefs(prefs);
        Console.SetOut(log);
        string[] size = screen.Split('x');
        Screen.width = int.Parse(size[0]);
        Screen.height = int.Parse(size[1]);
        UnityEngine.Random.InitState(seed);
        player = Player.Start(scene, prefsFile);
    }

    /// <summary>Quits as the player does and starts again with the same PlayerPrefs file.</summary>
    protected void Restart(string scene = "Gallery")
    {
        player.Command("quit");
        player = Player.Start(scene, prefsFile);
    }

    protected void WritePrefs(Dictionary<string, object> prefs)
    {
        File.WriteAllLines(prefsFile, prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + p.Key + "\t" + Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture)));
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) player.Command(command);
    }

    protected string Output { get { return log.ToString(); } }

    /// <summary>The printed lines from here on, as `show` writes them.</summary>
    protected string Show(string path)
    {
        int start = log.GetStringBuilder().Length;
        player.Command("show " + path);
        return log.ToString().Substring(start);
    }

    protected static GameObject Find(string path) { return Player.Find(path); }
    protected static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }
    protected static bool Active(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }
    protected static float Money { get { return PlayerPrefs.GetFloat("money", 0); } }

    protected const string Canvas = "IdleScene/Canvas";
    protected const string Shop = Canvas + "/Pop/ShopPop/content";
    protected const string Enter = Shop + "/enterPop/content";
    protected const string Package = Canvas + "/Pop/PackagePop";
    protected const string Brush = "PlayScene/BrushCanvas";

    protected void Buy(int shop)
    {
        Do("tap " + Canvas + "/Down/purchase/btn", "wait 0.6", "tap " + Shop + "/Scroll/Viewport/Content/#" + shop + "/btn", "wait 0.6", "tap " + Enter + "/enterBtn", "wait 4");
    }

    /// <summary>Sweeps the scanner across the picture and back, 'times' times.</summary>
    protected void Sweep(int times)
    {
        for (int i = 0; i < times; i++) Do("drag 40 600 707 600", "drag 707 600 40 600");
    }

    /// <summary>Buys in shop 0, scans the lone candidate to the end and waits for the settlement.</summary>
    protected void PlayRound()
    {
        Buy(0);
        Sweep(6);
        Do("wait 3");
    }

    protected static ImageToPixel Candidate(int index) { return Find("PlayScene/imageParent/#" + index).GetComponent<ImageToPixel>(); }

    protected void AssertNoException()
    {
        Assert.DoesNotContain("Exception:", Output);
    }

    public void Dispose()
    {
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        File.Delete(prefsFile);
    }
}
