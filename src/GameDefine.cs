/************************************************************
	File:		GameDefine.cs
	Brief:		游戏中用到的 常量、宏定义
	Date:		2016/03/10
	Version:	v0.1 
************************************************************/

using System;

/// <summary>
/// The first member is 0 and the rest follow as 1, 2 and 3.
/// </summary>
public enum Server{
	YY = 0,
	UC,
	Download_Server,
	Login,
}

/// <summary>
/// The first three members have fixed values 0 to 2, and the others continue at 3, 4 and 5.
/// </summary>
public enum Platform{
	Joy = 0,
	Cn = 1,
	Tw = 2,
	Haima,
	Mi,
	Official,
}

/// <summary>
/// 登录界面要执行的平台操作; Login 在最前, 首次启动即登录。
/// </summary>
public enum PlatformOperate{
	Login = 0,
	ReConnect,
	SwitchAccount,
	LogOut,
}

/// <summary>
/// Every field here is a mutable static, not a const, so code can change these settings at runtime.
/// </summary>
public class GameDefine {
	public static string WebUrl		= "http://203.0.113.10:80/dragonball/hotfix/";

    public static string AppName = "dragonball";

	/// <summary>
	/// When true, GameApp.Start takes the resource update path even on desktop.
	/// </summary>
	public static bool DebugHotFix	= true;
	public static bool DebugMode	= true;				// 调试模型（加载lua脚本模式）

	//========================
	// 固定的资源路径
    public static string LoginIP    = "203.0.113.11";

    public static int LoginPort     = 9010;

    public static string ServerVersion = "2.0.0.3";
    public static Platform PlatformValue = Platform.Joy;
    /// <summary>
    /// With no initialiser this is PlatformOperate.Login, the 0 member.
    /// </summary>
    public static PlatformOperate OperateValue;

    public static int MAX_FPS       = 500;
    public static int MAX_FPS_MOBILE= 60;

    /// <summary>
    /// GameApp passes these names to SceneManager.LoadScene.
    /// </summary>
    public static string SCENE_BATTLE = "Battle";
    public static string SCENE_HALL = "Hall";
    public static string SCENE_LOADING = "Loading";
    public static string SCENE_LOGIN = "Login";
    public static string SCENE_LOGO = "Logo";
    public static string SCENE_START = "Start";
    
    /// <summary>
    /// Returns the member's name, for example "Tw" for Platform.Tw, and null for a value no member
    /// defines.
    /// </summary>
    public static string GetPlayFormName(Platform plat){
        return Enum.GetName(typeof(Platform), plat);
    }
	
}
