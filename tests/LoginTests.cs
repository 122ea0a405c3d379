using Net;
using UnityEngine;
using Xunit;

public class LoginTests
{
    // The Lua functions the client calls, redefined to record their arguments (a message: its id
    // and first string).
    const string Recorder = @"rec = {}
local function r(n) return function(...) local t = {n}
  for i = 1, select('#', ...) do t[#t + 1] = tostring((select(i, ...))) end
  rec[#rec + 1] = table.concat(t, ' ') end end
local recv = r('recv'); function gamemgr.lua_msg_recv(id, msg) recv(id, msg:GetString()) end
gamemgr.OnDisConnect = r('disc'); CommonCtl.ShowErrorTxt = r('err'); SceneMgr.SwitchScene = r('scene')
function Rec() local s = table.concat(rec, ';'); rec = {}; return s end";

    /// <summary>
    /// Starts the client as the host does (GameApp, Lua, Login scene) and records the Lua calls.
    /// </summary>
    internal static GameObject Boot(Platform platform)
    {
        TestHost.Reset();
        GameDefine.PlatformValue = platform;
        GameObject uiRoot = TestHost.Scene();
        new GameObject("GameApp").AddComponent<GameApp>();
        TestHost.Frames(1);
        LuaMgr.Instance.GetLua().DoString(Recorder);
        return uiRoot;
    }

    /// <summary>
    /// The Lua calls recorded since the last read, joined by ';'.
    /// </summary>
    internal static string Rec()
    {
        return (string)LuaHelp.CallGlobalFunc("Rec")[0];
    }

    /// <summary>
    /// The login scene's object holding LoginViewMgr; returns the LoginUI it builds.
    /// </summary>
    static GameObject LoginView()
    {
        new GameObject("LoginScene").AddComponent<LoginViewMgr>();
        TestHost.Frames(1);
        return LuaReg.FindUIRoot().transform.Find("LoginUI").gameObject;
    }

    static GameObject Child(GameObject ui, string name)
    {
        return ui.transform.FindChild(name).gameObject;
    }

    [Fact]
    public void OfficialLoginReachesServerAndFinishes()
    {
        Boot(Platform.Official);
        LoginServer server = new LoginServer();
        GameDefine.LoginPort = server.Start(0);
        PlayerPrefs.SetString("UserAccount", "player7");
        GameObject ui = LoginView();
        try
        {
            Assert.Equal("player7", Child(ui, "zhanghao").GetComponent<UIInput>().value);
            Child(ui, "yijianzhuce").SendMessage("OnClick");
            Assert.True(Child(ui, "waitingIcon").activeSelf);
            Assert.True(server.WaitForLogins(1, 3000));
            LoginRecord login = server.Logins[0];
            Assert.Equal((int)Platform.Official, login.Platform);
            Assert.Equal(new[] { GameDefine.ServerVersion, "", "", "", "player7" }, login.Fields);

            // GameApp.FixedUpdate handles the reply: Lua gets it, the login scene goes.
            TestHost.FramesUntil(() => GameObject.Find("LoginScene") == null);
            Assert.Equal("recv 20210 player7", Rec());
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void OfficialLoginMakesAccountAndRecoversFromFailures()
    {
        Boot(Platform.Official);
        LoginServer server = new LoginServer();
        GameDefine.LoginPort = server.Start(0);
        GameObject ui = LoginView();
        UIInput account = Child(ui, "zhanghao").GetComponent<UIInput>();
        GameObject wait = Child(ui, "waitingIcon");
        // No saved account: hex seconds since 1970 (UTC, to the second) then hex 10..98.
        Assert.Matches("^[0-9A-F]{9,10}$", account.value);
        Assert.InRange(System.Convert.ToInt64(account.value.Substring(0, 8), 16), System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2, System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());

        // An empty account gets LOGINFAIL, which hides the wait and keeps the login scene.
        account.value = string.Empty;
        Child(ui, "yijianzhuce").SendMessage("OnClick");
        Assert.True(wait.activeSelf);
        TestHost.FramesUntil(() => !wait.activeSelf);
        Assert.Equal("recv 20102 account is empty", Rec());
        Assert.NotNull(GameObject.Find("LoginScene"));

        // A refused connection shows the error and hides the wait.
        server.Stop();
        TestHost.Frames(2);
        Rec();
        LoginViewMgr.ShowWait();
        Child(ui, "yijianzhuce").SendMessage("OnClick");
        Assert.Equal("err 0 登录服务器连接失败", Rec());
        Assert.False(wait.activeSelf);
        Assert.True(Child(ui, "yijianzhuce").GetComponent<UIButton>().isEnabled);
    }

    [Fact]
    public void JoyLoginResultReachesServerWithToken()
    {
        Boot(Platform.Joy);
        LoginServer server = new LoginServer();
        GameDefine.LoginPort = server.Start(0);
        LoginView();
        TestHost.Frames(1); // JoySdk.Start hooks the SDK's delegates
        try
        {
            // The Java side answers through the "JoySDKCallback" object.
            JoySDKCallback.InitCallback().gameObject.SendMessage("OnLoginSuc", "{\"isSuc\":true,\"userID\":\"joy7\",\"token\":\"tok9\"}");
            Assert.True(server.WaitForLogins(1, 3000));
            LoginRecord login = server.Logins[0];
            Assert.Equal((int)Platform.Joy, login.Platform);
            Assert.Equal("joy7", login.Account);
            Assert.Equal(new[] { "0", "tok9" }, login.SdkFields);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void JoyRunsTheOperationOperateValueNamesAndReportsFailures()
    {
        Boot(Platform.Joy);
        foreach (PlatformOperate op in new[] { PlatformOperate.Login, PlatformOperate.LogOut })
        {
            GameDefine.OperateValue = op;
            GameObject ui = LoginView();
            // The stand-in channel cannot log out or switch: every operation but Login says so.
            Assert.Equal(op == PlatformOperate.Login ? "" : "err 0 当前平台不支持帐号注销", Rec());
            UnityEngine.Object.Destroy(GameObject.Find("LoginScene"));
            TestHost.Frames(1);
        }

        GameDefine.OperateValue = PlatformOperate.Login;
        GameObject view = LoginView();
        TestHost.Frames(1);
        LoginViewMgr.ShowWait();
        JoySDKCallback.InitCallback().gameObject.SendMessage("OnLoginSuc", "{\"isSuc\":false}");
        Assert.Equal("err 0 登录失败", Rec());
        Assert.False(Child(view, "waitingIcon").activeSelf);

        // Escape with no SDK exit flow quits the application.
        Input.keyUp = KeyCode.Escape;
        TestHost.Frames(1);
        Input.keyUp = KeyCode.None;
        Assert.True(Application.isQuitRequested);
    }

    [Fact]
    public void HaimaCallbacksLoginFailAndLogOut()
    {
        GameObject uiRoot = Boot(Platform.Haima);
        LoginServer server = new LoginServer();
        GameDefine.LoginPort = server.Start(0);
        GameObject ui = LoginView();
        GameObject wait = Child(ui, "waitingIcon");
        try
        {
            Assert.NotNull(uiRoot.GetComponent<HMSdk>());
            uiRoot.SendMessage("onLoginSuccess", "sess1$|.uid1$|.name1");
            Assert.True(wait.activeSelf);
            Assert.True(server.WaitForLogins(1, 3000));
            Assert.Equal((int)Platform.Haima, server.Logins[0].Platform);
            Assert.Equal("uid1", server.Logins[0].Account);
            Assert.Equal(new[] { "sess1", "name1" }, server.Logins[0].SdkFields);

            uiRoot.SendMessage("onLoginFailed", "1$|.cancelled");
            Assert.False(wait.activeSelf);
            // The update check's failure carries error and errorMsg.
            uiRoot.SendMessage("onCheckUpdateFailed", "2$|.no network");
            Assert.Contains("no network", (string)typeof(HMSdk).GetField("message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(uiRoot.GetComponent<HMSdk>()));

            // With the login view up, a logout signs in again; once it is gone, the game resets.
            GameDefine.OperateValue = PlatformOperate.SwitchAccount;
            uiRoot.SendMessage("onLogOut", "");
            Assert.Equal(PlatformOperate.Login, GameDefine.OperateValue);
            TestHost.FramesUntil(() => GameObject.Find("LoginScene") == null);
            Assert.Equal("recv 20210 uid1", Rec());
            uiRoot.SendMessage("onLogOut", "");
            Assert.Equal("scene LOAD_SCENE Login", Rec());
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AccountCallsSetOperateValueAndResetOnceAfterDelay()
    {
        Boot(Platform.Official);
        System.Net.Sockets.TcpListener listener = TestHost.Listen();
        Assert.True(NetMgr.Instance.NetConnect("127.0.0.1", (short)TestHost.PortOf(listener)));
        System.Net.Sockets.Socket peer = listener.AcceptSocket();
        peer.ReceiveTimeout = 3000;
        PackRes.loadStep = RES_STEP.RES_STEP_NONE;
        LuaReg.SwitchAccount();
        Assert.Equal(PlatformOperate.SwitchAccount, GameDefine.OperateValue);
        TestHost.Frames(5);
        Assert.Equal("", Rec());
        TestHost.Frames(2);
        Assert.Equal("scene LOAD_SCENE Login", Rec());
        Assert.Equal(RES_STEP.RES_STEP_COMPLETE, PackRes.loadStep);
        TestHost.Frames(3, 5f);
        Assert.Equal("", Rec());
        // The reset closed the connection.
        Assert.Equal(0, peer.Receive(new byte[1]));
        peer.Close();
        listener.Stop();
    }
}
