using UnityEngine;
using System;

/// <summary>
/// Bridges the Mi Android plugin to the game. As with HMSdk, the Java side is given this
/// GameObject's name and answers through the on* methods below.
/// </summary>
public class MISdk : MonoBehaviour
{
    public AndroidJavaClass jc;

    void Awake()
    {
        jc = new AndroidJavaClass("com.mi.plugin.unity3d.MiSdk");
        jc.CallStatic("initUnity", gameObject.name);
    }

    //登录
    public void Login()
    {
        jc.CallStatic("login", gameObject.name);
    }

    //注销，注销完成后回调onLogOut
    public void Logout()
    {
        jc.CallStatic("logout", gameObject.name);
    }

    public void ReConnect()
    {
        // Logging in again happens in onLogOut.
        Logout();
    }

    //判断是否已经登陆
    public bool IsLogin()
    {
        return jc.CallStatic<bool>("isLogined");
    }

    #region SDK回调函数
    /**
     * 登录成功
     * @params：uid、session (joined by "$|.")
     */
    void onLoginSuccess(string result)
    {
        // Every field goes to the server in order: the uid in the account place, then the rest.
        string[] fields = result.Split(new string[] { "$|." }, StringSplitOptions.None);

        LuaReg.LuaNetClose();
        bool connectRet = Net.NetMgr.Instance.NetConnect(GameDefine.LoginIP, (short)GameDefine.LoginPort);
        if (connectRet)
        {
            LoginViewMgr.ShowWait();
            AndroidJavaClass c = new AndroidJavaClass("android.os.Build");
            string product = c.GetStatic<string>("PRODUCT");
            string model = c.GetStatic<string>("MODEL");

            Net.MsgPack pack = new Net.MsgPack(Net.MSGID.MSG_CL2LN_LOGINACCOUNT);
            pack.PushInt8((int)GameDefine.PlatformValue);
            pack.PushString(GameDefine.ServerVersion);
            pack.PushString(string.Format("{0}#{1}#{2}#{3}#{4}#{5}", product, model, SystemInfo.processorType, SystemInfo.processorCount, SystemInfo.processorFrequency, SystemInfo.graphicsDeviceName));
            pack.PushString(SdkInterface.getMac());
            pack.PushString(SdkInterface.getUdid());
            foreach (string field in fields)
            {
                pack.PushString(field);
            }
            Net.NetMgr.Instance.NetSendMsg(pack);
        }
        else
        {
            LuaHelp.CallMethod("CommonCtl", "ShowErrorTxt", 0, "登录服务器连接失败");
            LoginViewMgr.HidenWait();
        }
    }

    //登录失败
    void onLoginFailed(string result)
    {
        LoginViewMgr.HidenWait();
    }

    //注销成功
    void onLogOut(string result)
    {
        GameDefine.OperateValue = PlatformOperate.Login;
        // Away from the login view the game goes back to it, and the login starts there.
        if (!LoginViewMgr.isInit)
        {
            LuaReg.ResetGame();
            return;
        }
        Login();
    }
    #endregion
}
