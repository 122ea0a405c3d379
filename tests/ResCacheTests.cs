/*
 * Tests resource loading and caching through ResMgr, ResHelper and LuaReg, scene effects, ObjCache
 * reuse, CConfig row parsing and its static readers, the Pool and ObjectFactory, and the LuaHelp
 * and Output helpers, including the per-platform paths. Most tests call Setup first. It gives a
 * fresh scratch folder, points Application.dataPath at it and writes text files standing in for
 * prefabs. Each line of such a file names a child ('.' for the root) and its components. Assets
 * are then loaded through the code under test. Tick advances the engine clock and then runs Timer,
 * so delayed work such as ObjCache's hiding takes effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameCore;
using LitJson;
using UnityEngine;
using Utils;
using Xunit;

/// <summary>
/// Resources and caches, config tables, the object pool, the helpers.
/// ResMgr and CreatSceneEffect are singletons, so each test uses its own paths and names.
/// </summary>
public class ResCacheTests
{
    /// <summary>
    /// The data folder of the latest Setup; tests delete folders under it to prove that later loads
    /// are answered from the cache.
    /// </summary>
    static string data;
    /// <summary>
    /// File that Output writes to; tests read it back to check logged errors.
    /// </summary>
    static string logFile;

    // A scratch Assets folder holding the given (path, text) files; the log goes beside it.
    static string Setup(params string[] files)
    {
        // Each call gets a new scratch folder, so files from earlier tests are never seen.
        string scratch = TestHost.Reset();
        data = Path.Combine(scratch, "data");
        Application.dataPath = data;
        // Arguments come in pairs, path then text, so i steps by two; an odd count would index
        // past the end for the last text.
        for (int i = 0; i < files.Length; i += 2)
        {
            string file = Path.Combine(data, files[i]);
            // Prefab paths are nested (Resources/Effect/SceneEffect/<name>/<name>.prefab), so
            // every parent folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, files[i + 1]);
        }
        logFile = Path.Combine(scratch, "test.log");
        // The log sits beside data, not inside it, so deleting folders under data leaves it
        // readable.
        Output.Init(logFile);
        return scratch;
    }

    static string Id()
    {
        // Eight hex characters of a new Guid give names that differ per call, so entries cached by
        // another test never match.
        return Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    static GameObject Load(string path)
    {
        // Returns null when no asset exists for the path, as the missing-path check below shows.
        return ResMgr.Instance.LoadRes<GameObject>(path);
    }

    static void Tick(float step)
    {
        // The frame moves time on by step first, so timers that fall due within it fire in the
        // DoUpdate that follows.
        Engine.Frame(step);
        Timer.Instance.DoUpdate();
    }

    [Fact]
    public void ResourcesLoadPreloadAndSpawnSceneEffects()
    {
        string id = Id();
        string fx = "Fx" + id, anim = "Anim" + id, a = "Role/A" + id, b = "Role/B" + id;
        Setup("Resources/Effect/SceneEffect/" + fx + "/" + fx + ".prefab", ".: AudioSource, ParticleSystem",
            "Resources/Effect/SceneEffect/" + anim + "/" + anim + ".prefab", ".: AudioSource, Animator, ParticleSystem",
            "Resources/" + a + ".prefab", ".: AudioSource\nbody: SpriteRenderer",
            "Resources/" + b + ".prefab", ".: Animator");

        // Lua's LoadPrefab instantiates; told not to, ResHelper hands out the cached asset.
        GameObject asset = ResHelper.LoadPrefab(a, false);
        GameObject clone = LuaReg.LoadPrefab(a);
        Assert.NotSame(asset, clone);
        Assert.True(clone.activeInHierarchy);
        Assert.NotNull(clone.transform.Find("body"));
        // ResHelper told not to instantiate returns the same cached asset again, while
        // LuaReg.LoadObject returns a new clone.
        Assert.Same(asset, ResHelper.LoadObject(a, false));
        Assert.NotSame(asset, LuaReg.LoadObject(a));

        // The list loads both paths during StartLoad, so the percentage is already 100 right after
        // it.
        ResPreList pre = new ResPreList();
        pre.AddPath(a);
        pre.AddPath(b);
        pre.StartLoad();
        Assert.Equal(100, pre.GetPct());
        // With Role removed, b can only come back from the cache the preload filled.
        Directory.Delete(Path.Combine(data, "Resources", "Role"), true);
        Assert.NotNull(Load(b).GetComponent<Animator>());
        // A path with no file gives null and writes an error line naming that path to the log.
        Assert.Null(Load("Role/None" + id));
        Assert.Contains("Error LoadRes Path:Role/None" + id, File.ReadAllText(logFile));

        GameObject target = new GameObject("target");
        target.transform.position = new Vector3(1, 2, 0);
        // Bound to the target with offset (0,1,0), the effect sits at (1,2,0)+(0,1,0) = (1,3,0),
        // is parented to the target and its particles play.
        GameObject e1 = CreatSceneEffect.Instance.CreatEffect(fx, target, true, 0, new Vector3(0, 1, 0));
        Assert.Equal(new Vector3(1, 3, 0), e1.transform.position);
        Assert.Same(target.transform, e1.transform.parent);
        Assert.True(e1.GetComponent<ParticleSystem>().isPlaying);
        // The first is still shown, so an unbound second one is a new clone at the target.
        GameObject e2 = CreatSceneEffect.Instance.CreatEffect(fx, target, false);
        Assert.NotSame(e1, e2);
        Assert.NotSame(target.transform, e2.transform.parent);
        Assert.Equal(new Vector3(1, 2, 0), e2.transform.position);

        // An effect with an Animator is played through it once, and its particle system is left
        // stopped.
        GameObject e3 = CreatSceneEffect.Instance.CreatEffect(anim, target, false);
        Assert.Equal(1, e3.GetComponent<Animator>().playCount);
        Assert.False(e3.GetComponent<ParticleSystem>().isPlaying);
        // With clips of 2.5 and a default length, GetEffectTime reports 2.5.
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.animationClips = new AnimationClip[] { new AnimationClip { length = 2.5f }, new AnimationClip() };
        e3.GetComponent<Animator>().runtimeAnimatorController = controller;
        Assert.Equal(2.5f, CreatSceneEffect.Instance.GetEffectTime(e3));
    }

    [Fact]
    public void AssetBundleAssetIsFoundByLowerCaseLastSegmentBeforeResources()
    {
        string id = Id();
        string path = "Hero/Hero" + id;
        // The Resources prefab has only a ParticleSystem, so finding an Animator shows the bundle
        // answered first.
        string scratch = Setup("Resources/" + path + ".prefab", ".: ParticleSystem");
        // The bundle sits in the scratch folder, outside data, and its file name lower-cases the
        // path's last segment.
        string bundle = Path.Combine(scratch, "hero" + id + ".ab");
        File.WriteAllText(bundle, ".: Animator");
        // The bundle must be registered before the loads that should find its asset.
        ResMgr.Instance.InitAssetBundle(bundle);

        GameObject hero = Load(path);
        Assert.NotNull(hero.GetComponent<Animator>());
        // The second load returns the same object, so the bundle's asset was cached under this
        // path.
        Assert.Same(hero, Load(path));
        // The bundle's asset went to the first path that asked for it.
        Assert.Null(Load("Other/HERO" + id));
        // Loaded by the bundle's file path, the asset is the one named after the file.
        Assert.NotNull(ResMgr.Instance.AssetBundleLoad<GameObject>(bundle).GetComponent<Animator>());
    }

    [Fact]
    public void CheckRecycleDropsWhatWasNotUsedAndClearAllResEmpties()
    {
        string id = Id();
        string a = "Rec/A" + id, b = "Rec/B" + id;
        Setup("Resources/" + a + ".prefab", ".", "Resources/" + b + ".prefab", ".");
        // RES_OUTOF_SECOND is static and shared, so it is saved here and restored in finally even
        // if an assertion fails.
        int keep = ResMgr.RES_OUTOF_SECOND;
        try
        {
            // A one-second limit lets the entries go stale after a short sleep.
            ResMgr.RES_OUTOF_SECOND = 1;
            GameObject ga = Load(a);
            Assert.NotNull(Load(b));
            // With the files gone, only cached entries can answer later loads.
            Directory.Delete(Path.Combine(data, "Resources"), true);
            // Sleeping past the one-second limit makes both entries stale.
            System.Threading.Thread.Sleep(1100);
            // Loading a again counts as a use, so CheckRecycle keeps it and drops only b.
            Assert.Same(ga, Load(a));
            ResMgr.Instance.CheckRecycle();
            Assert.Same(ga, Load(a));
            Assert.Null(Load(b));
            // ClearAllRes empties the cache whatever the last use, so a now loads null.
            ResMgr.Instance.ClearAllRes();
            Assert.Null(Load(a));
        }
        finally
        {
            ResMgr.RES_OUTOF_SECOND = keep;
        }
    }

    [Fact]
    public void ObjCacheLongReusesHiddenShortShowsOneAndClearListStops()
    {
        string path = "Fx/C" + Id();
        Setup("Resources/" + path + ".prefab", ".: AudioSource");
        ObjCache cache = new ObjCache(path);

        // In Long mode the first object is still active, so a second request makes a second
        // object.
        GameObject l1 = cache.GetObj("x", 0.3f);
        GameObject l2 = cache.GetObj("x", 0.3f);
        Assert.NotSame(l1, l2);
        // Only l2 plays a clip; after 0.2 seconds the silent l1 is hidden and l2 stays shown.
        l2.GetComponent<AudioSource>().clip = new AudioClip();
        l2.GetComponent<AudioSource>().Play();
        Tick(0.2f);
        Assert.False(l1.activeSelf);
        Assert.True(l2.activeSelf);
        // The hidden l1 is reused, shown again and given the requested volume of 0.9.
        Assert.Same(l1, cache.GetObj("x", 0.9f));
        Assert.True(l1.activeSelf);
        Assert.Equal(0.9f, l1.GetComponent<AudioSource>().volume);
        Tick(1f);
        Assert.False(l2.activeSelf);

        // In Short mode a request for y makes the new s1; asking for x again returns l1, active,
        // while s1 and l2 are inactive.
        cache.playMode = SoundPlayMode.Short;
        GameObject s1 = cache.GetObj("y");
        Assert.NotSame(l1, s1);
        Assert.Same(l1, cache.GetObj("x"));
        Assert.True(l1.activeSelf);
        Assert.False(s1.activeSelf);
        Assert.False(l2.activeSelf);

        // Destroyed objects only compare equal to null after the next frame, hence the
        // Engine.Frame before the check.
        cache.ClearList();
        Engine.Frame(0.1f);
        Assert.True(l1 == null && l2 == null && s1 == null);
        // After ClearList, still in Short mode, a new object is not hidden by the timer tick.
        GameObject fresh = cache.GetObj("x");
        Tick(0.2f);
        Assert.True(fresh.activeSelf);
        // Used again in Long mode, the cache hides silent objects once more.
        cache.playMode = SoundPlayMode.Long;
        GameObject again = cache.GetObj("z");
        Tick(0.2f);
        Assert.False(again.activeSelf);
    }

    /// <summary>
    /// Keeps every row Parse receives, so the test can read fields with CConfig's static readers.
    /// </summary>
    class ItemConfig : CConfig
    {
        public List<JsonData> rows = new List<JsonData>();

        public override void Parse(JsonData data)
        {
            rows.Add(data);
        }
    }

    [Fact]
    public void ConfigParsesEachRowInOrderAndReadsFields()
    {
        // Two rows: the first fills every field, the second uses strings and empty values for the
        // edge cases.
        Setup("Resources/Config/items.json",
            "[{\"id\": 7, \"on\": 1, \"ids\": \"1,,2\", \"shorts\": \"3,4\", \"tags\": \"a,b\", \"map\": \"1,10|2,20|3\", \"names\": \"k,1|k,2|j,3,9\", \"speed\": 1.5, \"rate\": \"2.5\", \"steps\": \"0.5,1.25\"}," +
            " {\"id\": 8, \"on\": \"true\", \"ids\": \"\", \"shorts\": \"5\", \"tags\": \"\", \"map\": \"\", \"names\": \"\"}]");
        ItemConfig cfg = new ItemConfig();
        // The path has no extension and is taken relative to Resources, so it reads
        // Resources/Config/items.json.
        cfg.LoadConfig("Config/items");

        Assert.Equal(2, cfg.rows.Count);
        JsonData r0 = cfg.rows[0], r1 = cfg.rows[1];
        Assert.Equal(7, CConfig.ReadInt32(r0, "id"));
        Assert.Equal(8L, CConfig.ReadInt64(r1, "id"));
        // The number 1 reads as true, but the string "true" reads as false.
        Assert.True(CConfig.ReadBool(r0, "on"));
        Assert.False(CConfig.ReadBool(r1, "on"));
        // "1,,2" gives [1,2], so empty pieces are skipped; an empty string gives an empty list.
        Assert.Equal(new List<int> { 1, 2 }, CConfig.ReadIntList(r0, "ids"));
        Assert.Empty(CConfig.ReadIntList(r1, "ids"));
        Assert.Equal(new List<short> { 3, 4 }, CConfig.ReadShortList(r0, "shorts"));
        Assert.Equal(new List<string> { "a", "b" }, CConfig.ReadStringList(r0, "tags"));
        // Unlike the int list, an empty string gives a list holding one empty string.
        Assert.Equal(new List<string> { "" }, CConfig.ReadStringList(r1, "tags"));
        Dictionary<int, int> map = new Dictionary<int, int>();
        // Pairs are split on '|' and key from value on ','; "3" has no value and is skipped,
        // leaving {1:10, 2:20}.
        CConfig.ReadDictionaryKeyIntValueInt(r0, "map", map);
        Assert.Equal(new Dictionary<int, int> { { 1, 10 }, { 2, 20 } }, map);
        Dictionary<string, string> names = new Dictionary<string, string>();
        // The repeated key k takes its later value 2, and j's extra field 9 is ignored.
        CConfig.ReadDictionaryKeyStringValueString(r0, "names", names);
        Assert.Equal(new Dictionary<string, string> { { "k", "2" }, { "j", "3" } }, names);

        // On a device whose decimal separator is a comma, the file's dots still read as decimals.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            // de-DE uses a comma as its decimal mark, so a culture-bound parse would misread
            // "1.5"; finally restores the thread's culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // Decimals read alike whether the JSON holds a number (1.5), a string ("2.5") or a
            // comma list ("0.5,1.25").
            Assert.Equal(1.5f, CConfig.ReadSingle(r0, "speed"));
            Assert.Equal(2.5f, CConfig.ReadSingle(r0, "rate"));
            Assert.Equal(new List<float> { 0.5f, 1.25f }, CConfig.ReadFloatList(r0, "steps"));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void MissingConfigLogsAndParsesNothing()
    {
        Setup();
        ItemConfig cfg = new ItemConfig();
        // A missing file causes no Parse calls, only a logged failure line.
        cfg.LoadConfig("Config/none");
        Assert.Empty(cfg.rows);
        Assert.Contains("load json config file fail", File.ReadAllText(logFile));
    }

    class Token
    {
    }

    /// <summary>
    /// Counts constructor calls so the test can tell when the pool makes new objects.
    /// </summary>
    class Counted
    {
        /// <summary>
        /// Static and never reset, so the counts below hold only because no other code makes
        /// Counted objects.
        /// </summary>
        public static int made;

        public Counted()
        {
            made++;
        }
    }

    [Fact]
    public void ObjectFactoryHandsOutPooledObjectsAndPoolGrowsByTenOnlyWhenDry()
    {
        Token a = ObjectFactory<Token>.NewInstance();
        // Each NewInstance call returns a distinct object.
        Assert.NotSame(a, ObjectFactory<Token>.NewInstance());

        // Two objects are made up front; popping a third from the empty pool makes ten more: 2 +
        // 10 = 12.
        Pool<Counted> pool = Pool<Counted>.AllocatePool(2);
        HashSet<Counted> seen = new HashSet<Counted> { pool.Pop(), pool.Pop() };
        Assert.Equal(2, Counted.made);
        seen.Add(pool.Pop());
        Assert.Equal(12, Counted.made);

        // Given back after the growth, they come out last-in first.
        Counted x = new Counted(), y = new Counted();
        pool.Push(x);
        pool.Push(y);
        Assert.Same(y, pool.Pop());
        Assert.Same(x, pool.Pop());
        // After the growth, one of the ten was taken, so nine pops return new distinct pooled
        // objects and the count stays at 14.
        for (int i = 0; i < 9; i++)
        {
            Assert.True(seen.Add(pool.Pop()));
        }
        Assert.Equal(14, Counted.made);
        // The pool is dry again, so this pop grows it by ten more: 14 + 10 = 24.
        pool.Pop();
        Assert.Equal(24, Counted.made);
    }

    [Fact]
    public void HelpersHashConvertTimeLogAndSetComponents()
    {
        string scratch = TestHost.Reset();
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", LuaHelp.md5(""));
        string file = Path.Combine(scratch, "abc.txt");
        File.WriteAllText(file, "abc");
        // md5file hashes the file's contents, here the three bytes "abc".
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", LuaHelp.md5file(file));
        // Conversion uses the local time zone, so the same Unix second round-trips both ways.
        DateTime local = DateTimeOffset.FromUnixTimeSeconds(1484000000).LocalDateTime;
        Assert.Equal(1484000000, LuaHelp.DateTime2Int(local));
        Assert.Equal(local, LuaHelp.Int2DateTime(1484000000));

        string log = Path.Combine(scratch, "out.log");
        File.WriteAllText(log, "old run");
        // Init truncates an existing file, dropping the earlier run's text.
        Output.Init(log);
        // The first argument is followed by the rest joined with commas, giving "hello a,1".
        Output.Log("hello ", "a", 1);
        // On Android Log writes nothing but Error still does; the platform is set back afterwards.
        Application.platform = RuntimePlatform.Android;
        Output.Log("phone log");
        Output.Error("phone error");
        Application.platform = RuntimePlatform.LinuxEditor;
        string text = File.ReadAllText(log);
        Assert.DoesNotContain("old run", text);
        Assert.Contains("hello a,1", text);
        Assert.DoesNotContain("phone log", text);
        Assert.Contains("phone error", text);

        GameObject go = new GameObject("sorted");
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        go.AddComponent<SortingObject>().sortIndex = 7;
        Assert.Equal(0, renderer.sortingOrder);
        // SortingObject applies its index on a frame, not when it is added.
        Engine.Frame(0.1f);
        Assert.Equal(7, renderer.sortingOrder);

        GameObject target = new GameObject("target");
        BoxCollider2D box = target.AddComponent<BoxCollider2D>();
        box.enabled = false;
        target.SetActive(false);
        // The methods under test switch on this object and its BoxCollider2D.
        go.AddComponent<ActiveObject>().obj = target;
        // As an animation event or button would call them.
        go.SendMessage("SetObjActive");
        Assert.True(target.activeSelf);
        go.SendMessage("SetBoxColloderActive");
        Assert.True(box.enabled);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, false, "{p}/dragonball/", "jar:file://{d}!/assets/", "{p}/dragonball.log")]
    [InlineData(RuntimePlatform.IPhonePlayer, false, "{p}/dragonball/", "{d}/Raw/", "{p}/dragonball.log")]
    [InlineData(RuntimePlatform.WindowsPlayer, false, "{d}/StreamingAssets/", "{d}/StreamingAssets/", "{d}/dragonball.log")]
    [InlineData(RuntimePlatform.LinuxEditor, false, "{d}/", "{d}/StreamingAssets/", "{d}/dragonball.log")]
    [InlineData(RuntimePlatform.LinuxEditor, true, "c:/dragonball/", "{d}/StreamingAssets/", "{d}/dragonball.log")]
    [InlineData(RuntimePlatform.LinuxPlayer, false, "", "{d}/StreamingAssets/", "{d}/dragonball.log")]
    public void AppPathsFollowThePlatform(RuntimePlatform platform, bool hotFix, string run, string res, string log)
    {
        TestHost.Reset();
        // Placeholders are filled from the paths TestHost.Reset set up: {p} for
        // persistentDataPath, {d} for dataPath.
        Func<string, string> expand = s => s.Replace("{p}", Application.persistentDataPath).Replace("{d}", Application.dataPath);
        try
        {
            Application.platform = platform;
            GameDefine.DebugHotFix = hotFix;
            Assert.Equal(expand(run), LuaHelp.AppRunPath());
            Assert.Equal(expand(res), LuaHelp.AppResPath());
            Assert.Equal(expand(log), LuaHelp.AppLogPath());
        }
        finally
        {
            // Reset again, as at the start, whether or not an assertion failed.
            TestHost.Reset();
        }
    }
}
