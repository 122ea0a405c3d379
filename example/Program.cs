// The start: does the engine's part and no more. It points Application.dataPath at src/ (the
// Assets folder), creates the objects that GameApp looks up, as the start scene would hold them,
// and those that the Logo and Login scenes would hold once GameApp loads one; it drives the
// frames, sends a tap (--click NAME) as the engine's input would, and quits.
// dotnet run --project example -- [--frames N] [--click NAME] [-DebugHotFix false] [-LoginIP 127.0.0.1 ...]
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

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
        at = Array.IndexOf(args, "--click");
        string click = at >= 0 && at + 1 < args.Length ? args[at + 1] : null;

        Application.dataPath = FindDataPath();

        GameObject cameraRoot = new GameObject("Camera Root");
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.parent = cameraRoot.transform;
        GameObject uiRoot = new GameObject("UI Root");
        uiRoot.AddComponent<UIRoot>();
        new GameObject("AudioSource").AddComponent<AudioSource>();
        new GameObject("GameApp").AddComponent<GameApp>();

        string scene = SceneManager.activeScene;
        for (int i = 0; i < frames && !Application.isQuitRequested; i++)
        {
            Engine.Frame(1f / 60f);
            // The load has taken effect at the end of the frame: the old scene's objects are gone.
            if (scene != SceneManager.activeScene)
            {
                scene = SceneManager.activeScene;
                if (scene == GameDefine.SCENE_LOGO || scene == GameDefine.SCENE_LOGIN)
                {
                    LoginScene();
                }
            }
            if (click != null)
            {
                // NGUI sends a tap's OnClick to the widget under the pointer, below UI Root.
                foreach (Transform t in uiRoot.GetComponentsInChildren<Transform>())
                {
                    if (click != null && t.name == click && t.gameObject.activeInHierarchy)
                    {
                        t.SendMessage("OnClick");
                        click = null;
                    }
                }
            }
            Thread.Sleep(10);
        }
        Screen(uiRoot.transform, string.Empty);
        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// What the Logo and Login scenes hold: the loading bar (LoginSceneMgr), which opens the login
    /// view (LoginViewMgr) at RES_STEP_COMPLETE. NetSocket removes "LoginScene" once logged in.
    /// </summary>
    static void LoginScene()
    {
        GameObject root = new GameObject("LoginScene");
        GameObject loginLua = new GameObject("LoginLua");
        loginLua.SetActive(false);
        loginLua.transform.parent = root.transform;
        loginLua.AddComponent<LoginViewMgr>();
        GameObject bar = new GameObject("LoginSceneMgr");
        bar.transform.parent = root.transform;
        bar.AddComponent<LoginSceneMgr>().loginLua = loginLua;
    }

    /// <summary>
    /// Nothing is drawn here: the active objects below UI Root, with their components, are what a
    /// screen would show.
    /// </summary>
    static void Screen(Transform t, string indent)
    {
        string components = string.Empty;
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            if (!(c is Transform))
            {
                components += (components.Length == 0 ? ": " : ", ") + c.GetType().Name;
                components += c is UISlider ? " " + ((UISlider)c).value : c is UILabel ? " " + ((UILabel)c).text : string.Empty;
            }
        }
        Console.WriteLine(indent + t.name + components);
        foreach (Transform child in t)
        {
            if (child.gameObject.activeSelf)
            {
                Screen(child, indent + "  ");
            }
        }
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
