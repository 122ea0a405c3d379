/*
 * Bridges the game to an Android login and payment plugin class through static JNI calls, and
 * receives its results as single strings on the private on* handlers. Awake creates the Java class
 * handle, initialises it with this GameObject's name and registers three cancel listeners, and
 * OnDestroy removes the same three. Results arrive as fields joined by the "$|." separator, and
 * SplitWithString breaks them into a positional list. A successful login opens a connection to the
 * login server and sends an account-login message built from the SDK session and device details.
 * The last login result is kept so LoginGameServer can resend it, and message holds the latest
 * status text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HMSdk : MonoBehaviour
{

    /// <summary>
    /// Handle to the Java plugin class that every SDK call goes through, so it is null until Awake
    /// has run.
    /// </summary>
    public AndroidJavaClass jc;


    /// <summary>
    /// Status text that each handler overwrites; nothing in this class reads it back.
    /// </summary>
    private string message = "欢迎使用海马支付sdk";
    /// <summary>
    /// Set by Order and reused by CheckOrder, so CheckOrder queries the most recent order, or an
    /// empty number before any Order call.
    /// </summary>
    private string orderNo = string.Empty;
    /// <summary>
    /// Raw result string of the last successful login, replayed by LoginGameServer.
    /// </summary>
    private string loginCallBack = string.Empty;
    void Awake()
    {
        // Turns on Unity's verbose JNI logging for AndroidJavaClass and AndroidJavaObject calls.
        AndroidJNIHelper.debug = true;
        //初始化unity类
        jc = new AndroidJavaClass("com.haima.plugin.unity3d.HMPay");

        // The plugin is given this object's name so its callbacks can find it; initialisation runs
        // before the listener registrations below, which pass the same name.
        jc.CallStatic("initUnity", transform.gameObject.name, false, 3);
        jc.CallStatic("registerLoginCancelListener", transform.gameObject.name);
        jc.CallStatic("registerPayCancelListener", transform.gameObject.name);
        jc.CallStatic("registerRegistCancelListener", transform.gameObject.name);
    }

    #region sdk基本方法提供方法
    /// <summary>
    /// 登陆
    /// </summary>
    public void Login()
    {
        jc.CallStatic("login", transform.gameObject.name);//登录
    }


    // 获取用户名
    public string GetUserName()
    {
        // An empty string from the plugin is mapped to null, so callers test for null; any other
        // text is returned unchanged.
        string userJson = jc.CallStatic<string>("getUserInfo");
        if (userJson.Equals(string.Empty))
        {
            return null;
        }
        return userJson;
    }

    //判断是否已经登陆
    public bool IsLogin()
    {
        return jc.CallStatic<bool>("isLogined");
    }

    /// <summary>
    /// Reconnecting is done by logging out, and the logout callback onLogOut then restarts the
    /// login flow.
    /// </summary>
    public void ReConnect()
    {
        Logout();
    }
    //注销
    public void Logout()
    {
        // The boolean the plugin returns is discarded; the outcome is reported later through
        // onLogOut.
        jc.CallStatic<bool>("logOut");
    }

    //切换账户
    public void SwitchAccount()
    {
        jc.CallStatic("switchAccount");
    }

    //启动用户中心
    public void StartUserCenter()
    {
        jc.CallStatic<bool>("startUserCenter");
    }
    //查询充值订单状态
    public void CheckOrder()
    {
        // Queries the number stored by the last Order call.
        jc.CallStatic("checkOrder", transform.gameObject.name, orderNo);
    }
    /// <summary>
    /// 支付接口
    /// </summary>
    public void Order()
    {
        // The order number concatenates year, month, day, hour, minute and second with no zero
        // padding, so month 6 adds "6" and month 11 adds "11", and the length of the number
        // varies.
        orderNo =DateTime. Now.Year.ToString()+ 
            DateTime.Now.Month.ToString () +
                DateTime.Now.Day.ToString ()+
                DateTime.Now.Hour.ToString() +
                DateTime.Now.Minute.ToString ()+ 
                DateTime.Now.Second .ToString();
        jc.CallStatic("pay", transform.gameObject.name, orderNo, "铜锣烧", "unity游戏",0.01f,"我得参数");//充值接口
    }
    /// <summary>
    /// SDK日志是否可用，
    /// 可能会打印一些游戏信息(根据SDK配置可能含有敏感信息)，
    /// 请在发布游戏的时候，请关闭日志(设置为false).
    /// </summary>
    /// <param name="value">If set to <c>true</c> value.</param>
    public void SetLogEnabled(bool value)
    {
        jc.CallStatic("setLogEnable", value);
    }

    public void CheckUpdate()
    {
        jc.CallStatic("checkUpdate", transform.gameObject.name, true,3);
    }
    #endregion

    /// <summary>
    /// Resends the login message from the stored result without a new SDK login; loginCallBack must
    /// already hold at least three fields, or the indexing in onLoginSuccess throws.
    /// </summary>
    public void LoginGameServer()
    {
        onLoginSuccess(loginCallBack);
    }
    #region SDK回调函数

    /**
	 * 登录成功
	 * @params：session、sdkUserID、sdkUserName
	 */
    void onLoginSuccess(string result)
    {
        // Stored before any parsing or networking, so LoginGameServer can retry even if this
        // attempt fails.
        loginCallBack = result;

        // Expects at least three fields in the form session$|.userID$|.userName; with fewer, the
        // indexing below throws ArgumentOutOfRangeException.
        List<string> strCList = SplitWithString(result, "$|.");
        string session = strCList[0];
        string sdkUserID = strCList[1];
        string sdkUserName = strCList[2];

        // Closes the existing game connection before opening the one to the login server.
        LuaReg.LuaNetClose();
        bool connectRet = Net.NetMgr.Instance.NetConnect(GameDefine.LoginIP, (short)GameDefine.LoginPort);
        if (connectRet)
        {
            // The wait indicator is shown only after the connection succeeds; the failure branch
            // hides it instead.
            LoginViewMgr.ShowWait();
            // Reads Build.PRODUCT and Build.MODEL from the Android OS.
            AndroidJavaClass c = new AndroidJavaClass("android.os.Build");
            string product = c.GetStatic<string>("PRODUCT");
            string model = c.GetStatic<string>("MODEL");

            string cpuType = SystemInfo.processorType;
            int numCores = SystemInfo.processorCount;
            int frequency = SystemInfo.processorFrequency;
            string graphics = SystemInfo.graphicsDeviceName;

            string deviceId = SdkInterface.getUdid();
            string macAddr = SdkInterface.getMac();

            // Fields are pushed in this fixed order: platform value as 8 bits, server version,
            // device summary, MAC, device id, SDK user id, session, user name. The summary joins
            // six values with '#', for example product#model#cpu#8#2000#gpu.
            Net.MsgPack pack = new Net.MsgPack(Net.MSGID.MSG_CL2LN_LOGINACCOUNT);
            pack.PushInt8(GameDefine.PlatformValue.GetHashCode());
            pack.PushString(GameDefine.ServerVersion);
            pack.PushString(string.Format("{0}#{1}#{2}#{3}#{4}#{5}", product, model, cpuType, numCores, frequency, graphics));
            pack.PushString(macAddr);
            pack.PushString(deviceId);
            pack.PushString(sdkUserID);
            pack.PushString(session);
            pack.PushString(sdkUserName);
            Net.NetMgr.Instance.NetSendMsg(pack);
        }
        else
        {
            LuaHelp.CallMethod("CommonCtl", "ShowErrorTxt", 0, "登录服务器连接失败");
            LoginViewMgr.HidenWait();
        }
    }

    /**
	 * 登录失败
	 * @params：error errorMsg
	 */
    void onLoginFailed(string result)
    {
        // Needs two fields, the error code and the message.
        List<string> strCList = SplitWithString(result, "$|.");

        string error = strCList[0];
        string errorMsg = strCList[1];
        message = "登录失败，error：" + error + ",errorMsg：" + errorMsg;
        LoginViewMgr.HidenWait();
    }

    /**
	 * 注销成功
	 * @params：errorMsg
	 */
    void onLogOut(string errMsg)
    {
        message = "注销成功";
        // Marks the next platform operation as a login before either branch runs.
        GameDefine.OperateValue = PlatformOperate.Login;
        // If the login view was never initialised, the whole game is reset instead of reopening
        // the SDK login.
        if (!LoginViewMgr.isInit)
        {
            LuaReg.ResetGame();
            return;
        }
        Login();
    }

    /**
   * 支付成功
   * @params：cpPrivate、proName、proDesc、proPrice、proNum、error、errorMsg
   */
    void onPaySuccess(string result)
    {
        List<string> strCList = SplitWithString(result, "$|.");

        string cpPrivate = strCList[0];
        string proName = strCList[1];
        string proDesc = strCList[2];
        // float.Parse uses the current culture and throws FormatException when the fourth field is
        // not a number; the result needs at least five fields.
        float proPrice = float.Parse(strCList[3]);
        string proNum = strCList[4];
        message = "购买 " + proName + " 成功";
    }

    /**
     * 支付失败
     * @params：cpPrivate、proName、proDesc、proPrice、proNum、error、errorMsg
     */
    void onPayFailed(string result)
    {
        // Needs all seven fields; the error code and message are the sixth and seventh.
        List<string> strCList = SplitWithString(result, "$|.");

        string cpPrivate = strCList[0];
        string proName = strCList[1];
        string proDesc = strCList[2];
        float proPrice = float.Parse(strCList[3]);
        string proNum = strCList[4];
        string error = strCList[5];
        string errorMsg = strCList[6];
        message = "购买 " + proName + " 失败！errorCode：" + error + ",errorMsg：" + errorMsg;
    }

    /**
     * 查询订单状态成功
     * @params：cpPrivate、proPrice、status
     */
    void onCheckOrderSuccess(string result)
    {
        // Needs three fields: private data, price and status.
        List<string> strCList = SplitWithString(result, "$|.");

        string cpPrivate = strCList[0];
        string proPrice = strCList[1];
        string status = strCList[2];
        message = "查询 " + cpPrivate + " 成功！金额：" + proPrice + ",状态：" + status;
    }

    /**
     * 查询订单状态失败
     * @params：cpPrivate、error、errorMsg
     */
    void onCheckOrderFailed(string result)
    {
        // Needs three fields: private data, error code and message.
        List<string> strCList = SplitWithString(result, "$|.");

        string cpPrivate = strCList[0];
        string error = strCList[1];
        string errorMsg = strCList[2];
        message = "查询 " + cpPrivate + " 失败！errorCode：" + error + ",errorMsg：" + errorMsg;
    }

    /**
	 * 检查更新成功
	 * @params ：isNeedUpdate;forceUpdate;isTestMode
	 */
    void onCheckUpdateSuccess(string result)
    {
        // The three flags are kept as text, not parsed to booleans.
        List<string> strCList = SplitWithString(result, "$|.");

        string isNeedUpdate = strCList[0];
        string forceUpdate = strCList[1];
        string isTestMode = strCList[2];
        message = "需要更新:" + isNeedUpdate + ",强制更新:" + forceUpdate + ",测试模式:" + isTestMode;
    }

    /**
     * 检查更新失败
     * @params：error、errorMsg
     */
    void onCheckUpdateFailed(string result)
    {
        List<string> strCList = SplitWithString(result, "$|.");

        string error = strCList[0];
        string errorMsg = strCList[1];
        message = "检查更新失败！errorCode：" + error + ",errorMsg：" + errorMsg;
    }

    /**
       * 登录取消
       * @params：error、errorMsg
       */
    void onLoginCancel(string result)
    {
        // Only records status; the error fields in result are not read.
        message = "login cancel";
    }

    /**
       * 注册取消
       * @params;error、errorMsg
       */
    void onRegistCancel(string result)
    {
        message = "regist cancel";
    }

    void onPayCancel()
    {
        message = "pay cancel";
    }
    #endregion
    /// <summary>
    /// Unregisters the three cancel listeners that Awake added.
    /// </summary>
    void OnDestroy()
    {
        jc.CallStatic("removeLoginCancelListener");
        jc.CallStatic("removePayCancelListener");
        jc.CallStatic("removeRegistCancelListener");
        message = "OnDestroy";
    }

    /// <summary>
    /// Splits on the whole separator string, not on its single characters, so "a$|.b$|.c" gives [a,
    /// b, c]. Text after the last separator is always added, so input with no separator gives one
    /// element, empty input gives [""], and a trailing separator gives a trailing empty element.
    /// sourceString must not be null, or IndexOf throws NullReferenceException.
    /// </summary>
    public List<string> SplitWithString(string sourceString, string splitString)
    {
        List<string> strList = new List<string>();
        string currentString = string.Empty;
        while (sourceString.IndexOf(splitString) > -1)
        {
            currentString = sourceString.Substring(0, sourceString.IndexOf(splitString));
            sourceString = sourceString.Substring(sourceString.IndexOf(splitString) + splitString.Length);
            strList.Add(currentString);
        }
        strList.Add(sourceString);
        return strList;
    }
}
