// Stand-in for the ulua LuaInterface runtime, written over KeraLua (native Lua 5.4).
// The small types the *Wrap.cs bindings name: value kinds, the C function delegate, the method and
// field tables handed to RegisterLib, and the exception a failed Lua call throws in C#.
using System;

namespace LuaInterface
{
    /// <summary>
    /// Lua value kinds, as lua_type reports them.
    /// </summary>
    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    /// <summary>
    /// A C# function Lua can call: arguments are on the stack at 1..lua_gettop, the return value is
    /// how many results it pushed.
    /// </summary>
    public delegate int LuaCSFunction(IntPtr L);

    /// <summary>
    /// Marks a method handed to native code (Mono's AOT marker). Informational here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    /// <summary>
    /// A name Lua calls and the function behind it. The name "__eq" becomes the metamethod of the
    /// registered type's userdata.
    /// </summary>
    public class LuaMethod
    {
        public string name;
        public LuaCSFunction func;

        public LuaMethod(string name, LuaCSFunction func)
        {
            this.name = name;
            this.func = func;
        }
    }

    /// <summary>
    /// A field Lua reads and assigns. The getter sees (self or library table, key); the setter sees
    /// (self or library table, key, value). A null setter makes the field read-only.
    /// </summary>
    public class LuaField
    {
        public string name;
        public LuaCSFunction getter;
        public LuaCSFunction setter;

        public LuaField(string name, LuaCSFunction getter, LuaCSFunction setter)
        {
            this.name = name;
            this.getter = getter;
            this.setter = setter;
        }
    }

    /// <summary>
    /// A Lua error seen from C#: Lua's error message, followed by Lua's traceback when it has one.
    /// </summary>
    public class LuaScriptException : Exception
    {
        public LuaScriptException(string message) : base(message)
        {
        }
    }
}
