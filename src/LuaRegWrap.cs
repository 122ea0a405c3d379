/*
 * Exposes LuaReg's static methods to Lua scripts as a library table named LuaReg, plus a New
 * constructor and a GetClassType accessor. Register builds a table of Lua names and callbacks and
 * hands it to LuaScriptMgr.RegisterLib; it must run against a Lua state before any script can use
 * these names. Most callbacks follow the same path: read arguments from the Lua stack by 1-based
 * index, convert them to C# parameter types, call the matching LuaReg method, push any result and
 * return how many values were pushed. The only state in this file is the cached classType, so once
 * registered the callbacks can be called in any order.
 */
using UnityEngine;
using System.Collections;
using System;
using LuaInterface;

/// <summary>
/// All members are static, and every callback has the same shape: it receives the Lua state pointer
/// L and returns the number of values it left on the stack as results.
/// </summary>
public class LuaRegWrap
{
	/// <summary>
	/// Computed once when the type initialises, so GetClassType pushes the same Type object on
	/// every call.
	/// </summary>
	static Type classType = typeof(LuaReg);
	/// <summary>
	/// Needs a live Lua state pointer. The strings in regs are the names scripts call, so renaming
	/// a string here breaks every script that uses it, even if the C# method keeps its name.
	/// </summary>
	public static void Register(IntPtr L)
	{
		// Each entry pairs a Lua-visible name with a callback. New is the only entry whose Lua
		// name differs from its callback name (_CreateLuaReg), so search for "New" rather than the
		// method name when tracing it from Lua.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("SetEnabled", SetEnabled),
			new LuaMethod("IsNull", IsNull),
			new LuaMethod("GCMemory", GCMemory),
			new LuaMethod("ResMgrClearAll", ResMgrClearAll),
			new LuaMethod("LoadJsonFileExt", LoadJsonFileExt),
			new LuaMethod("LuaSendMsg", LuaSendMsg),
			new LuaMethod("GetFileModTv", GetFileModTv),
			new LuaMethod("addTimer", addTimer),
			new LuaMethod("addDeltaTimer", addDeltaTimer),
			new LuaMethod("setFixTimer", setFixTimer),
			new LuaMethod("cancelTimer", cancelTimer),
			new LuaMethod("cancelAllTimer", cancelAllTimer),
			new LuaMethod("pauseTimer", pauseTimer),
			new LuaMethod("recoverTimer", recoverTimer),
			new LuaMethod("pauseAllTimer", pauseAllTimer),
			new LuaMethod("recoverAllTimer", recoverAllTimer),
			new LuaMethod("LuaTime2Int", LuaTime2Int),
			new LuaMethod("LuaInt2Time", LuaInt2Time),
			new LuaMethod("GetCurTimetv", GetCurTimetv),
			new LuaMethod("LuaNetConnect", LuaNetConnect),
			new LuaMethod("LuaNetClose", LuaNetClose),
			new LuaMethod("LoadPrefab", LoadPrefab),
			new LuaMethod("LoadObject", LoadObject),
			new LuaMethod("InstantiatePrefab", InstantiatePrefab),
			new LuaMethod("CreatePrefab", CreatePrefab),
			new LuaMethod("LoadAssetBundleFile", LoadAssetBundleFile),
			new LuaMethod("FindUIRoot", FindUIRoot),
			new LuaMethod("TransformWorldToLocal", TransformWorldToLocal),
			new LuaMethod("AddLuaBehaviour", AddLuaBehaviour),
			new LuaMethod("AddLuaComponent", AddLuaComponent),
			new LuaMethod("AddComponent_Collider2D", AddComponent_Collider2D),
			new LuaMethod("AddComponent_BoxCollider2D", AddComponent_BoxCollider2D),
			new LuaMethod("AddComponent_CircleCollider2D", AddComponent_CircleCollider2D),
			new LuaMethod("AddComponent_SpriteRenderer", AddComponent_SpriteRenderer),
			new LuaMethod("AddComponent_Rigidbody2D", AddComponent_Rigidbody2D),
			new LuaMethod("AddComponent_HingeJoint2D", AddComponent_HingeJoint2D),
			new LuaMethod("AddComponent_TweenPosition", AddComponent_TweenPosition),
			new LuaMethod("GetComponent_Camera", GetComponent_Camera),
			new LuaMethod("GetComponent_Button", GetComponent_Button),
			new LuaMethod("GetComponent_Input", GetComponent_Input),
			new LuaMethod("GetComponent_Animator", GetComponent_Animator),
			new LuaMethod("GetComponent_UISprite", GetComponent_UISprite),
			new LuaMethod("GetComponent_UIToggle", GetComponent_UIToggle),
			new LuaMethod("GetComponent_UILabel", GetComponent_UILabel),
			new LuaMethod("GetComponent_UISlider", GetComponent_UISlider),
			new LuaMethod("GetComponent_UIGrid", GetComponent_UIGrid),
			new LuaMethod("GetComponent_UIInput", GetComponent_UIInput),
			new LuaMethod("GetComponent_UITweener", GetComponent_UITweener),
			new LuaMethod("GetDeltaTime", GetDeltaTime),
			new LuaMethod("LoadSprite", LoadSprite),
			new LuaMethod("LoadAllSprite", LoadAllSprite),
			new LuaMethod("GetArrayListValue", GetArrayListValue),
			new LuaMethod("HashtableGetValue", HashtableGetValue),
			new LuaMethod("SetItweenEaseType", SetItweenEaseType),
			new LuaMethod("GetMeshRenderersToParent", GetMeshRenderersToParent),
			new LuaMethod("GetMeshRendererToList", GetMeshRendererToList),
			new LuaMethod("GetRenderersToParent", GetRenderersToParent),
			new LuaMethod("GetRendererToList", GetRendererToList),
			new LuaMethod("GetSprite", GetSprite),
			new LuaMethod("SetChildsToLayer", SetChildsToLayer),
			new LuaMethod("DelayToDestroy", DelayToDestroy),
			new LuaMethod("SetSpriteFill", SetSpriteFill),
			new LuaMethod("HideChildsRender", HideChildsRender),
			new LuaMethod("HideChildsNode", HideChildsNode),
			new LuaMethod("ResumeParticle", ResumeParticle),
			new LuaMethod("PlayParticle", PlayParticle),
			new LuaMethod("RecoveryUI", RecoveryUI),
			new LuaMethod("ResetGame", ResetGame),
			new LuaMethod("SwitchAccount", SwitchAccount),
			new LuaMethod("LogOut", LogOut),
			new LuaMethod("ReConnect", ReConnect),
			new LuaMethod("SubmitExtraGameData", SubmitExtraGameData),
			new LuaMethod("SetSkeletonAnimatorLayer", SetSkeletonAnimatorLayer),
			new LuaMethod("SetHashtableValue", SetHashtableValue),
			new LuaMethod("New", _CreateLuaReg),
			new LuaMethod("GetClassType", GetClassType),
		};

