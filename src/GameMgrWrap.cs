/*
 * Exposes GameMgr, a MonoBehaviour, to Lua with four instance methods, a type query and an
 * equality metamethod, and no fields. Lua cannot create instances, because New always raises an
 * error, so scripts can only work with GameMgr objects that already exist. Each instance method
 * reads its self object from stack index 1 through GetUnityObjectSelf, reads its arguments from
 * index 2 on, and then calls the matching GameMgr method.
 */
using System;
using LuaInterface;

public class GameMgrWrap {
	public GameMgrWrap () {}

	static Type classType = typeof (GameMgr);

	public static void Register (IntPtr L) {
		LuaMethod[] regs = new LuaMethod [] {
			new LuaMethod ("BindingEvent", BindingEvent),
			new LuaMethod ("AddClick", AddClick),
			new LuaMethod ("RemoveClick", RemoveClick),
			new LuaMethod ("ClearClick", ClearClick),
			new LuaMethod ("New", _CreateGameMgr),
			new LuaMethod ("GetClassType", GetClassType),
			new LuaMethod ("__eq", Lua_Eq),
		};

		LuaField[] fields = new LuaField [] {
		};

		LuaScriptMgr.RegisterLib (L, "GameMgr", typeof (GameMgr), regs, fields, typeof (UnityEngine.MonoBehaviour));
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int _CreateGameMgr (IntPtr L) {
		LuaDLL.luaL_error (L, "GameMgr class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int GetClassType (IntPtr L) {
		LuaScriptMgr.Push (L, classType);
		return 1;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int BindingEvent (IntPtr L) {
		LuaScriptMgr.CheckArgsCount (L, 2);
		GameMgr obj = (GameMgr)LuaScriptMgr.GetUnityObjectSelf (L, 1, "GameMgr");
		// Any Lua value is accepted here and reaches BindingEvent as a plain object.
		object arg0 = LuaScriptMgr.GetVarObject (L, 2);
		obj.BindingEvent (arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int AddClick (IntPtr L) {
		// AddClick takes a variable tail. For gameMgr:AddClick(go, fn, a, b) the stack holds 5
		// values, so GetParamsObject gathers count - 3 = 2 extras starting at index 4. With no
		// extras the count is 0.
		int count = LuaDLL.lua_gettop (L);
		GameMgr obj = (GameMgr)LuaScriptMgr.GetUnityObjectSelf (L, 1, "GameMgr");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject (L, 2, typeof (UnityEngine.GameObject));
		LuaFunction arg2 = LuaScriptMgr.GetLuaFunction (L, 3);
		object[] arg3 = LuaScriptMgr.GetParamsObject (L, 4, count - 3);
		obj.AddClick (arg0, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int RemoveClick (IntPtr L) {
		LuaScriptMgr.CheckArgsCount (L, 2);
		GameMgr obj = (GameMgr)LuaScriptMgr.GetUnityObjectSelf (L, 1, "GameMgr");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject (L, 2, typeof (UnityEngine.GameObject));
		obj.RemoveClick (arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int ClearClick (IntPtr L) {
		LuaScriptMgr.CheckArgsCount (L, 1);
		GameMgr obj = (GameMgr)LuaScriptMgr.GetUnityObjectSelf (L, 1, "GameMgr");
		obj.ClearClick ();
		return 0;
	}

	[MonoPInvokeCallbackAttribute (typeof (LuaCSFunction))]
	static int Lua_Eq (IntPtr L) {
		// Bound as __eq. Both sides are converted with as, so any value that is not a
		// UnityEngine.Object becomes null. The comparison then uses the == overload of
		// UnityEngine.Object.
		LuaScriptMgr.CheckArgsCount (L, 2);
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject (L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject (L, 2) as UnityEngine.Object;
		bool o = obj1 == obj2;
		LuaScriptMgr.Push (L, o);
		return 1;
	}
}
