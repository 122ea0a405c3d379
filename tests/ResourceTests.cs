/*
 * Tests the startup pipeline on a simulated phone. PackRes unpacks an LZMA pack from Raw/ into the
 * run folder, then compares client_version.txt with a copy on a local web server. It then
 * downloads the files whose md5 in the web file_list.txt differs from the local copy, and after
 * that Lua starts. Web serves a folder and counts requests per path, so tests can check exactly
 * what was fetched. WritePack builds packs in the layout the unpacker reads, and Phone plus
 * StartApp set up a fresh device whose frames drive PackRes to RES_STEP_COMPLETE. Last come
 * CopyResFiles, an LZMA round trip and the loading bar in LoginSceneMgr.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ResourceTests
{
    /// <summary>
    /// Serves a folder on 127.0.0.1 and counts the requests per path.
    /// </summary>
    sealed class Web : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        /// <summary>
        /// Read by the test thread while the serving thread writes it, hence a concurrent
        /// dictionary.
        /// </summary>
        public readonly ConcurrentDictionary<string, int> Hits = new ConcurrentDictionary<string, int>();
        public readonly string Url;

        public Web(string dir)
        {
            // Binding to port 0 gets a free port from the system; the probe is stopped so
            // HttpListener can take that port.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            http.Prefixes.Add(Url);
            http.Start();
            new System.Threading.Thread(() =>
            {
                try
                {
                    // Requests are served one at a time until Dispose closes the listener;
                    // GetContext then throws and the empty catch ends the thread.
                    while (true)
                    {
                        HttpListenerContext c = http.GetContext();
                        string path = c.Request.Url.AbsolutePath;
                        Hits.AddOrUpdate(path, 1, (k, v) => v + 1);
                        // The URL path maps below the served folder; anything missing answers 404.
                        string file = Path.Combine(dir, path.TrimStart('/'));
                        if (File.Exists(file))
                        {
                            c.Response.OutputStream.Write(File.ReadAllBytes(file));
                        }
                        else
                        {
                            c.Response.StatusCode = 404;
                        }
                        c.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public int Count(string path)
        {
            int n;
            // Paths never requested count as 0.
            return Hits.TryGetValue(path, out n) ? n : 0;
        }

        public void Dispose()
        {
            http.Close();
        }
    }

    static void Put(string dir, string path, string text)
    {
        string file = Path.Combine(dir, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    static string Md5(string text)
    {
        // Lowercase hex of the UTF-8 bytes, the form file_list.txt lines carry after '|'.
        return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }

    /// <summary>
    /// Writes the pack as ExtraUPK reads it (count; per file id, start, size, path length, path;
    /// then the data), LZMA-compressed by LZMAHelper. Arguments: path, text, path, text...
    /// </summary>
    static void WritePack(string zupk, params string[] files)
    {
        int count = files.Length / 2;
        byte[][] paths = new byte[count][];
        byte[][] datas = new byte[count][];
        // The header is 4 bytes for the count plus, per file, four ints (16 bytes) and the path
        // bytes; for one file "a.txt" data starts at 4+16+5 = 25.
        int pos = 4;
        for (int i = 0; i < count; i++)
        {
            paths[i] = Encoding.UTF8.GetBytes(files[2 * i]);
            datas[i] = Encoding.UTF8.GetBytes(files[2 * i + 1]);
            pos += 16 + paths[i].Length;
        }
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(count);
        for (int i = 0; i < count; i++)
        {
            // Starts are absolute offsets in the file, so pos moves on by each file's size.
            w.Write(i);
            w.Write(pos);
            w.Write(datas[i].Length);
            w.Write(paths[i].Length);
            w.Write(paths[i]);
            pos += datas[i].Length;
        }
        foreach (byte[] d in datas)
        {
            w.Write(d);
        }
        // The pack is first written uncompressed, then LZMA-compressed into the .zupk, and the
        // temporary file is deleted.
        File.WriteAllBytes(zupk + ".upk", ms.ToArray());
        LZMAHelper.Compress(zupk + ".upk", zupk, null);
        File.Delete(zupk + ".upk");
    }

    /// <summary>
    /// A phone (IPhonePlayer) with a scratch data folder; returns the scratch folder.
    /// </summary>
    static string Phone()
    {
        string scratch = TestHost.Reset();
        // loadStep is static, and earlier tests leave it at complete, so each phone starts from
        // none.
        PackRes.loadStep = RES_STEP.RES_STEP_NONE;
        Application.dataPath = Path.Combine(scratch, "data");
        // Raw/ under dataPath is the phone's resource path, where the pack is placed.
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Raw"));
        Application.platform = RuntimePlatform.IPhonePlayer;
        return scratch;
    }

    static void StartApp()
    {
        TestHost.Scene();
        // Adding GameApp starts the pipeline; later frames move it step by step.
        new GameObject("GameApp").AddComponent<GameApp>();
    }

    [Fact]
    public void PhoneStartUnpacksHotFixesLoadsBundleAndStartsLua()
    {
        string scratch = Phone();
        string run = LuaHelp.AppRunPath();
        string bundle = "title: UILabel\n";
        // The pack installs version 1.0.10 with a list whose md5 matches its own Lua script.
        WritePack(Application.dataPath + "/Raw/StreamingAssets.zupk",
            "client_version.txt", "1.0.10",
            "file_list.txt", "Lua/Game/gamemgr.lua|" + Md5("hotfix = 'pack'"),
            "Lua/Game/gamemgr.lua", "hotfix = 'pack'",
            "AssetBundle/ui/testpanel.assetbundle", bundle);
        string web = Path.Combine(scratch, "web");
        string lua = "hotfix = 'web'";
        // The Lua md5 differs from the local copy, so it is fetched; the bundle md5 matches, so it
        // is not; new.json is absent locally, so it is fetched.
        string list = "Lua/Game/gamemgr.lua|" + Md5(lua) + "\nAssetBundle/ui/testpanel.assetbundle|" + Md5(bundle) + "\nConfigs/new.json|" + Md5("{}") + "\n";
        // Newer by its minor part, though its parts have fewer digits.
        Put(web, "client_version.txt", "1.1.0");
        Put(web, "file_list.txt", list);
        Put(web, "Lua/Game/gamemgr.lua", lua);
        Put(web, "Configs/new.json", "{}");
        // Served but listed with the local md5: fetching it would break the bundle.
        Put(web, "AssetBundle/ui/testpanel.assetbundle", "broken");
        using (Web server = new Web(web))
        {
            GameDefine.WebUrl = server.Url;
            StartApp();
            TestHost.FramesUntil(() => PackRes.loadStep == RES_STEP.RES_STEP_COMPLETE);

            Assert.Equal("Logo", SceneManager.activeScene);
            Assert.True(GameApp.IsInitOk);
            // Lua runs the hot-fixed script from the run folder.
            Assert.Equal("web", LuaMgr.Instance.GetLua().DoString("return hotfix")[0]);
            // After the update the run folder carries the web version and list, and the current
            // version follows.
            Assert.Equal("1.1.0", File.ReadAllText(run + "client_version.txt"));
            Assert.Equal("1.1.0", PackRes.cur_version);
            Assert.Equal(list, File.ReadAllText(run + "file_list.txt"));
            Assert.Equal("{}", File.ReadAllText(run + "Configs/new.json"));
            Assert.Equal(bundle, File.ReadAllText(run + "AssetBundle/ui/testpanel.assetbundle"));
            Assert.Equal(1, server.Count("/Lua/Game/gamemgr.lua"));
            Assert.Equal(1, server.Count("/Configs/new.json"));
            Assert.Equal(0, server.Count("/AssetBundle/ui/testpanel.assetbundle"));
            // Both the compressed pack and the unpacked temporary file are removed from the run
            // folder.
            Assert.False(File.Exists(run + "StreamingAssets.zupk") || File.Exists(run + "StreamingAssets.upk"));
            // UnPacked is written to stored prefs, so a later run can skip the unpack.
            PlayerPrefs.Reload();
            Assert.True(PlayerPrefs.HasKey("UnPacked"));
            // The bundle's asset is in ResMgr (the data folder has no Resources/ to fall back on).
            GameObject panel = Utils.ResMgr.Instance.LoadRes<GameObject>("UI/TestPanel");
            Assert.NotNull(panel.transform.Find("title").GetComponent<UILabel>());
        }
    }

    [Fact]
    public void SecondRunSkipsUnpackAndSameWebVersionChangesNothing()
    {
        string scratch = Phone();
        string run = LuaHelp.AppRunPath();
        // What a first run left: the run folder and the pref. No pack in Raw/: an unpack would fail.
        Put(run, "client_version.txt", "1.0.1");
        Put(run, "file_list.txt", "old list");
        Put(run, "Lua/Game/gamemgr.lua", "hotfix = 'local'");
        // Saved and reloaded, the pref reads back as it would on a restart.
        PlayerPrefs.SetInt("UnPacked", 0);
        PlayerPrefs.Save();
        PlayerPrefs.Reload();
        string web = Path.Combine(scratch, "web");
        // Same version as the local copy, so neither the list nor any file is requested.
        Put(web, "client_version.txt", "1.0.1");
        Put(web, "file_list.txt", "Lua/Game/gamemgr.lua|" + Md5("hotfix = 'web'"));
        Put(web, "Lua/Game/gamemgr.lua", "hotfix = 'web'");
        using (Web server = new Web(web))
        {
            GameDefine.WebUrl = server.Url;
            StartApp();
            TestHost.FramesUntil(() => PackRes.loadStep == RES_STEP.RES_STEP_COMPLETE);

            // Lua runs the local script, and only the version file was requested.
            Assert.Equal("local", LuaMgr.Instance.GetLua().DoString("return hotfix")[0]);
            Assert.Equal(new[] { "/client_version.txt" }, server.Hits.Keys.ToArray());
            Assert.Equal("old list", File.ReadAllText(run + "file_list.txt"));
            Assert.Equal("1.0.1", File.ReadAllText(run + "client_version.txt"));
        }
    }

    [Fact]
    public void UnpackRefusesPathOutsideRunFolderAndFailedDownloadStartsWithWhatIsThere()
    {
        string scratch = Phone();
        string run = LuaHelp.AppRunPath();
        // The escaping path comes first, so the test shows the files after it are still written.
        WritePack(Application.dataPath + "/Raw/StreamingAssets.zupk",
            "../outside.txt", "escaped",
            "client_version.txt", "1.0.0",
            "Lua/Game/gamemgr.lua", "hotfix = 'pack'");
        // An empty web folder: client_version.txt answers 404.
        using (Web server = new Web(Directory.CreateDirectory(Path.Combine(scratch, "web")).FullName))
        {
            GameDefine.WebUrl = server.Url;
            StartApp();
            TestHost.FramesUntil(() => PackRes.loadStep == RES_STEP.RES_STEP_COMPLETE);

            string log = File.ReadAllText(LuaHelp.AppLogPath());
            // The refusal is logged with the path, and nothing is written above the run folder.
            Assert.Contains("Error ExtraUPK Path:../outside.txt", log);
            Assert.False(File.Exists(Path.Combine(run, "../outside.txt")));
            // The files after the refused one are still written.
            Assert.Equal("hotfix = 'pack'", File.ReadAllText(run + "Lua/Game/gamemgr.lua"));
            // The failed update is logged, and Lua starts on the unpacked files.
            Assert.Contains("更新失败", log);
            // Init still completes, so Lua runs the unpacked script.
            Assert.True(GameApp.IsInitOk);
            Assert.Equal("pack", LuaMgr.Instance.GetLua().DoString("return hotfix")[0]);
        }
    }

    [Fact]
    public void CopyResFilesListsAndCopiesAndLzmaRoundTrips()
    {
        string scratch = TestHost.Reset();
        string data = Application.dataPath = Path.Combine(scratch, "data");
        Put(data, "StreamingAssets/AssetBundle/ui/panel.assetbundle", "title: UILabel");
        Put(data, "Configs/item.json", "{\"id\":1}");
        Put(data, "Configs/sub/names.txt", "a");
        Put(data, "Configs/art.png", "");
        Put(data, "client_version.txt", "1.2.3");
        // Lists the bundle and the configs with their md5, copies configs into StreamingAssets,
        // skips the .png and copies the version file.
        PackRes.CopyResFiles();

        string sa = data + "/StreamingAssets/";
        string[] expected = {
            "AssetBundle/ui/panel.assetbundle|" + Md5("title: UILabel"),
            "Configs/item.json|" + Md5("{\"id\":1}"),
            "Configs/sub/names.txt|" + Md5("a"),
        };
        // Lines are sorted here, so the order in which files are listed does not matter.
        Assert.Equal(expected, File.ReadAllLines(sa + "file_list.txt").OrderBy(s => s, StringComparer.Ordinal));
        Assert.Equal("{\"id\":1}", File.ReadAllText(sa + "Configs/item.json"));
        Assert.Equal("a", File.ReadAllText(sa + "Configs/sub/names.txt"));
        Assert.False(File.Exists(sa + "Configs/art.png"));
        Assert.Equal("1.2.3", File.ReadAllText(sa + "client_version.txt"));

        // Seed 1 fixes the random bytes; zeroing the first half gives a mix of compressible and
        // random data.
        byte[] raw = new byte[200000];
        new System.Random(1).NextBytes(raw);
        Array.Clear(raw, 0, 100000);
        File.WriteAllBytes(scratch + "/raw.bin", raw);
        CodeProgress progress = new CodeProgress(null);
        LZMAHelper.Compress(scratch + "/raw.bin", scratch + "/raw.z", progress);
        LZMAHelper.DeCompress(scratch + "/raw.z", scratch + "/raw.out", progress);
        Assert.Equal(raw, File.ReadAllBytes(scratch + "/raw.out"));
    }

    [Fact]
    public void LoadingBarFollowsLoadStepAndOpensLoginOnce()
    {
        TestHost.Reset();
        PackRes.loadStep = RES_STEP.RES_STEP_NONE;
        GameObject uiRoot = TestHost.Scene();
        GameObject login = new GameObject("LoginLua");
        login.SetActive(false);
        GameObject holder = new GameObject("LoginSceneMgr");
        holder.AddComponent<LoginSceneMgr>().loginLua = login;
        // One frame runs Start, which builds the loading bar under the UI root.
        TestHost.Frames(1);
        // Start put the built prefab under the UI root, its only child.
        Transform bar = uiRoot.transform.GetChild(0);
        UISlider slider = bar.Find("jindutiao/jindu").GetComponent<UISlider>();
        UILabel stepText = bar.Find("progressmsg").GetComponent<UILabel>();
        Assert.Equal(0f, slider.value);

        // After 30 frames in the unzip step the bar has reached 0.25.
        PackRes.loadStep = RES_STEP.RES_STEP_UNZIP;
        TestHost.Frames(30);
        Assert.Equal(0.25f, slider.value, 3);
        Assert.Equal("解压资源中", stepText.text);
        // The asset bundle step moves the bar to 0.26 after one frame and leaves the login view
        // hidden.
        PackRes.loadStep = RES_STEP.RES_STEP_ASSETBUNDLE;
        TestHost.Frames(1);
        Assert.Equal(0.26f, slider.value, 3);
        Assert.Equal("外部资源加载中", stepText.text);
        Assert.False(login.activeSelf);
        // While Lua loads the bar stays short of full.
        PackRes.loadStep = RES_STEP.RES_STEP_LOADLUA;
        TestHost.Frames(100);
        Assert.True(slider.value < 1f);
        Assert.False(login.activeSelf);

        // At complete the bar is full and the login view is shown, while the bar and its holder
        // are hidden.
        PackRes.loadStep = RES_STEP.RES_STEP_COMPLETE;
        TestHost.Frames(1);
        Assert.Equal(1f, slider.value);
        Assert.True(login.activeSelf);
        Assert.False(bar.gameObject.activeSelf);
        Assert.False(holder.activeSelf);
        // Once: shown again, it does not open the login view a second time.
        login.SetActive(false);
        // Reactivated, the holder runs again without reopening the login view.
        holder.SetActive(true);
        TestHost.Frames(1);
        Assert.False(login.activeSelf);
    }
}