		// No fields or properties are exposed to Lua, so this table is empty. It is still passed
		// because RegisterLib takes both a method table and a field table.
		LuaField[] fields = new LuaField[]
		{
		};

		// The third argument ties the Lua table to the C# LuaReg type, and the last argument names
		// System.Object as its base type.
		LuaScriptMgr.RegisterLib(L, "LuaReg", typeof(LuaReg), regs, fields, typeof(System.Object));
	}

	/// <summary>
	/// MonoPInvokeCallback marks the static method as callable from native Lua code. Ahead-of-time
	/// compiled targets need this because they cannot build marshalled callbacks for unmarked
	/// methods at run time.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateLuaReg(IntPtr L)
	{
		// lua_gettop gives the number of arguments on the stack.
		int count = LuaDLL.lua_gettop(L);

		// Only a dot call with no arguments, LuaReg.New(), gives 0. A colon call, LuaReg:New(),
		// passes the receiver as well, so the count becomes 1.
		if (count == 0)
		{
			LuaReg obj = new LuaReg();
			// Returning 1 tells Lua that one result, the new instance, is on the stack.
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			// Any argument at all, for example LuaReg.New(5), reaches this branch, and no LuaReg
			// is created.
			LuaDLL.luaL_error(L, "invalid arguments to method: LuaReg.New");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		// The argument count is never checked here, so extra arguments are ignored and the cached
		// Type is pushed every time.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetEnabled(IntPtr L)
	{
		// The count check with 2 runs before either argument is read: a Behaviour at index 1 and a
		// boolean at index 2.
		LuaScriptMgr.CheckArgsCount(L, 2);
		UnityEngine.Behaviour arg0 = (UnityEngine.Behaviour)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Behaviour));
		bool arg1 = LuaScriptMgr.GetBoolean(L, 2);
		// Nothing is pushed, so returning 0 gives the Lua caller no results.
		LuaReg.SetEnabled(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsNull(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The requested type is the base UnityEngine.Object, so the argument is not narrowed to a
		// GameObject or a component type.
		UnityEngine.Object arg0 = LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.Object));
		bool o = LuaReg.IsNull(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GCMemory(IntPtr L)
	{
		// Takes no arguments and pushes no results, so the count check with 0 is the only work
		// done before the call.
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.GCMemory();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResMgrClearAll(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.ResMgrClearAll();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadJsonFileExt(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Index 1 is read as a string, and the string LuaReg returns is pushed back as the single
		// result.
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string o = LuaReg.LoadJsonFileExt(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LuaSendMsg(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Index 1 must hold a Net.MsgPack object created on the C# side and held by Lua. A plain
		// Lua table is not the requested type.
		Net.MsgPack arg0 = (Net.MsgPack)LuaScriptMgr.GetNetObject(L, 1, typeof(Net.MsgPack));
		LuaReg.LuaSendMsg(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetFileModTv(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The int result reaches Lua as a number, and the 1 below reports it as the only return
		// value.
		int o = LuaReg.GetFileModTv(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int addTimer(IntPtr L)
	{
		// No fixed argument count is checked, because everything after the fourth argument is
		// variadic. The count read here decides how many extra values are gathered.
		int count = LuaDLL.lua_gettop(L);
		// Indices 1 to 4 are fixed: a float, an int truncated toward zero (2.9 becomes 2, -2.9
		// becomes -2), another float and a Lua function.
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		float arg2 = (float)LuaScriptMgr.GetNumber(L, 3);
		LuaFunction arg3 = LuaScriptMgr.GetLuaFunction(L, 4);
		// The extras start at index 5 and number count - 4. A call with 6 arguments collects
		// indices 5 and 6 into a two-element array, and a call with exactly 4 asks for 0 extras.
		System.Object[] arg4 = LuaScriptMgr.GetParamsObject(L, 5, count - 4);
		// The int result is pushed as the single return value. cancelTimer, pauseTimer and
		// recoverTimer each take a single int argument.
		int o = LuaReg.addTimer(arg0, arg1, arg2, arg3, arg4);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int addDeltaTimer(IntPtr L)
	{
		// Uses the same argument layout as addTimer, including the count - 4 variadic tail
		// starting at index 5. It differs only in forwarding to LuaReg.addDeltaTimer.
		int count = LuaDLL.lua_gettop(L);
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		float arg2 = (float)LuaScriptMgr.GetNumber(L, 3);
		LuaFunction arg3 = LuaScriptMgr.GetLuaFunction(L, 4);
		System.Object[] arg4 = LuaScriptMgr.GetParamsObject(L, 5, count - 4);
		int o = LuaReg.addDeltaTimer(arg0, arg1, arg2, arg3, arg4);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setFixTimer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The Lua number is truncated to int, so 3.7 arrives as 3.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		LuaReg.setFixTimer(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int cancelTimer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Only the integer part is used. An int value that came from addTimer or addDeltaTimer
		// survives the round trip exactly, because a Lua number holds every 32-bit int without
		// loss.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		LuaReg.cancelTimer(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int cancelAllTimer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.cancelAllTimer();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int pauseTimer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Reads the same single truncated int as cancelTimer.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		LuaReg.pauseTimer(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int recoverTimer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Reads the same single truncated int as pauseTimer.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		LuaReg.recoverTimer(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int pauseAllTimer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.pauseAllTimer();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int recoverAllTimer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.recoverAllTimer();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LuaTime2Int(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// The cast unboxes the object read from index 1, so it must be a boxed System.DateTime. A
		// null value here makes the unboxing cast throw NullReferenceException.
		System.DateTime arg0 = (System.DateTime)LuaScriptMgr.GetNetObject(L, 1, typeof(System.DateTime));
		int o = LuaReg.LuaTime2Int(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LuaInt2Time(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		System.DateTime o = LuaReg.LuaInt2Time(arg0);
		// PushValue is the push call used for this DateTime struct result. The reverse conversion
		// is LuaTime2Int above.
		LuaScriptMgr.PushValue(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetCurTimetv(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Returns an int of the same type that LuaTime2Int produces and LuaInt2Time accepts.
		int o = LuaReg.GetCurTimetv();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LuaNetConnect(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// The second argument is narrowed to short, so any fractional part is dropped before
		// LuaReg.LuaNetConnect sees it. The bool result is pushed as the only return value.
		short arg1 = (short)LuaScriptMgr.GetNumber(L, 2);
		bool o = LuaReg.LuaNetConnect(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LuaNetClose(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.LuaNetClose();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadPrefab(IntPtr L)
	{
		// LoadPrefab, LoadObject, CreatePrefab and LoadAssetBundleFile each take one string at
		// index 1 and push one result. They differ only in which LuaReg method they call and, for
		// LoadObject, the broader UnityEngine.Object result type.
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		GameObject o = LuaReg.LoadPrefab(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		UnityEngine.Object o = LuaReg.LoadObject(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int InstantiatePrefab(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Takes a GameObject rather than a string, so a script can pass in the value LoadPrefab
		// returned.
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		GameObject o = LuaReg.InstantiatePrefab(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CreatePrefab(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		GameObject o = LuaReg.CreatePrefab(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadAssetBundleFile(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		GameObject o = LuaReg.LoadAssetBundleFile(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FindUIRoot(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Takes no arguments and pushes the GameObject LuaReg returns as the single result.
		GameObject o = LuaReg.FindUIRoot();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TransformWorldToLocal(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		// The value travels as a Vector4 in both directions: read from index 2 and pushed back as
		// the single result.
		Vector4 arg1 = LuaScriptMgr.GetVector4(L, 2);
		Vector4 o = LuaReg.TransformWorldToLocal(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddLuaBehaviour(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		// AddLuaBehaviour and AddLuaComponent each take only the target GameObject and push back
		// the component object LuaReg returns.
		LuaBehaviour o = LuaReg.AddLuaBehaviour(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddLuaComponent(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		LuaComponent o = LuaReg.AddLuaComponent(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddComponent_Collider2D(IntPtr L)
	{
		// The AddComponent_ callbacks, down to AddComponent_TweenPosition, all share one shape: a
		// GameObject at index 1 and the typed component LuaReg returns pushed as one result. Only
		// the component type changes.
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		UnityEngine.Collider2D o = LuaReg.AddComponent_Collider2D(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddComponent_BoxCollider2D(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		UnityEngine.BoxCollider2D o = LuaReg.AddComponent_BoxCollider2D(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddComponent_CircleCollider2D(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		UnityEngine.CircleCollider2D o = LuaReg.AddComponent_CircleCollider2D(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddComponent_SpriteRenderer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		UnityEngine.SpriteRenderer o = LuaReg.AddComponent_SpriteRenderer(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddComponent_Rigidbody2D(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		UnityEngine.Rigidbody2D o = LuaReg.AddComponent_Rigidbody2D(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddComponent_HingeJoint2D(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		UnityEngine.HingeJoint2D o = LuaReg.AddComponent_HingeJoint2D(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddComponent_TweenPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		TweenPosition o = LuaReg.AddComponent_TweenPosition(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_Camera(IntPtr L)
	{
		// Each GetComponent_ callback takes exactly two arguments, a GameObject at index 1 and a
		// string at index 2, and forwards both unchanged. How the string is used is decided inside
		// LuaReg.
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// Despite the Lua name, the result is typed UICamera, not UnityEngine.Camera.
		UICamera o = LuaReg.GetComponent_Camera(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_Button(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UIButton o = LuaReg.GetComponent_Button(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_Input(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// GetComponent_Input and GetComponent_UIInput both return UIInput, but they call two
		// different LuaReg methods.
		UIInput o = LuaReg.GetComponent_Input(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_Animator(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		Animator o = LuaReg.GetComponent_Animator(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_UISprite(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UISprite o = LuaReg.GetComponent_UISprite(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_UIToggle(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UIToggle o = LuaReg.GetComponent_UIToggle(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_UILabel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UILabel o = LuaReg.GetComponent_UILabel(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_UISlider(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UISlider o = LuaReg.GetComponent_UISlider(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_UIGrid(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UIGrid o = LuaReg.GetComponent_UIGrid(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_UIInput(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UIInput o = LuaReg.GetComponent_UIInput(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetComponent_UITweener(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		UITweener o = LuaReg.GetComponent_UITweener(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDeltaTime(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Takes no arguments and pushes the float from LuaReg.GetDeltaTime as the single result.
		float o = LuaReg.GetDeltaTime();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadSprite(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		Sprite o = LuaReg.LoadSprite(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadAllSprite(IntPtr L)
	{
		// Two strings are read in order, index 1 then index 2, and a single Sprite comes back
		// rather than a collection.
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		Sprite o = LuaReg.LoadAllSprite(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetArrayListValue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The list must be a C# ArrayList held by Lua, not a Lua table. The index at position 2 is
		// truncated to int, and the element comes back typed as Sprite.
		System.Collections.ArrayList arg0 = (System.Collections.ArrayList)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.ArrayList));
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		Sprite o = LuaReg.GetArrayListValue(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HashtableGetValue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The key at index 2 is read as a string, so a numeric Lua key arrives in string form.
		System.Collections.Hashtable arg0 = (System.Collections.Hashtable)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.Hashtable));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		System.Object o = LuaReg.HashtableGetValue(arg0, arg1);
		// The value's type is not known here, so PushVarObject is used instead of a typed Push.
		LuaScriptMgr.PushVarObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetItweenEaseType(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.Collections.Hashtable arg0 = (System.Collections.Hashtable)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.Hashtable));
		// The second argument is truncated to int. Nothing is pushed, so any change LuaReg makes
		// can only be seen through the Hashtable object passed in.
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		LuaReg.SetItweenEaseType(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMeshRenderersToParent(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		System.Collections.ArrayList o = LuaReg.GetMeshRenderersToParent(arg0);
		// The ArrayList is pushed with PushObject as a C# object, not converted to a Lua table.
		// GetMeshRendererToList takes this same ArrayList type at index 1 to read one element.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMeshRendererToList(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Pairs with GetMeshRenderersToParent: the list goes at index 1 and a truncated int
		// position at index 2, and the element comes back typed as MeshRenderer.
		System.Collections.ArrayList arg0 = (System.Collections.ArrayList)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.ArrayList));
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		MeshRenderer o = LuaReg.GetMeshRendererToList(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetRenderersToParent(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		// Follows the same pattern as GetMeshRenderersToParent. GetRendererToList is the matching
		// element reader and returns Renderer.
		System.Collections.ArrayList o = LuaReg.GetRenderersToParent(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetRendererToList(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		System.Collections.ArrayList arg0 = (System.Collections.ArrayList)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.ArrayList));
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		Renderer o = LuaReg.GetRendererToList(arg0, arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSprite(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		// Index 1 is read as a string, and the Sprite LuaReg returns is pushed as the single
		// result.
		Sprite o = LuaReg.GetSprite(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetChildsToLayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		// The second argument is read as a string, not a number.
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		LuaReg.SetChildsToLayer(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DelayToDestroy(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		// The delay arrives as a Lua number narrowed to float.
		float arg1 = (float)LuaScriptMgr.GetNumber(L, 2);
		LuaReg.DelayToDestroy(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSpriteFill(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Unlike most callbacks here, index 1 is read as a UISprite component rather than a
		// GameObject. GetComponent_UISprite returns that type, so its result can be passed
		// straight in.
		UISprite arg0 = (UISprite)LuaScriptMgr.GetUnityObject(L, 1, typeof(UISprite));
		float arg1 = (float)LuaScriptMgr.GetNumber(L, 2);
		LuaReg.SetSpriteFill(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HideChildsRender(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		// HideChildsRender, HideChildsNode, ResumeParticle, PlayParticle and RecoveryUI all share
		// one shape: exactly one GameObject in and nothing pushed.
		LuaReg.HideChildsRender(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HideChildsNode(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		LuaReg.HideChildsNode(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResumeParticle(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		LuaReg.ResumeParticle(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayParticle(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		LuaReg.PlayParticle(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RecoveryUI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		LuaReg.RecoveryUI(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResetGame(IntPtr L)
	{
		// ResetGame, SwitchAccount, LogOut and ReConnect take no arguments and push no results.
		// Their whole effect happens inside LuaReg.
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.ResetGame();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SwitchAccount(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.SwitchAccount();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LogOut(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.LogOut();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReConnect(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaReg.ReConnect();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SubmitExtraGameData(IntPtr L)
	{
		// Takes seven arguments in a fixed order: int, three strings, int, string, int. Each
		// number is truncated to int, and the positions must match the parameter order of
		// LuaReg.SubmitExtraGameData exactly, since nothing here checks names.
		LuaScriptMgr.CheckArgsCount(L, 7);
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		string arg2 = LuaScriptMgr.GetLuaString(L, 3);
		string arg3 = LuaScriptMgr.GetLuaString(L, 4);
		int arg4 = (int)LuaScriptMgr.GetNumber(L, 5);
		string arg5 = LuaScriptMgr.GetLuaString(L, 6);
		int arg6 = (int)LuaScriptMgr.GetNumber(L, 7);
		LuaReg.SubmitExtraGameData(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSkeletonAnimatorLayer(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// Index 2 is read as a string, while index 3 is truncated to int.
		int arg2 = (int)LuaScriptMgr.GetNumber(L, 3);
		LuaReg.SetSkeletonAnimatorLayer(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetHashtableValue(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		System.Collections.Hashtable arg0 = (System.Collections.Hashtable)LuaScriptMgr.GetNetObject(L, 1, typeof(System.Collections.Hashtable));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		// GetVarObject reads index 3 as an untyped System.Object, with no fixed target type,
		// unlike the typed reads at indices 1 and 2.
		System.Object arg2 = LuaScriptMgr.GetVarObject(L, 3);
		System.Collections.Hashtable o = LuaReg.SetHashtableValue(arg0, arg1, arg2);
		// The returned Hashtable is pushed back as the single result, so calls can be nested, for
		// example by passing the result straight into HashtableGetValue.
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

}
