/*
 * Implements JoySDKInterface by passing every call straight to static methods of the Java class
 * com.joy.sdk.JoySDK. Init must run first, because it gives the Java side the callback object's
 * name, and all later answers come back through that object. The bool and int results are the Java
 * method's return values, read synchronously. Pay and SubmitGameData send their data objects as
 * JSON text made by LitJson.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// JoySDKInterface over the Joy SDK's Java class. Every call is a static call on that class; its
/// answers come back later through JoySDKCallback. Pay and SubmitGameData send their data as
/// JSON text.
/// </summary>
public class SDKInterfaceAndroid : JoySDKInterface
{
    /// <summary>
    /// Built once in the constructor, so it needs an Android runtime.
    /// </summary>
    private AndroidJavaClass jc;

    public SDKInterfaceAndroid()
    {
        jc = new AndroidJavaClass("com.joy.sdk.JoySDK");
    }

    //初始化，告诉Java层回调对象的名字
    public override void Init()
    {
        // The Java side sends its answers by SendMessage to the object with this name, which
        // JoySDKCallback.InitCallback creates before it calls Init.
        jc.CallStatic("init", JoySDKCallback.CALLBACK_NAME);
    }

    public override void Login()
    {
        jc.CallStatic("login");
    }

    public override void LoginCustom(string customData)
    {
        jc.CallStatic("loginCustom", customData);
    }

    public override bool SwitchLogin()
    {
        // Only the immediate Java return comes back here; the login result itself arrives later
        // through JoySDKCallback.
        return jc.CallStatic<bool>("switchLogin");
    }

    public override bool Logout()
    {
        return jc.CallStatic<bool>("logout");
    }

    public override bool ShowAccountCenter()
    {
        return jc.CallStatic<bool>("showAccountCenter");
    }

    public override void SubmitGameData(JoyExtraGameData data)
    {
        // Public fields of the data object become JSON keys under LitJson's mapping.
        jc.CallStatic("submitExtraData", JsonMapper.ToJson(data));
    }

    public override bool SDKExit()
    {
        return jc.CallStatic<bool>("exit");
    }

    public override void Pay(JoyPayParams data)
    {
        jc.CallStatic("pay", JsonMapper.ToJson(data));
    }

    public override bool IsSupportExit()
    {
        return jc.CallStatic<bool>("isSupportExit");
    }

    public override bool IsSupportAccountCenter()
    {
        return jc.CallStatic<bool>("isSupportAccountCenter");
    }

    public override bool IsSupportLogout()
    {
        return jc.CallStatic<bool>("isSupportLogout");
    }

    public override bool isSupportSwitchLogin()
    {
        return jc.CallStatic<bool>("isSupportSwitchLogin");
    }

    public override bool isSupportSubmitExtraData()
    {
        return jc.CallStatic<bool>("isSupportSubmitExtraData");
    }

    public override int getCurrChannel()
    {
        return jc.CallStatic<int>("getCurrChannel");
    }
}
