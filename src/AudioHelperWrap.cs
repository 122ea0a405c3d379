/*
 * Exposes the static audio calls of AudioHelper to Lua scripts through LuaInterface. Register
 * builds a table pairing Lua names with callbacks and hands it to LuaScriptMgr under the Lua name
 * "AudioHelper". Each callback checks the Lua argument count, reads its arguments from stack
 * positions starting at 1, calls the matching static method, and returns how many values it pushed
 * back to Lua.
 */
using System;
using LuaInterface;

public class AudioHelperWrap
{
	/// <summary>
	/// Cached once so GetClassType can push the same Type object on every call.
	/// </summary>
	static Type classType = typeof(AudioHelper);

	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("PlaySimpleClip", PlaySimpleClip),
			new LuaMethod("PauseSimleClip", PauseSimleClip),
			new LuaMethod("ContinueSimleClip", ContinueSimleClip),
			new LuaMethod("PlayEffectClip", PlayEffectClip),
			new LuaMethod("PlayUIClip", PlayUIClip),
			new LuaMethod("PlaydeleteClip", PlaydeleteClip),
			new LuaMethod("SourceReset", SourceReset),
			new LuaMethod("New", _CreateAudioHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Empty, so no fields or properties of AudioHelper are visible from Lua.
		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "AudioHelper", typeof(AudioHelper), regs, fields, typeof(object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateAudioHelper(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// Only a constructor with no arguments is exposed; passing any argument raises a Lua error
		// instead of creating an object.
		if (count == 0)
		{
			AudioHelper obj = new AudioHelper();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: AudioHelper.New");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlaySimpleClip(IntPtr L)
	{
		// Requires exactly one argument, the clip url string at stack index 1.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string url = LuaScriptMgr.GetLuaString(L, 1);
		AudioHelper.PlaySimpleClip(url);
		return 0;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int PauseSimleClip(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		AudioHelper.PauseSimleClip();
		return 0;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int ContinueSimleClip(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		AudioHelper.ContinueSimleClip();
		return 0;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int PlayEffectClip(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string url = LuaScriptMgr.GetLuaString(L, 1);
		// Lua numbers arrive as double and are narrowed to float here, so the delay loses
		// precision beyond float range.
		float delay = (float)LuaScriptMgr.GetNumber(L, 2);
		AudioHelper.PlayEffectClip(url,delay);
		return 0;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int PlayUIClip(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string url = LuaScriptMgr.GetLuaString(L, 1);
		float delay = (float)LuaScriptMgr.GetNumber(L, 2);
		AudioHelper.PlayUIClip(url,delay);
		return 0;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int PlaydeleteClip(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string url = LuaScriptMgr.GetLuaString(L, 1);
		float delay = (float)LuaScriptMgr.GetNumber(L, 2);
		AudioHelper.PlaydeleteClip(url,delay);
		return 0;
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SourceReset(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		AudioHelper.SourceReset();
		return 0;
	}
}
