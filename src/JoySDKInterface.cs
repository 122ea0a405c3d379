/*
 * Defines the abstract contract that a channel SDK wrapper implements: login, logout, account
 * switching, payment, extra game data and exit, with capability checks for the optional ones.
 * Results come back through three public delegates, which callers assign before use. Instance
 * lazily creates one SDKInterfaceAndroid on first access and returns that same object on every
 * later access.
 */
using UnityEngine;

public abstract class JoySDKInterface {
	//渠道登陆成功，允许用户按照向导登陆服务器。

	//渠道注销成功，需退回登陆界面
	public delegate void LogoutHandler();

    public delegate void LoginSucHandler(JoyLoginResult data);
	public LoginSucHandler OnLoginSuc;
	public LogoutHandler OnLogout;
    public delegate void OnResultHandler(int code, string msg);
	/// <summary>
	/// Receives a result code and a message; callers compare the code against known constants.
	/// </summary>
	public OnResultHandler OnResult;

	//成功初始化。一般在初始化结束回调后调用
	public abstract void Init();
	//让用户选择登陆方式
	public abstract void Login();
	//自定义登陆接口
	public abstract void LoginCustom(string customData);
	//调用渠道的切换帐号接口。渠道只负责登陆，渠道成功切换帐号后返回OnLoginSuc，由用户端自行按流程登陆游戏服务器
	//返回值；可能由于渠道不支持该接口，切换失败
	public abstract bool SwitchLogin();
	//调用渠道的注销接口，注销完成后会回调OnLogout
	//返回值：可能由于渠道不支持该功能注销失败
	public abstract bool Logout();
	//启动渠道的用户中心 渠道可能不支持
	public abstract bool ShowAccountCenter();


	//向渠道提交额外游戏数据 创建角色，进入游戏，等级提升，退出游戏
	public abstract void SubmitGameData(JoyExtraGameData data);
	//返回true表示渠道SDK会处理退出游戏流程，如360，部分平台渠道(如360)可能会托管游戏退出渠道时需要用户传一个回调 遇到这种情况返回true
    public abstract bool SDKExit();
	//渠道支付
	public abstract void Pay(JoyPayParams data);

	public abstract bool IsSupportExit();
	public abstract bool IsSupportAccountCenter();
	public abstract bool IsSupportLogout();
	public abstract bool isSupportSwitchLogin();
    public abstract bool isSupportSubmitExtraData();
    public abstract int getCurrChannel(); 

    /// <summary>
    /// 单例模式
    /// </summary>
    private static JoySDKInterface _instance;
    public static JoySDKInterface Instance
    {
        get
        {
            // The first access creates the Android implementation; later calls return the same
            // object.
            if (_instance == null)
            {
                _instance = new SDKInterfaceAndroid();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Modifies and returns the same instance passed in, setting a fixed orderID and extension
    /// text.
    /// </summary>
    public JoyPayParams reqOrder(JoyPayParams data)
    {
        data.orderID = "2016062014309898";
        data.extension = "{'notifyUrl': 'notifyUrl for demo'}";
        return data;
    }
}
