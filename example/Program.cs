// The start: does the engine's part and no more. It points Application.dataPath at src/ (the
// Assets folder), creates the objects that GameApp looks up, as the start scene would hold them,
// drives the frames and quits.
// dotnet run --project example -- [--frames N] [-DebugHotFix false] [-LoginIP 127.0.0.1 ...]
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 120;
        int at = Array.IndexOf(args, "--frames");
        if (at >= 0 && at + 1 < args.Length)
        {
            frames = int.Parse(args[at + 1]);
        }

        Application.dataPath = FindDataPath();

        GameObject cameraRoot = new GameObject("Camera Root");
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.parent = cameraRoot.transform;
        new GameObject("UI Root").AddComponent<UIRoot>();
        new GameObject("AudioSource").AddComponent<AudioSource>();
        new GameObject("GameApp").AddComponent<GameApp>();

        for (int i = 0; i < frames && !Application.isQuitRequested; i++)
        {
            Engine.Frame(1f / 60f);
            Thread.Sleep(10);
        }
        Engine.Quit();
        return 0;
    }

    static string FindDataPath()
    {
        foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (File.Exists(Path.Combine(dir, "src", "GameApp.cs")))
                {
                    return Path.Combine(dir, "src");
                }
            }
        }
        throw new DirectoryNotFoundException("src/ (the Assets folder) not found");
    }
}
