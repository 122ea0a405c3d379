// Stand-in for Unity's runtime services: Time, Application, Screen, Debug, PlayerPrefs, WWW,
// SystemInfo, Input, LayerMask and SceneManager, in their plainest working form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            // Unlike Unity, deltaTime ignores any time scale, and fixedDeltaTime is overwritten
            // each frame with the frame step instead of holding a separate fixed interval (0.02 by
            // default in Unity).
            deltaTime = step;
            unscaledDeltaTime = step;
            fixedDeltaTime = step;
            time += step;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = fixedDeltaTime = time = 0f;
            frameCount = 0;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
    }

    public static class Application
    {
        static string persistentPath;
        internal static bool quitRequested;

        /// <summary>
        /// The Assets folder; the host sets it (here: the repo's src/).
        /// </summary>
        public static string dataPath { get; set; }

        /// <summary>
        /// By default a "run" folder in the working directory; the host may point it elsewhere.
        /// </summary>
        public static string persistentDataPath
        {
            get { return persistentPath ?? Path.Combine(Directory.GetCurrentDirectory(), "run"); }
            set { persistentPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxEditor;

        public static bool isEditor
        {
            get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; }
        }

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Asks the host to end its frame loop.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }

        public static bool isQuitRequested
        {
            get { return quitRequested; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public class HideInInspector : Attribute
    {
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Kept in a file under persistentDataPath; Save writes it.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0)
                            {
                                values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        /// <summary>
        /// Values reach the file only through this call; Unity also writes PlayerPrefs when the
        /// application quits, but Engine.Quit here does not.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Values)
            {
                sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        /// <summary>
        /// Drops the values held in memory, so the next read loads the file again.
        /// </summary>
        public static void Reload()
        {
            values = null;
        }
    }

    /// <summary>
    /// Fetches an http(s) URL with HttpClient, or a file:// URL or plain path from disk.
    /// </summary>
    public class WWW
    {
        /// <summary>
        /// Requests give up after 30 seconds, a limit Unity's WWW does not impose by default.
        /// </summary>
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        System.Threading.Tasks.Task task;

        string url;
        public byte[] bytes { get; private set; }
        public string error { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            task = System.Threading.Tasks.Task.Run(() => Fetch());
        }

        void Fetch()
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (HttpResponseMessage resp = client.GetAsync(url).Result)
                    {
                        if (!resp.IsSuccessStatusCode)
                        {
                            error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                            return;
                        }
                        bytes = resp.Content.ReadAsByteArrayAsync().Result;
                    }
                }
                else
                {
                    bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
                }
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        public string text
        {
            get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            // This is the machine name, not the hardware-derived identifier Unity reports, so
            // machines that share a name share this value.
            get { return Environment.MachineName; }
        }

        public static string processorType
        {
            get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int processorFrequency
        {
            // Fixed at 0, where Unity reports the processor's frequency in MHz.
            get { return 0; }
        }

        public static string graphicsDeviceName
        {
            // Fixed text; no graphics device is queried.
            get { return "None"; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    /// <summary>
    /// No keyboard here: a key reads as released unless a test presses it.
    /// </summary>
    public static class Input
    {
        public static KeyCode keyUp = KeyCode.None;

        public static bool GetKeyUp(KeyCode key)
        {
            return keyUp == key && key != KeyCode.None;
        }
    }

    /// <summary>
    /// The project's layer names are read from ProjectSettings/TagManager.txt beside the Assets
    /// folder (dataPath): one name a line, the line number (from 0) being the layer.
    /// </summary>
    public struct LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Application.dataPath ?? ".")), "ProjectSettings", "TagManager.txt");
            if (!File.Exists(file))
            {
                return -1;
            }
            string[] names = File.ReadAllLines(file);
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i].Trim() == layerName && layerName != string.Empty)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public static class AndroidJNIHelper
    {
        public static bool debug;
    }

    /// <summary>
    /// The SDKs' Java side is not here: every call answers its type's default (false, null, 0).
    /// </summary>
    public class AndroidJavaObject : System.IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Dispose() { }

        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are not written: loading one records its name and, at the end of the frame, destroys
    /// the root objects that DontDestroyOnLoad did not keep.
    /// </summary>
    public static class SceneManager
    {
        internal static string activeSceneName = string.Empty;

        public static string activeScene
        {
            get { return activeSceneName; }
        }

        public static void LoadScene(string sceneName)
        {
            activeSceneName = sceneName;
            Engine.sceneUnloadPending = true;
        }
    }
}

namespace UnityEngine.UI
{
}
