/*
 * Runs client start-up frame by frame and checks the app log, the Login scene, the finished
 * resource step, live Lua and shutdown. The second test feeds arguments to CmdHelper and restores
 * the statics it changes.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void GameAppStartsLuaAndLoadsLogin()
    {
        TestHost.Reset();
        TestHost.Scene();
        GameObject app = new GameObject("GameApp");
        app.AddComponent<GameApp>();
        // Three frames cover Awake, the version read and the Login scene load that the asserts
        // below check.
        TestHost.Frames(3);

        string log = File.ReadAllText(LuaHelp.AppLogPath());
        Assert.Contains("GameApp Awake2", log);
        Assert.Contains("ReadCurVerion cur_version:" + File.ReadAllText(Path.Combine(TestHost.SrcPath, "client_version.txt")), log);
        Assert.Equal("Login", SceneManager.activeScene);
        Assert.Equal(RES_STEP.RES_STEP_COMPLETE, PackRes.loadStep);
        Assert.True(GameApp.IsInitOk);
        // gamemgr.lua is running: its functions answer.
        LuaMgr.Instance.GetLua().DoString("function gamemgr.Echo(a, b) return a + b end");
        Assert.Equal(5.0, LuaHelp.CallMethod("gamemgr", "Echo", 2, 3)[0]);
        // The kept objects survive the scene load.
        Assert.NotNull(GameObject.Find("GameApp"));
        Assert.NotNull(Camera.main);

        System.Net.Sockets.TcpListener listener = TestHost.Listen();
        // An open connection gives Quit something to close and log.
        Assert.True(Net.NetMgr.Instance.NetConnect("127.0.0.1", (short)TestHost.PortOf(listener)));
        // Quit clears IsInitOk and closes the net, which writes "Net Close" to the same app log.
        Engine.Quit();
        Assert.False(GameApp.IsInitOk);
        Assert.Contains("Net Close", File.ReadAllText(LuaHelp.AppLogPath()));
        listener.Stop();
    }

    [Fact]
    public void CmdHelperSetsGameDefineFields()
    {
        // These statics outlive the test, so they are saved here and put back in finally.
        string ip = GameDefine.LoginIP;
        int port = GameDefine.LoginPort;
        bool hotfix = GameDefine.DebugHotFix;
        Platform platform = GameDefine.PlatformValue;
        try
        {
            // -Unknown takes no value and does not swallow -LoginPort. The values become an int, a
            // bool and a Platform enum member.
            CmdHelper.Apply(new string[] { "host", "-LoginIP", "127.0.0.2", "-Unknown", "-LoginPort", "9100", "-DebugHotFix", "false", "-PlatformValue", "Mi" });
            Assert.Equal("127.0.0.2", GameDefine.LoginIP);
            Assert.Equal(9100, GameDefine.LoginPort);
            Assert.False(GameDefine.DebugHotFix);
            Assert.Equal(Platform.Mi, GameDefine.PlatformValue);
        }
        finally
        {
            GameDefine.LoginIP = ip;
            GameDefine.LoginPort = port;
            GameDefine.DebugHotFix = hotfix;
            GameDefine.PlatformValue = platform;
        }
    }
}
