/*
 * Exposes the static configuration held by GameDefine to Lua. Register builds an array of callable
 * methods and an array of named fields, each field paired with a getter and an optional setter,
 * and hands both to LuaScriptMgr.RegisterLib under the Lua name GameDefine. Every callback follows
 * the Lua C-function convention: it reads its arguments from the Lua stack and returns how many
 * values it pushed. Getters and setters touch only static members of GameDefine, so a Lua write
 * changes state that all C# code sees. Register must run on a Lua state before scripts in it can
 * reach GameDefine.
 */
using System;
using LuaInterface;

public class GameDefineWrap {
	public GameDefineWrap () {}

	/// <summary>
	/// Computed once and returned by GetClassType on every call.
	/// </summary>
	static Type classType = typeof (GameDefine);

	public static void Register (IntPtr L) {
		// These are the names Lua sees; New maps to the zero-argument constructor wrapper below.
		LuaMethod[] regs = new LuaMethod [] {
			new LuaMethod ("GetPlayFormName", GetPlayFormName),
			new LuaMethod ("New", _CreateGameDefine),
			new LuaMethod ("GetClassType", GetClassType)
		};

		// Each entry pairs a Lua-visible name with a getter and a setter. WebUrl is registered
		// with a null setter, so only it has no setter; every other field can be assigned from
		// Lua.
		LuaField[] fields = new LuaField [] {
			new LuaField ("WebUrl", get_WebUrl, null),
			new LuaField ("AppName", get_AppName, set_AppName),
			new LuaField ("DebugHotFix", get_DebugHotFix, set_DebugHotFix),
			new LuaField ("DebugMode", get_DebugMode, set_DebugMode),
			new LuaField ("LoginIP", get_LoginIP, set_LoginIP),
			new LuaField ("LoginPort", get_LoginPort, set_LoginPort),
			new LuaField ("ServerVersion", get_ServerVersion, set_ServerVersion),
			new LuaField ("PlatformValue", get_PlatformValue, set_PlatformValue),
			new LuaField ("OperateValue", get_OperateValue, set_OperateValue),
			new LuaField ("MAX_FPS", get_MAX_FPS, set_MAX_FPS),
			new LuaField ("MAX_FPS_MOBILE", get_MAX_FPS_MOBILE, set_MAX_FPS_MOBILE),
			new LuaField ("SCENE_BATTLE", get_SCENE_BATTLE, set_SCENE_BATTLE),
			new LuaField ("SCENE_HALL", get_SCENE_HALL, set_SCENE_HALL),
			new LuaField ("SCENE_LOADING", get_SCENE_LOADING, set_SCENE_LOADING),
			new LuaField ("SCENE_LOGIN", get_SCENE_LOGIN, set_SCENE_LOGIN),
			new LuaField ("SCENE_LOGO", get_SCENE_LOGO, set_SCENE_LOGO),
			new LuaField ("SCENE_START", get_SCENE_START, set_SCENE_START),
		};

		// Both arrays must be complete before this call, since RegisterLib receives them as they
		// stand; typeof(object) is passed as the base type.
		LuaScriptMgr.RegisterLib (L, "GameDefine", typeof (GameDefine), regs, fields, typeof (object));
	}

