/*
 * Builds the login screen and starts login, either from the account field or through a platform
 * SDK. On the first Start it creates the LoginUI prefab under the UI root and fills the account
 * field from PlayerPrefs or a generated name. On SDK platforms it also attaches the SDK component
 * once and runs the operation in GameDefine.OperateValue. The register button either opens a
 * login-server connection and sends an account message, or hands off to the SDK. Static fields let
 * other code call ShowWait and HidenWait, and OnDestroy clears them so the next instance rebuilds.
 */
using UnityEngine;
using System;

public class LoginViewMgr : MonoBehaviour
{
    /// <summary>
    /// Static, so only the first instance whose Start runs builds the UI; OnDestroy resets it to
    /// false so a later instance builds again.
    /// </summary>
    public static bool isInit = false;

    //function static data
    GameObject LoginPrefab;
    /// <summary>
    /// The waiting icon, mask and register button are static so the static ShowWait and HidenWait
    /// can reach them without an instance; InitLoginUI assigns them.
    /// </summary>
    static GameObject waitingIcon = null;
    static GameObject waitingMask;
    UIInput accInput;
    UIInput passwdInput;
    static UIButton registerBtn;
    /// <summary>
    /// Set only when null, so each SDK component is added to the UI root at most once. OnDestroy
    /// leaves it set, and the calls below fetch the SDK again with GetComponent rather than through
    /// this field.
    /// </summary>
    public static MonoBehaviour SdkObj;
    private void Start()
    {
        if (!LoginViewMgr.isInit)
        {
            InitLoginUI();
            isInit = true;
            if (GameDefine.PlatformValue == Platform.Haima)
            {
                // On SDK platforms the typed-account field is hidden and login goes through the
                // SDK calls below; FindChild must find the child or the next line throws.
                Transform accountTrans = LoginPrefab.transform.FindChild("zhanghao");
                accountTrans.gameObject.SetActive(false);

                if (LoginViewMgr.SdkObj == null)
                {
                    LoginViewMgr.SdkObj = LuaReg.FindUIRoot().AddComponent<HMSdk>();
                }



                //加载海马登录
                if (GameDefine.OperateValue == PlatformOperate.ReConnect)
                {
                    LuaReg.FindUIRoot().GetComponent<HMSdk>().ReConnect();
                }
                else if (GameDefine.OperateValue == PlatformOperate.Login)
                {
                    LuaReg.FindUIRoot().GetComponent<HMSdk>().Login();
                }
                else if (GameDefine.OperateValue == PlatformOperate.SwitchAccount)
                {
                    LuaReg.FindUIRoot().GetComponent<HMSdk>().SwitchAccount();
                }
                else if (GameDefine.OperateValue == PlatformOperate.LogOut)
                {
                    LuaReg.FindUIRoot().GetComponent<HMSdk>().Logout();
                }
            }
            else if (GameDefine.PlatformValue == Platform.Joy)
            {
                Transform accountTrans = LoginPrefab.transform.FindChild("zhanghao");
                accountTrans.gameObject.SetActive(false);

                if (LoginViewMgr.SdkObj == null)
                {
                    LoginViewMgr.SdkObj = LuaReg.FindUIRoot().AddComponent<JoySdk>();
                }
                //加载安趣登录
                if (GameDefine.OperateValue == PlatformOperate.ReConnect)
                {
                    LuaReg.FindUIRoot().GetComponent<JoySdk>().ReConnect();
                }
                else if (GameDefine.OperateValue == PlatformOperate.Login)
                {
                    LuaReg.FindUIRoot().GetComponent<JoySdk>().Login();
                }
                else if (GameDefine.OperateValue == PlatformOperate.SwitchAccount)
                {
                    LuaReg.FindUIRoot().GetComponent<JoySdk>().SwitchAccount();
                }
                else if (GameDefine.OperateValue == PlatformOperate.LogOut)
                {
                    LuaReg.FindUIRoot().GetComponent<JoySdk>().Logout();
                }
            }
            else if (GameDefine.PlatformValue == Platform.Mi)
            {
                Transform accountTrans = LoginPrefab.transform.FindChild("zhanghao");
                accountTrans.gameObject.SetActive(false);

                if (LoginViewMgr.SdkObj == null)
                {
                    LoginViewMgr.SdkObj = LuaReg.FindUIRoot().AddComponent<MISdk>();
                }
                if (GameDefine.OperateValue == PlatformOperate.ReConnect)
                {
                    LuaReg.FindUIRoot().GetComponent<MISdk>().ReConnect();
                }
                else if (GameDefine.OperateValue == PlatformOperate.Login)
                {
                    LuaReg.FindUIRoot().GetComponent<MISdk>().Login();
                }
                else if (GameDefine.OperateValue == PlatformOperate.SwitchAccount)
                {
                    LuaReg.FindUIRoot().GetComponent<MISdk>().Logout();
                }
                else if (GameDefine.OperateValue == PlatformOperate.LogOut)
                {
                    LuaReg.FindUIRoot().GetComponent<MISdk>().Logout();
                }
            }
            else if (GameDefine.PlatformValue == Platform.Official && LoginViewMgr.SdkObj == null)
            {
                LoginViewMgr.SdkObj = LuaReg.FindUIRoot().AddComponent<VelreVikSdk>();
            }
        }
    }

