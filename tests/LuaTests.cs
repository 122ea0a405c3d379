/*
 * Exercises the client's Lua bindings, Lua-driven components and audio by running each test's own
 * Lua chunk in the LuaScriptMgr that StartLua creates after resetting the host. The Recorder chunk
 * keeps each logged event string once, and Log() returns them sorted and joined by ';', so
 * assertions check which events happened, not how often or in what order. Lua() reads a Lua
 * expression back, and Lua numbers arrive as double. Data builds a scratch folder that tests point
 * Application.dataPath at. Run advances 0.05 s frames while ticking Utils.Timer, which the audio
 * timings depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// The Lua script API, Lua-driven components and audio, run from a test's own Lua chunk through
/// the client's LuaScriptMgr.
/// </summary>
public class LuaTests
{
    // Records each distinct event once: log("Hero.Start") ...; Log() returns them joined by ';'.
    const string Recorder = @"seen, order = {}, {}
function log(s) if not seen[s] then seen[s] = true; order[#order + 1] = s end end
function rec(e) return function(a, b) log(e .. (a and ':' .. a.name or '') .. (b and ':' .. b.name or '')) end end
function Log() table.sort(order) return table.concat(order, ';') end";

    /// <summary>
    /// Reset comes first so state from an earlier test is gone. Init then builds the Lua state, and
    /// only after that can the Recorder chunk define log, rec and Log in it. The returned manager
    /// is the same one Lua() queries later.
    /// </summary>
    static LuaScriptMgr StartLua()
    {
        TestHost.Reset();
        TestHost.Scene();
        LuaMgr.Instance.Init();
        LuaMgr.Instance.GetLua().DoString(Recorder);
        return LuaMgr.Instance.GetLua();
    }

    /// <summary>
    /// Prefixing "return" turns the expression into a chunk that yields its value; only the first
    /// result is kept, so for "a, b" only a comes back.
    /// </summary>
    static object Lua(string expr)
    {
        return LuaMgr.Instance.GetLua().DoString("return " + expr)[0];
    }

    /// <summary>
    /// Frames of 0.05 s with the timers that GameApp's Update runs.
    /// </summary>
    static void Run(float seconds)
    {
        // The frame count is the rounded quotient: Run(0.4f) gives 8 frames, Run(0.8f) 16 and
        // Run(0.05f) 1. Rounding rather than truncating keeps a float quotient that lands just
        // below a whole number from losing a frame.
        for (int i = 0; i < Math.Round(seconds / 0.05f); i++)
        {
            Engine.Frame(0.05f);
            Utils.Timer.Instance.DoUpdate();
        }
    }

    /// <summary>
    /// A scratch data folder (Application.dataPath) holding these files, and the shipped
    /// Musics/EffectAudio prefab that ObjCache clones.
    /// </summary>
    static string Data(params string[] files)
    {
        // The folder sits under persistentDataPath, and CreateDirectory does nothing if a folder
        // already exists. File.Copy below has no overwrite flag, though, so it throws if the
        // prefab is already there. Each test here calls Data once, after StartLua.
        string dir = Path.Combine(Application.persistentDataPath, "data");
        string music = Path.Combine(dir, "Resources", "Musics");
        Directory.CreateDirectory(Path.Combine(dir, "Lua"));
        Directory.CreateDirectory(music);
        File.Copy(Path.Combine(TestHost.SrcPath, "Resources", "Musics", "EffectAudio.prefab"), Path.Combine(music, "EffectAudio.prefab"));
        foreach (string file in files)
        {
            // Each entry is "relative path|contents", and the text after the first '|' is written;
            // "cfg.json|{\"a\":1}" writes {"a":1}, while "Lua/m.lua" writes an empty file. Only
            // the top level, Lua, Resources and Resources/Musics are created, so entry paths must
            // end in one of them.
            string[] parts = file.Split('|');
            File.WriteAllText(Path.Combine(dir, parts[0]), parts.Length > 1 ? parts[1] : string.Empty);
        }
        return dir;
    }

    /// <summary>
    /// The sounds held by the ObjCaches (roots named "Musics/EffectAudio"): "clip:1" for a shown
    /// one, "clip:0" for a hidden one, sorted.
    /// </summary>
    static string Sounds()
    {
        List<GameObject> heads = new List<GameObject>();
        // Find returns one object per call, and several caches share this name. Renaming each hit
        // to "seen" makes the next Find return another one, until none are left. The second loop
        // restores the names.
        for (GameObject h; (h = GameObject.Find("Musics/EffectAudio")) != null; h.name = "seen")
        {
            heads.Add(h);
        }
        List<string> sounds = new List<string>();
        foreach (GameObject h in heads)
        {
            h.name = "Musics/EffectAudio";
            // Passing true includes inactive children, so hidden sounds are listed with ":0"
            // instead of being left out.
            foreach (AudioSource s in h.GetComponentsInChildren<AudioSource>(true))
            {
                sounds.Add(s.clip.name + ":" + (s.gameObject.activeSelf ? 1 : 0));
            }
        }
        // Ordinal sorting makes the text independent of culture and of the order the caches were
        // found, for example "click:1 hit:0".
        sounds.Sort(StringComparer.Ordinal);
        return string.Join(" ", sounds);
    }

    [Fact]
    public void ScriptApiWorksFromLua()
    {
        LuaScriptMgr lua = StartLua();
        // The chunk below assigns GameDefine.LoginPort, which is static, so the finally block puts
        // the old value back for later tests.
        int loginPort = GameDefine.LoginPort;
        // MainSceneMgr is created so the chunk's MainSceneMgr.curIns:AddClick line has an instance
        // to call.
        new GameObject("Main").AddComponent<MainSceneMgr>();
        // The Hashtable is placed in the Lua global ht so that SetHashtableValue can write into it
        // and C# can read it back.
        lua.lua["ht"] = new Hashtable();
        try
        {
            // In this chunk, "now" is LuaReg's clock minus os.time. The LoginPort assignment
            // passes a fractional number to an int setting. The setUrl pcall is expected to be
            // refused.
            lua.DoString(@"now = LuaReg.GetCurTimetv() - os.time()
back = LuaReg.LuaTime2Int(LuaReg.LuaInt2Time(86400))
ui = LuaReg.CreatePrefab('UI/Login/LoginUI')
input = LuaReg.GetComponent_Input(LuaReg.LoadPrefab('UI/Login/LoginUI'), 'zhanghao')
btn = LuaReg.GetComponent_Button(ui, 'yijianzhuce').gameObject
lb = LuaReg.AddLuaBehaviour(LuaReg.FindUIRoot())
LuaReg.SetHashtableValue(ht, 'n', 5)
hn = LuaReg.HashtableGetValue(ht, 'n')
GameDefine.LoginPort = 9010.7
setUrl = pcall(function() GameDefine.WebUrl = 'http://127.0.0.1/' end)
coll = LuaCollider.GetCircleCollider(LuaReg.CreatePrefab('Musics/EffectAudio'), 2, 'Rock')
area = LuaReg.AddComponent_Collider2D(LuaReg.CreatePrefab('Musics/EffectAudio'))
LuaReg.AddLuaComponent(btn).luaName = 'Comp'
MainSceneMgr.curIns:AddClick(input.gameObject, function(go, extra) log('mgr:' .. go.name .. ':' .. extra[0]) end, 'm')");
            // The two clocks may differ only by a rounding step: each is counted in whole or
            // fractional seconds, so up to 2 s apart.
            Assert.InRange((double)Lua("now"), -2, 2);
            Assert.Equal(86400.0, Lua("back"));

            // Files under the run folder (dataPath + "/" in the editor without hot-fix).
            Application.dataPath = Data("cfg.json|{\"a\":1}", "Lua/m.lua");
            // The file time is fixed at 1500000000 s, so GetFileModTv must return exactly that
            // value for the file under the Lua folder.
            File.SetLastWriteTimeUtc(Path.Combine(Application.dataPath, "Lua", "m.lua"), DateTimeOffset.FromUnixTimeSeconds(1500000000).UtcDateTime);
            object[] files = lua.DoString("return LuaReg.LoadJsonFileExt('cfg.json'), LuaReg.GetFileModTv('m.lua'), LuaReg.LoadJsonFileExt('no.json'), LuaReg.GetFileModTv('no.lua')");
            // Missing files differ: a missing JSON file gives null (nil), while a missing Lua file
            // gives a time of 0.
            Assert.Equal(new object[] { "{\"a\":1}", 1500000000.0, null, 0.0 }, files);

            GameObject ui = (GameObject)Lua("ui");
            Assert.Equal("LoginUI(Clone)", ui.name);
            Assert.Equal("zhanghao", ((UIInput)Lua("input")).name);
            Assert.Same(GameObject.Find("UI Root").GetComponent<LuaBehaviour>(), Lua("lb"));
            Assert.Equal(5.0, ((Hashtable)lua.lua["ht"])["n"]);
            Assert.Equal("number", Lua("type(hn)"));
            Assert.Equal(2f, ((LuaCollider)Lua("coll")).circleCollider.radius);
            Assert.NotNull(((Collider2D)Lua("area")).GetComponent<Collider2D>());
            Assert.Equal("Comp", ((GameObject)Lua("btn")).GetComponent<LuaComponent>().luaName);

            // The 9010.7 assigned from Lua is stored as 9010, cut toward zero rather than rounded
            // up to 9011.
            Assert.Equal(9010, GameDefine.LoginPort);
            // false is pcall's status, meaning the WebUrl assignment raised an error. The next
            // line checks that Lua and C# still read the same value.
            Assert.Equal(false, Lua("setUrl"));
            Assert.Equal(GameDefine.WebUrl, Lua("GameDefine.WebUrl"));

            ((UIInput)Lua("input")).gameObject.SendMessage("OnClick");
            Assert.Equal("mgr:zhanghao:m", Lua("Log()"));
            // Added again under its name, then removed: the button is left without a handler.
            lua.DoString("MainSceneMgr.curIns:AddClick(input.gameObject, function() end) MainSceneMgr.curIns:RemoveClick(input.gameObject)");
            // The second AddClick replaces the handler under the same object, and RemoveClick then
            // clears onClick entirely, not just back to the first handler.
            Assert.Null(UIEventListener.Get(((UIInput)Lua("input")).gameObject).onClick);
        }
        finally
        {
            GameDefine.LoginPort = loginPort;
        }
    }

    [Theory]
    [InlineData("LuaReg.LoadPrefab('UI/Login/LoginUI', 2)", "arguments")]
    [InlineData("MsgPack.New(1, 2)", "invalid arguments")]
    [InlineData("LuaComponent.New()", "constructor")]
    public void WrongCallsRaiseLuaErrorsThatPcallCatches(string call, string error)
    {
        StartLua();
        // The call is wrapped in pcall, so a binding error becomes (false, message) instead of
        // escaping DoString. The message only has to contain the given fragment.
        object[] result = LuaMgr.Instance.GetLua().DoString("local ok, err = pcall(function() return " + call + " end) return ok, err");
        Assert.Equal(false, result[0]);
        Assert.Contains(error, (string)result[1]);
        // The failed LoadPrefab call with an extra argument must leave no LoginUI clone behind.
        Assert.Null(GameObject.Find("LoginUI(Clone)"));
    }

    [Fact]
    public void BehavioursAndSceneManagersForwardToLua()
    {
        LuaScriptMgr lua = StartLua();
        // Hero.Awake logs the gameObj, transform and curIns values that the behaviour sets before
        // calling it. Each scene table logs its object's name both directly and through transform.
        // Found counts discoveries, and Clicked appends the extra arguments after the button name.
        lua.DoString(@"Hero = {}
for _, e in ipairs({'Start', 'Update', 'FixedUpdate', 'OnTriggerEnter', 'OnTriggerExit', 'OnGUI', 'OnDestroy'}) do Hero[e] = rec('Hero.' .. e) end
function Hero.Awake() log('Hero.Awake:' .. Hero.gameObj.name .. ':' .. Hero.transform.gameObject.name .. ':' .. Hero.curIns.luaName) end
Comp = {}
for _, e in ipairs({'Awake', 'Start', 'OnTriggerEnter2D', 'OnTriggerExit2D', 'OnDestroy'}) do Comp[e] = rec('Comp.' .. e) end
for _, t in ipairs({'LoadingScene', 'MainSceneMgr', 'BattleSceneMgr'}) do
  for _, e in ipairs({'Awake', 'Start', 'Update', 'OnDestroy'}) do
    _G[t][e] = function() log(t .. '.' .. e .. ':' .. _G[t].gameObj.name .. ':' .. _G[t].transform.gameObject.name) end
  end
end
function Found(name) found = (found or 0) + 1; log('found:' .. name) end
function Clicked(go, a, b) log('click:' .. go.name .. ':' .. a .. (b or '')) end");
        GameObject hero = new GameObject("Hero");
        LuaBehaviour behaviour = hero.AddComponent<LuaBehaviour>();
        GameObject enemy = new GameObject("Enemy");
        // The object is inactive while the component is added, so luaName can be set before
        // activation runs Awake. Without that, Awake would look for functions under an empty name,
        // and Comp.Awake would be missing from the log.
        enemy.SetActive(false);
        enemy.AddComponent<LuaComponent>().luaName = "Comp";
        enemy.SetActive(true);
        GameObject loading = new GameObject("Loading");
        loading.AddComponent<LoadingSceneMgr>();
        GameObject main = new GameObject("Main");
        main.AddComponent<MainSceneMgr>();
        GameObject battle = new GameObject("Battle");
        battle.AddComponent<BattleSceneMgr>();
        TestHost.Frames(2);

        Collider wall = new GameObject("Wall").AddComponent<Collider>();
        // Physics callbacks are imitated by sending the messages directly. Wall is the collider
        // argument, which the recorder logs by name.
        hero.SendMessage("OnTriggerEnter", wall);
        hero.SendMessage("OnTriggerExit", wall);
        LuaCollider rock = LuaCollider.GetCircleCollider(new GameObject(), 1, "Rock");
        rock.onDiscover = (LuaFunction)lua.lua["Found"];
        enemy.SendMessage("OnTriggerEnter2D", rock.circleCollider);
        enemy.SendMessage("OnTriggerExit2D", rock.circleCollider);
        // Leaving the trigger does not discover again.
        Assert.Equal(1.0, Lua("found"));

        // Clicks arrive as NGUI's OnClick message, the extra args after the button; a name added
        // again keeps the newer function, and RemoveClick takes the handler off the button.
        GameObject button = new GameObject("Button");
        behaviour.AddClick(button, (LuaFunction)lua.lua["Clicked"], "a");
        button.SendMessage("OnClick");
        // Adding "b" and then "c", "d" under the same button replaces the handler each time, so
        // only "cd" is logged after the first "a"; "click:Button:b" never appears.
        behaviour.AddClick(button, (LuaFunction)lua.lua["Clicked"], "b");
        behaviour.AddClick(button, (LuaFunction)lua.lua["Clicked"], "c", "d");
        button.SendMessage("OnClick");
        behaviour.RemoveClick(button);
        Assert.Null(UIEventListener.Get(button).onClick);
        LuaComponent comp = enemy.GetComponent<LuaComponent>();
        GameObject icon = new GameObject("Icon");
        comp.AddClick(icon, (LuaFunction)lua.lua["Clicked"], "e");
        comp.AddClick(icon, (LuaFunction)lua.lua["Clicked"], "f", "g");
        icon.SendMessage("OnClick");
        comp.RemoveClick(icon);
        Assert.Null(UIEventListener.Get(icon).onClick);

        // Loading is not destroyed, so the expected list has no LoadingScene.OnDestroy. It has no
        // LoadingScene.Awake either.
        UnityEngine.Object.Destroy(hero);
        UnityEngine.Object.Destroy(enemy);
        UnityEngine.Object.Destroy(main);
        UnityEngine.Object.Destroy(battle);
        TestHost.Frames(1);
        string[] expected =
        {
            "BattleSceneMgr.Awake:Battle:Battle", "BattleSceneMgr.OnDestroy:Battle:Battle", "BattleSceneMgr.Start:Battle:Battle", "BattleSceneMgr.Update:Battle:Battle",
            "Comp.Awake:Enemy", "Comp.OnDestroy:Enemy", "Comp.OnTriggerEnter2D:Enemy:Rock", "Comp.OnTriggerExit2D:Enemy:Rock", "Comp.Start:Enemy",
            "Hero.Awake:Hero:Hero:Hero", "Hero.FixedUpdate", "Hero.OnDestroy", "Hero.OnGUI", "Hero.OnTriggerEnter:Wall", "Hero.OnTriggerExit:Wall", "Hero.Start", "Hero.Update",
            "LoadingScene.Start:Loading:Loading", "LoadingScene.Update:Loading:Loading",
            "MainSceneMgr.Awake:Main:Main", "MainSceneMgr.OnDestroy:Main:Main", "MainSceneMgr.Start:Main:Main", "MainSceneMgr.Update:Main:Main",
            "click:Button:a", "click:Button:cd", "click:Icon:fg", "found:Enemy",
        };
        // The expected names are sorted ordinally to line up with Log's table.sort over these
        // ASCII strings. Uppercase names therefore come before "click" and "found".
        Array.Sort(expected, StringComparer.Ordinal);
        Assert.Equal(string.Join(";", expected), Lua("Log()"));
    }

    [Fact]
    public void InstantiatedBehaviourCallsTableWithoutCloneSuffix()
    {
        LuaScriptMgr lua = StartLua();
        // The prefab sits in Resources, which Data has already created. The clone is named
        // "Hero(Clone)", yet the assertions expect the functions of the Hero table to run.
        Application.dataPath = Data("Resources/Hero.prefab|.: LuaBehaviour");
        lua.DoString("Hero = {Awake = rec('Awake'), Start = rec('Start'), Update = rec('Update')} hero = LuaReg.CreatePrefab('Hero')");
        TestHost.Frames(1);
        Assert.Equal("Hero(Clone)", ((GameObject)Lua("hero")).name);
        Assert.Equal("Awake;Start;Update", Lua("Log()"));
    }

    [Fact]
    public void LuaComponentWithoutLuaNameCallsNothing()
    {
        LuaScriptMgr lua = StartLua();
        // With no luaName the function names would be ".Awake" ..., which find these globals.
        lua.DoString("for _, e in ipairs({'Awake', 'Start', 'OnTriggerEnter2D', 'OnTriggerExit2D', 'OnDestroy'}) do _G[e] = rec(e) end");
        GameObject go = new GameObject("Enemy");
        go.AddComponent<LuaComponent>();
        TestHost.Frames(1);
        // A 2D collider is sent through both trigger messages, so every hook, not only Awake and
        // OnDestroy, is given a chance to fire.
        BoxCollider2D other = new GameObject("Rock").AddComponent<BoxCollider2D>();
        go.SendMessage("OnTriggerEnter2D", other);
        go.SendMessage("OnTriggerExit2D", other);
        UnityEngine.Object.Destroy(go);
        TestHost.Frames(1);
        // The log stays empty even though globals named like the hooks exist: a component without
        // a name reaches none of them.
        Assert.Equal(string.Empty, Lua("Log()"));
    }

    [Fact]
    public void AudioPlaysFromLua()
    {
        LuaScriptMgr lua = StartLua();
        // The three clips are empty files; the comment further down treats each as lasting 1 s.
        Application.dataPath = Data("Resources/Musics/bgm.ogg", "Resources/Musics/hit.wav", "Resources/Musics/click.wav");
        AudioSource music = GameObject.Find("AudioSource").GetComponent<AudioSource>();
        // Pausing right after playing leaves the clip loaded and looping but not playing.
        lua.DoString("AudioHelper.SourceReset() AudioHelper.PlaySimpleClip('Musics/bgm') AudioHelper.PauseSimleClip()");
        Assert.Equal("bgm", music.clip.name);
        Assert.True(music.loop);
        Assert.False(music.isPlaying);
        lua.DoString(@"AudioHelper.ContinueSimleClip()
AudioHelper.PlayEffectClip('Musics/hit', 0)
AudioHelper.PlayUIClip('Musics/click', 0.5)
AudioHelper.PlaydeleteClip('Musics/hit', 0.3)");
        Assert.True(music.isPlaying);
        // Both effect sounds are shown in the caches. The delayed "hit" is also a separate object
        // named Musics/hit, which is checked next.
        Assert.Equal("click:1 hit:1", Sounds());
        Assert.True(GameObject.Find("Musics/hit").GetComponent<AudioSource>().isPlaying);

        // Clips last 1 s: the timer hides each sound once it ends, the UI one 0.5 s later.
        Run(0.4f);
        // After 8 frames (0.4 s), the object from the 0.3 s delayed play is gone.
        Assert.Null(GameObject.Find("Musics/hit"));
        Run(0.8f);
        // By 1.2 s the 1 s hit clip has ended and is hidden. The click clip was started with 0.5,
        // so it is still shown.
        Assert.Equal("click:1 hit:0", Sounds());
        Run(0.5f);
        // By 1.7 s the click clip is hidden too, while the looping music keeps playing.
        Assert.Equal("click:0 hit:0", Sounds());
        Assert.True(music.isPlaying);

        lua.DoString("AudioHelper.SourceReset()");
        // One 0.05 s frame after SourceReset, the music has stopped and no cache holds a sound.
        Run(0.05f);
        Assert.False(music.isPlaying);
        Assert.Equal(string.Empty, Sounds());
    }
}