	/// <summary>
	/// Marks the static method so native Lua can call it through the LuaCSFunction delegate on
	/// ahead-of-time compiled platforms; every callback in this class carries it.
	/// </summary>
	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int _CreateGameDefine (IntPtr L) {
		// For a call, the stack height is the argument count.
		int count = LuaDLL.lua_gettop (L);

		// Only the zero-argument form is supported, so GameDefine.New(x), or any call with
		// arguments, falls through to the Lua error.
		if (count == 0) {
			GameDefine obj = new GameDefine ();
			LuaScriptMgr.PushObject (L, obj);
			return 1;
		}

		LuaDLL.luaL_error (L, "invalid arguments to method: GameDefine.New");
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int GetClassType (IntPtr L) {
		LuaScriptMgr.Push (L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_WebUrl (IntPtr L) {
		// Pushes the current static value and returns 1 for that single result; every getter below
		// follows the same pattern.
		LuaScriptMgr.Push (L, GameDefine.WebUrl);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_AppName (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.AppName);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_DebugHotFix (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.DebugHotFix);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_DebugMode (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.DebugMode);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_LoginIP (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.LoginIP);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_LoginPort (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.LoginPort);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_ServerVersion (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.ServerVersion);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_PlatformValue (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.PlatformValue);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_OperateValue (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.OperateValue);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_MAX_FPS (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.MAX_FPS);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_MAX_FPS_MOBILE (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.MAX_FPS_MOBILE);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_SCENE_BATTLE (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.SCENE_BATTLE);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_SCENE_HALL (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.SCENE_HALL);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_SCENE_LOADING (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.SCENE_LOADING);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_SCENE_LOGIN (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.SCENE_LOGIN);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_SCENE_LOGO (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.SCENE_LOGO);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int get_SCENE_START (IntPtr L) {
		LuaScriptMgr.Push (L, GameDefine.SCENE_START);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_AppName (IntPtr L) {
		// Takes the new value from stack index 3 and leaves slots 1 and 2 unread; returns 0
		// because nothing is pushed back. Every setter below works the same way.
		GameDefine.AppName = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_DebugHotFix (IntPtr L) {
		// GetBoolean converts the Lua value at index 3 before it is stored.
		GameDefine.DebugHotFix = LuaScriptMgr.GetBoolean (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_DebugMode (IntPtr L) {
		GameDefine.DebugMode = LuaScriptMgr.GetBoolean (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_LoginIP (IntPtr L) {
		GameDefine.LoginIP = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_LoginPort (IntPtr L) {
		// The Lua number arrives as a double, and the cast truncates toward zero, so assigning
		// 8080.7 stores 8080 and -1.5 stores -1.
		GameDefine.LoginPort = (int)LuaScriptMgr.GetNumber (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_ServerVersion (IntPtr L) {
		GameDefine.ServerVersion = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_PlatformValue (IntPtr L) {
		// The value is fetched with the expected type Platform and then cast, so Lua must supply
		// an object of that type.
		GameDefine.PlatformValue = (Platform)LuaScriptMgr.GetNetObject (L, 3, typeof (Platform));
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_OperateValue (IntPtr L) {
		GameDefine.OperateValue = (PlatformOperate)LuaScriptMgr.GetNetObject (L, 3, typeof (PlatformOperate));
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_MAX_FPS (IntPtr L) {
		// The same truncating cast applies: a value of 59.9 stores 59.
		GameDefine.MAX_FPS = (int)LuaScriptMgr.GetNumber (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_MAX_FPS_MOBILE (IntPtr L) {
		GameDefine.MAX_FPS_MOBILE = (int)LuaScriptMgr.GetNumber (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_SCENE_BATTLE (IntPtr L) {
		GameDefine.SCENE_BATTLE = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_SCENE_HALL (IntPtr L) {
		GameDefine.SCENE_HALL = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_SCENE_LOADING (IntPtr L) {
		GameDefine.SCENE_LOADING = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_SCENE_LOGIN (IntPtr L) {
		GameDefine.SCENE_LOGIN = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_SCENE_LOGO (IntPtr L) {
		GameDefine.SCENE_LOGO = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int set_SCENE_START (IntPtr L) {
		GameDefine.SCENE_START = LuaScriptMgr.GetString (L, 3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int GetPlayFormName (IntPtr L) {
		// Exactly one argument is required, and it sits at index 1 because this static call has no
		// self.
		LuaScriptMgr.CheckArgsCount (L, 1);
		Platform arg0 = (Platform)LuaScriptMgr.GetNetObject (L, 1, typeof (Platform));
		string o = GameDefine.GetPlayFormName (arg0);
		// Pushes the name returned by GameDefine and reports one result.
		LuaScriptMgr.Push (L, o);
		return 1;
	}
}