    /// <summary>
    /// Runs only while LoginPrefab is null, so calling it twice on one instance does nothing.
    /// </summary>
    private void InitLoginUI()
    {
        if (LoginPrefab == null)
        {
            // Any earlier LoginUI under the UI root is destroyed first. Unity's Destroy takes
            // effect at the end of the frame, so the old object briefly sits beside the new copy.
            Transform LoginTransform = LuaReg.FindUIRoot().transform.Find("LoginUI");
            if (LoginTransform != null)
            {
                GameObject.Destroy(LoginTransform.gameObject);
            }

            LoginPrefab = LuaReg.InstantiatePrefab(LuaReg.LoadPrefab("UI/Login/LoginUI"));
            // Renaming drops Unity's "(Clone)" suffix so that a later Find("LoginUI") finds this
            // object.
            LoginPrefab.name = "LoginUI";
            Utils.UIHelper.AddChild(LuaReg.FindUIRoot().gameObject, LoginPrefab.gameObject);

            registerBtn = LuaReg.GetComponent_Button(LoginPrefab, "yijianzhuce");
            accInput = LuaReg.GetComponent_Input(LoginPrefab, "zhanghao");
            passwdInput = LuaReg.GetComponent_Input(LoginPrefab, "mima");

            // The prefab must contain both children, because FindChild returns null for a missing
            // child and .gameObject would then throw.
            waitingIcon = LoginPrefab.transform.FindChild("waitingIcon").gameObject;
            waitingMask = LoginPrefab.transform.FindChild("waitingMask").gameObject;

            // PlayerPrefs.GetString returns an empty string for a missing key, so a first run
            // falls through to a generated account name.
            string acc = PlayerPrefs.GetString("UserAccount");
            if (acc == string.Empty)
            {
                acc = GetRandAccount();
            }

            accInput.value = acc;

            // Assigning onClick replaces any earlier click handler on this button.
            UIEventListener.Get(registerBtn.gameObject).onClick = OnRegisterClick;
        }
    }

    string GetRandAccount()
    {
        // Counts whole seconds since 1970-1-1 and writes them in uppercase hex, then appends a
        // random number in hex. For example, sec 1700000000 gives "6553F100"; Random.Range(10, 99)
        // on ints yields 10 to 98, so 42 adds "2A" for "6553F1002A". Values 10 to 15 add only one
        // hex digit.
        int sec = (int)Math.Floor(DateTime.UtcNow.Subtract(DateTime.Parse("1970-1-1")).TotalMilliseconds / 1000);
        int rand = UnityEngine.Random.Range(10, 99);

        return sec.ToString("X") + rand.ToString("X");
    }

