/*
 * Connects the game to a channel login SDK reached through the JoySDKInterface singleton. Start
 * installs the SDK callbacks, which route login, logout and result events to the private handlers.
 * A successful login opens the login-server connection and sends the account message with the SDK
 * user id, channel and token. The static isLogin flag tracks SDK login state and is cleared on
 * logout or switch. The last login result is kept so LoginGameServer can resend it, and the Escape
 * key lets the SDK take over exit when it chooses to.
 */
using UnityEngine;

public class JoySdk : MonoBehaviour
{
    /// <summary>
    /// Static, so every JoySdk instance reports the same state through IsLogin.
    /// </summary>
    private static bool isLogin = false;
    void Start()
    {

        // The callback plumbing is initialised before the delegates are assigned on the singleton.
        JoySDKCallback.InitCallback();

        JoySDKInterface.Instance.OnLoginSuc = (JoyLoginResult result) =>
        {
            onLoginSuccess(result);
        };
        JoySDKInterface.Instance.OnLogout = () =>
        {
            OnLogout();
        };
        JoySDKInterface.Instance.OnResult = (int code, string msg) =>
        {
            OnResult(code, msg);
        };
    }

    void Update()
    {
        // SDKExit returning true means the channel handles the exit flow; the app quits itself
        // only when it returns false.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!JoySDKInterface.Instance.SDKExit())
            {
                Application.Quit();
            }

        }
    }

    private JoyLoginResult loginCallBack;
    private string message;

    public void LoginGameServer()
    {
        onLoginSuccess(loginCallBack);
    }

    private void onLoginSuccess(JoyLoginResult result)
    {
        loginCallBack = result;

        Debug.LogError("ClickObject->OnLoginSuc");
        // A failed result is still stored above; this branch only shows an error and hides the
        // wait indicator.
        if (!result.isSuc)
        {
            LuaHelp.CallMethod("CommonCtl", "ShowErrorTxt", 0, "登录失败");
            LoginViewMgr.HidenWait();
            return;
        }

        if (result.isSwitchAccount)
        {
            message = "切换帐号成功:" + result.token;
        }
        else
        {
            message = "登录成功:" + result.token;
        }

        // Set before connecting, so IsLogin reports true even if the server connection below
        // fails.
        isLogin = true;


        LuaReg.LuaNetClose();
        bool connectRet = Net.NetMgr.Instance.NetConnect(GameDefine.LoginIP, (short)GameDefine.LoginPort);
        if (connectRet)
        {
            LoginViewMgr.ShowWait();
            AndroidJavaClass c = new AndroidJavaClass("android.os.Build");
            string product = c.GetStatic<string>("PRODUCT");
            string model = c.GetStatic<string>("MODEL");

            string cpuType = SystemInfo.processorType;
            int numCores = SystemInfo.processorCount;
            int frequency = SystemInfo.processorFrequency;
            string graphics = SystemInfo.graphicsDeviceName;

            string deviceId = SdkInterface.getUdid();
            string macAddr = SdkInterface.getMac();
            // Same layout as the other SDK's login message up to the device id; the last three
            // slots carry the user id, the channel number as text and the token.
            Net.MsgPack pack = new Net.MsgPack(Net.MSGID.MSG_CL2LN_LOGINACCOUNT);
            pack.PushInt8(GameDefine.PlatformValue.GetHashCode());
            pack.PushString(GameDefine.ServerVersion);
            pack.PushString(string.Format("{0}#{1}#{2}#{3}#{4}#{5}", product, model, cpuType, numCores, frequency, graphics));
            pack.PushString(macAddr);
            pack.PushString(deviceId);
            pack.PushString(result.userID);
            pack.PushString(JoySDKInterface.Instance.getCurrChannel().ToString());
            pack.PushString(result.token);
            Net.NetMgr.Instance.NetSendMsg(pack);
        }
        else
        {
            LuaHelp.CallMethod("CommonCtl", "ShowErrorTxt", 0, "登录服务器连接失败");
            LoginViewMgr.HidenWait();
        }
    }

    public void ReConnect()
    {
        Logout();
    }

    /// <summary>
    /// Called by the SDK after logout; it resets the game when the login view is not initialised
    /// and otherwise reopens the SDK login.
    /// </summary>
    private void OnLogout()
    {
        Debug.LogError("ClickObject->OnLogout");
        isLogin = false;
        GameDefine.OperateValue = PlatformOperate.Login;
        if (!LoginViewMgr.isInit)
        {
            LuaReg.ResetGame();
            return;
        }
        Login();
    }

    private void OnSwitchAccount(string result)
    {
        Debug.LogError("ClickObject->OnSwitchAccount->result");
        isLogin = false;
        Login();
    }

    private void OnSwitchAccount()
    {
        Debug.LogError("ClickObject->OnSwitchAccount");
        isLogin = false;
        Login();
    }

    private void OnResult(int code, string msg)
    {
        Debug.LogError("ClickObject->OnResult");
        // Only the submit-extra-data success code is handled; other codes are ignored.
        if (code == JoyCode.CODE_SUBMIT_EXTRA_DADA_SUCCESS)
        {
            message = "提交扩展参数成功";
        }
    }

    public void Login()
    {
        JoySDKInterface.Instance.Login();

    }

    public bool IsLogin()
    {
        return isLogin;
    }

    private void OnPayClick()
    {
        Debug.LogError("ClickObject->OnPayClick");
        JoyPayParams data = new JoyPayParams();
        data.productId = "1";
        data.productName = "元宝";
        data.productDesc = "购买100元宝，赠送20元宝";
        data.price = 100;//购买的价格，单位元，不可为0，否则支付失败
        data.buyNum = 1;
        data.coinNum = 300;//购买商品获得的虚拟货币
        data.serverId = "10";//当前游戏的服务器id
        data.serverName = "开天辟地";//当前游戏的服务器名称
        data.roleId = "joy_10001";
        data.roleName = "三千世界";
        data.roleLevel = 15;
        data.vip = "v15";
        // reqOrder fills orderID and extension on the same object before Pay sends it.
        data = JoySDKInterface.Instance.reqOrder(data); //生产订单
        JoySDKInterface.Instance.Pay(data);
    }
    public void Logout()
    {
        Debug.LogError("ClickObject->OnLogoutClick");
        // True means logout started and OnLogout will follow; false means the channel has no
        // logout, so the flag is cleared here and an error is shown.
        if (!JoySDKInterface.Instance.Logout())
        {
            isLogin = false;
            LuaHelp.CallMethod("CommonCtl", "ShowErrorTxt", 0, "当前平台不支持帐号注销");
        }
    }

    public void SwitchAccount()
    {
        Debug.LogError("ClickObject->OnSwitchClick");
        // Channels without account switching fall back to logout, which in turn leads to a fresh
        // login.
        if (!JoySDKInterface.Instance.SwitchLogin())
        {
            Logout();
        }
    }
    private void OnSubmitClick()
    {
        Debug.LogError("ClickObject->OnSubmitClick");

        JoyExtraGameData data = new JoyExtraGameData();
        data.dataType = JoyExtraGameData.TYPE_LEVEL_UP;
        data.roleID = "007";
        data.roleLevel = "35";
        data.roleName = "大张伟";
        data.serverID = 2;
        data.serverName = "君临天下";
        data.moneyNum = 899;    //第一次创建角色设为0

        JoySDKInterface.Instance.SubmitGameData(data);
    }

    /// <summary>
    /// Returns the SDK's answer on whether it handles the exit itself.
    /// </summary>
    public bool OnExitClick()
    {
        Debug.LogError("ClickObject->OnExitClick");
        return JoySDKInterface.Instance.SDKExit();
    }
}
