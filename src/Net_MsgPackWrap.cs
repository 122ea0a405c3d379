/*
 * Exposes the Net.MsgPack class to Lua scripts. Register hands LuaScriptMgr.RegisterLib a table of
 * method callbacks and a table of field getter/setter pairs, all under the Lua name "MsgPack".
 * Every callback has the same shape: it reads the object from stack slot 1 and any arguments from
 * the following slots, casts each Lua number (read as a double) to the parameter type, calls the
 * matching MsgPack member, and returns how many values it pushed back to Lua. The only state kept
 * here is the cached class Type.
 */
using System;
using System.Collections;
using LuaInterface;

public class Net_MsgPackWrap
{
	/// <summary>
	/// Cached once and returned unchanged by GetClassType, so Lua code can get the .NET Type
	/// without a lookup.
	/// </summary>
	private static Type classType = typeof(Net.MsgPack);

	public static void Register(IntPtr L)
	{
		// Each entry pairs the name Lua code calls with its callback. "New" is routed to the
		// constructor wrapper rather than to a MsgPack method.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("Msg2Stream", Msg2Stream),
			new LuaMethod("MsgEncrypt", MsgEncrypt),
			new LuaMethod("Stream2Msg", Stream2Msg),
			new LuaMethod("Reset", Reset),
			new LuaMethod("Free", Free),
			new LuaMethod("GetByteList", GetByteList),
			new LuaMethod("GetInt8", GetInt8),
			new LuaMethod("GetInt16", GetInt16),
			new LuaMethod("GetInt32", GetInt32),
			new LuaMethod("GetFloat", GetFloat),
			new LuaMethod("GetInt64", GetInt64),
			new LuaMethod("GetDouble", GetDouble),
			new LuaMethod("GetString", GetString),
			new LuaMethod("PushInt8", PushInt8),
			new LuaMethod("PushInt16", PushInt16),
			new LuaMethod("PushInt32", PushInt32),
			new LuaMethod("PushInt64", PushInt64),
			new LuaMethod("PushBool", PushBool),
			new LuaMethod("PushFloat", PushFloat),
			new LuaMethod("PushDouble", PushDouble),
			new LuaMethod("PushString", PushString),
			new LuaMethod("PushList", PushList),
			new LuaMethod("PushArray", PushArray),
			new LuaMethod("New", _CreateNet_MsgPack),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Each field gets a getter and a setter callback. The setters read the new value from slot
		// 3 and leave slot 2 untouched.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("msglen", get_msglen, set_msglen),
			new LuaField("msgid", get_msgid, set_msgid),
			new LuaField("arg1", get_arg1, set_arg1),
			new LuaField("arg2", get_arg2, set_arg2),
			new LuaField("stream", get_stream, set_stream),
		};