    private void OnRegisterClick(GameObject go)
    {
        // The Official path closes the Lua-side connection before opening a fresh one to the login
        // server's address and port.
        if (GameDefine.PlatformValue == Platform.Official)
        {
            LuaReg.LuaNetClose();

            bool connectRet = Net.NetMgr.Instance.NetConnect(GameDefine.LoginIP, (short)GameDefine.LoginPort);
            if (connectRet)
            {
                // The button is locked before sending, so repeated clicks cannot send a second
                // login while waiting.
                ShowWait();

                Net.MsgPack msg = new Net.MsgPack(Net.MSGID.MSG_CL2LN_LOGINACCOUNT);
                // The push order is the message layout: platform byte, server version, device
                // string, MAC, UDID, then the account. The receiver reads fields by position.
                msg.PushInt8((int)GameDefine.PlatformValue);
                msg.PushString(GameDefine.ServerVersion);
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("android.os.Build");
                    //设备特征信息
                    string product = jc.GetStatic<string>("PRODUCT");
                    string product_model = jc.GetStatic<string>("MODEL");
                    jc.Dispose();
                    string processorType = UnityEngine.SystemInfo.processorType;
                    int count = UnityEngine.SystemInfo.processorCount;
                    int processorFrequency = UnityEngine.SystemInfo.processorFrequency;
                    string graphicsDeviceName = UnityEngine.SystemInfo.graphicsDeviceName;
                    string udid = SdkInterface.getUdid();
                    string mac = SdkInterface.getMac();
                    // Joins six device values with '#', for example
                    // "product#model#cpu#8#2000#gpu", where 8 is the core count and 2000 the
                    // frequency.
                    msg.PushString(string.Format("{0}#{1}#{2}#{3}#{4}#{5}",product, product_model, processorType, count, processorFrequency, graphicsDeviceName));
                    msg.PushString(mac);
                    msg.PushString(udid);
                }
                else
                {
                    // Off Android, three empty strings keep the same field count, so the account
                    // string stays in the same position.
                    msg.PushString(string.Empty);
                    msg.PushString(string.Empty);
                    msg.PushString(string.Empty);
                }
                msg.PushString(accInput.value);
                Net.NetMgr.Instance.NetSendMsg(msg);
            }
            else
            {
                //连接失败
                LuaHelp.CallMethod("CommonCtl", "ShowErrorTxt", 0, "登录服务器连接失败");
                // After a failed connect, HidenWait re-enables the button so the player can retry.
                HidenWait();
            }
        }
        else if (GameDefine.PlatformValue == Platform.Haima)
        {
            // When the SDK reports a login, a click only reconnects if OperateValue is ReConnect
            // and otherwise does nothing; without a login it starts the SDK login.
            if (LuaReg.FindUIRoot().GetComponent<HMSdk>().IsLogin())
            {
                if (GameDefine.OperateValue == PlatformOperate.ReConnect)
                {
                    LuaReg.FindUIRoot().GetComponent<HMSdk>().ReConnect();
                }
            }
            else
            {
                LuaReg.FindUIRoot().GetComponent<HMSdk>().Login();
            }
        }
        else if (GameDefine.PlatformValue == Platform.Joy)
        {
            if (LuaReg.FindUIRoot().GetComponent<JoySdk>().IsLogin())
            {
                if (GameDefine.OperateValue == PlatformOperate.ReConnect)
                {
                    LuaReg.FindUIRoot().GetComponent<JoySdk>().ReConnect();
                }
            }
            else
            {
                LuaReg.FindUIRoot().GetComponent<JoySdk>().Login();
            }
        }
        else if (GameDefine.PlatformValue == Platform.Mi)
        {
            if (LuaReg.FindUIRoot().GetComponent<MISdk>().IsLogin())
            {
                if (GameDefine.OperateValue == PlatformOperate.ReConnect)
                {
                    LuaReg.FindUIRoot().GetComponent<MISdk>().ReConnect();
                }
            }
            else
            {
                LuaReg.FindUIRoot().GetComponent<MISdk>().Login();
            }
        }
    }

    //连接服务器 ，发送消息 ，显示菊花
    public static void ShowWait()
    {
        if (registerBtn != null)
        {
            registerBtn.isEnabled = false;
            waitingIcon.SetActive(true);
            waitingMask.SetActive(true);
        }
    }

    public static void HidenWait()
    {
        if (registerBtn != null)
        {
            registerBtn.isEnabled = true;
            waitingIcon.SetActive(false);
            waitingMask.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the waiting state only once the UI has been built, since before that the static
    /// references are unset.
    /// </summary>
    private void OnShow()//显示此对象时
    {
        if (isInit)
        {
            HidenWait();
        }
    }

    /// <summary>
    /// Destroys the prefab and nulls the static references, so ShowWait and HidenWait become no-ops
    /// and the next Start rebuilds. SdkObj stays set, so the SDK component remains on the UI root.
    /// </summary>
    private void OnDestroy()
    {
        if (LoginPrefab != null)
        {
            GameObject.Destroy(LoginPrefab);
            LoginPrefab = null;
        }

        //other var
        LoginPrefab = null;
        accInput = null;
        passwdInput = null;
        registerBtn = null;
        waitingIcon = null;
        isInit = false;
    }
}
