using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in holds global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host's part for a test, as example/ does for a run: data path, the objects GameApp
/// looks up, frames.
/// </summary>
public static class TestHost
{
    public static readonly string SrcPath = FindSrc();

    static string FindSrc()
    {
        for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
        {
            if (File.Exists(Path.Combine(dir, "src", "GameApp.cs")))
            {
                return Path.Combine(dir, "src");
            }
        }
        throw new DirectoryNotFoundException("src/");
    }

    /// <summary>
    /// A clean engine with src/ as the data path, a scratch persistent folder and default settings.
    /// </summary>
    public static string Reset()
    {
        Engine.Reset();
        Application.dataPath = SrcPath;
        Application.platform = RuntimePlatform.LinuxEditor;
        string scratch = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(scratch);
        Application.persistentDataPath = scratch;
        PlayerPrefs.Reload();
        GameDefine.DebugHotFix = false;
        GameDefine.PlatformValue = Platform.Official;
        GameDefine.OperateValue = PlatformOperate.Login;
        GameDefine.LoginIP = "127.0.0.1";
        Utils.Timer.Instance.Init();
        Net.NetMgr.Instance.NetClose();
        LoginViewMgr.isInit = false;
        LoginViewMgr.SdkObj = null;
        return scratch;
    }

    /// <summary>
    /// The objects GameApp looks up: a camera with a parent, a "UI Root", an "AudioSource".
    /// </summary>
    public static GameObject Scene()
    {
        GameObject cameraRoot = new GameObject("Camera Root");
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.parent = cameraRoot.transform;
        new GameObject("AudioSource").AddComponent<AudioSource>();
        GameObject uiRoot = new GameObject("UI Root");
        uiRoot.AddComponent<UIRoot>();
        return uiRoot;
    }

    /// <summary>
    /// A listener on 127.0.0.1 at a port below 32768: the client casts ports to short.
    /// </summary>
    public static System.Net.Sockets.TcpListener Listen()
    {
        System.Random rng = new System.Random();
        while (true)
        {
            try
            {
                System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, rng.Next(20000, 32000));
                listener.Start();
                return listener;
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
        }
    }

    public static int PortOf(System.Net.Sockets.TcpListener listener)
    {
        return ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static void Frames(int count, float step = 1f / 60f)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(step);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds, or fails after the timeout.
    /// </summary>
    public static void FramesUntil(Func<bool> done, int timeoutMs = 10000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Engine.Frame(1f / 60f);
            System.Threading.Thread.Sleep(2);
        }
    }
}