		// typeof(object) is passed as the base type, so no other wrapped class is named as a
		// parent of MsgPack here.
		LuaScriptMgr.RegisterLib(L, "MsgPack", typeof(Net.MsgPack), regs, fields, typeof(object));
	}

	/// <summary>
	/// Picks the constructor by argument count. With no arguments it uses the default constructor.
	/// With one argument the number is truncated to UInt16, so New(300.9) builds MsgPack(300). Any
	/// other count raises a Lua error through luaL_error.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateNet_MsgPack(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			Net.MsgPack obj = new Net.MsgPack();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else if (count == 1)
		{
			UInt16 arg0 = (UInt16)LuaScriptMgr.GetNumber(L, 1);
			Net.MsgPack obj = new Net.MsgPack(arg0);
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		LuaDLL.luaL_error(L, "invalid arguments to method: Net.MsgPack.New");
		// Only here to satisfy the compiler. luaL_error raises a Lua error rather than returning
		// normally.
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// Every getter and setter below checks its target the same way. If slot 1 does not resolve to
	/// an object, a table in that slot reports an unknown member and anything else reports indexing
	/// a nil value.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_msglen(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name msglen");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index msglen on a nil value");
			}
		}

		// msglen is pushed as a plain number, and the callback returns 1 because it leaves exactly
		// one value on the stack.
		LuaScriptMgr.Push(L, obj.msglen);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_msgid(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name msgid");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index msgid on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.msgid);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_arg1(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name arg1");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index arg1 on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.arg1);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_arg2(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name arg2");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index arg2 on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.arg2);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_stream(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name stream");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index stream on a nil value");
			}
		}

		// stream is a reference object, so it is pushed with PushObject rather than as a number.
		LuaScriptMgr.PushObject(L, obj.stream);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_msglen(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name msglen");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index msglen on a nil value");
			}
		}

		// The new value comes from slot 3 and its fraction is dropped by the cast, so assigning
		// 5.7 stores 5.
		obj.msglen = (UInt32)LuaScriptMgr.GetNumber(L, 3);

		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_msgid(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name msgid");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index msgid on a nil value");
			}
		}

		// Narrowed to UInt16 to match msgid, so assigning 42.5 stores 42.
		obj.msgid = (UInt16)LuaScriptMgr.GetNumber(L, 3);

		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_arg1(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name arg1");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index arg1 on a nil value");
			}
		}

		// Narrowed to Int32, so -3.9 becomes -3 (the cast truncates toward zero).
		obj.arg1 = (Int32)LuaScriptMgr.GetNumber(L, 3);

		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_arg2(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name arg2");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index arg2 on a nil value");
			}
		}

		obj.arg2 = (Int32)LuaScriptMgr.GetNumber(L, 3);

		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_stream(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		Net.MsgPack obj = (Net.MsgPack)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name stream");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index stream on a nil value");
			}
		}

		// The value in slot 3 is fetched with MemoryStream as the expected type before it replaces
		// stream.
		obj.stream = (System.IO.MemoryStream)LuaScriptMgr.GetNetObject(L, 3, typeof(System.IO.MemoryStream));

		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Msg2Stream(IntPtr L)
	{
		// An argument count of 1 means the call takes only the object itself. GetNetObjectSelf
		// checks that slot 1 holds a Net.MsgPack before the method runs. Nothing is returned to
		// Lua.
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		obj.Msg2Stream();
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int MsgEncrypt(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		obj.MsgEncrypt();
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Stream2Msg(IntPtr L)
	{
		// Needs the object plus four arguments. Each argument is converted in stack order so it
		// lines up with Stream2Msg's positional parameters: a byte array, then Int32, UInt32 and
		// UInt16.
		LuaScriptMgr.CheckArgsCount(L, 5);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// Turns the Lua value in slot 2 into a byte[] element by element.
		byte[] arg0 = LuaScriptMgr.GetArrayNumber<byte>(L, 2);
		Int32 arg1 = (Int32)LuaScriptMgr.GetNumber(L, 3);
		UInt32 arg2 = (UInt32)LuaScriptMgr.GetNumber(L, 4);
		UInt16 arg3 = (UInt16)LuaScriptMgr.GetNumber(L, 5);
		obj.Stream2Msg(arg0, arg1, arg2, arg3);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Reset(IntPtr L)
	{
		// Takes the object plus one number, truncated to UInt16 before Reset is called.
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		UInt16 arg0 = (UInt16)LuaScriptMgr.GetNumber(L, 2);
		obj.Reset(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Free(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		obj.Free();
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetByteList(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		byte[] o = obj.GetByteList();
		// The byte[] is handed back as one array value, so the callback reports one result.
		LuaScriptMgr.PushArray(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetInt8(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// Each Get* wrapper below takes no arguments besides the object and pushes exactly one
		// value. Here the sbyte is widened to a Lua number.
		sbyte o = obj.GetInt8();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetInt16(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		Int16 o = obj.GetInt16();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetInt32(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		Int32 o = obj.GetInt32();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetFloat(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		Single o = obj.GetFloat();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetInt64(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		Int64 o = obj.GetInt64();
		// The value crosses to Lua through Push like the other readers, as a single result.
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetDouble(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		Double o = obj.GetDouble();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetString(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		string o = obj.GetString();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushInt8(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// PushInt8 and PushInt16 both receive an Int32 here, so narrowing to the smaller width
		// happens inside MsgPack, not in this wrapper.
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 2);
		obj.PushInt8(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushInt16(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 2);
		obj.PushInt16(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushInt32(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		Int32 arg0 = (Int32)LuaScriptMgr.GetNumber(L, 2);
		obj.PushInt32(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushInt64(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// The argument reaches C# as a double before the cast, so integers above 2^53 cannot be
		// passed exactly. For example, 2^53 + 1 arrives as 2^53.
		Int64 arg0 = (Int64)LuaScriptMgr.GetNumber(L, 2);
		obj.PushInt64(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushBool(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// Read with GetBoolean instead of GetNumber, so the value goes through that helper's rules
		// for Lua truthiness.
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.PushBool(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushFloat(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// The double is narrowed to Single, so a value like 0.1 is stored with float precision.
		Single arg0 = (Single)LuaScriptMgr.GetNumber(L, 2);
		obj.PushFloat(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushDouble(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// No cast is needed because GetNumber already yields a double.
		double arg0 = LuaScriptMgr.GetNumber(L, 2);
		obj.PushDouble(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushString(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// The string is read with GetLuaString before it is written into the message.
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		obj.PushString(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushList(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// Converts the Lua value in slot 2 into an object[] whose element types are decided by
		// GetArrayObject.
		object[] arg0 = LuaScriptMgr.GetArrayObject<object>(L, 2);
		obj.PushList(arg0);
		return 0;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int PushArray(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Net.MsgPack obj = (Net.MsgPack)LuaScriptMgr.GetNetObjectSelf(L, 1, "Net.MsgPack");
		// Unlike PushList, this fetches slot 2 with GetNetObject and ArrayList as the expected
		// type, then casts the result to ArrayList.
		ArrayList arg0 = (ArrayList)LuaScriptMgr.GetNetObject(L, 2, typeof(ArrayList));
		obj.PushArray(arg0);
		return 0;
	}
}
