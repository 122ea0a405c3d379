// Stand-in for the ulua LuaInterface runtime, written over KeraLua (native Lua 5.4).
// The three raw Lua calls the bindings make.
using System;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        /// <summary>
        /// Number of values on the stack; in a called C function, its argument count.
        /// </summary>
        public static int lua_gettop(IntPtr L)
        {
            return LuaState.LuaOf(L).GetTop();
        }

        public static LuaTypes lua_type(IntPtr L, int index)
        {
            return (LuaTypes)(int)LuaState.LuaOf(L).Type(index);
        }

        /// <summary>
        /// Raises a Lua error with this message (prefixed with the calling Lua line) and does not
        /// return. It unwinds the C# function as an exception; the bridge that called the function
        /// from Lua hands the message back, and Lua raises it, so no Lua long jump crosses C# code.
        /// </summary>
        public static int luaL_error(IntPtr L, string message)
        {
            throw new LuaErrorException(message);
        }
    }

    /// <summary>
    /// Carries a luaL_error (or a failed argument check) out of a C# function to the bridge.
    /// </summary>
    internal sealed class LuaErrorException : Exception
    {
        public LuaErrorException(string message) : base(message)
        {
        }
    }
}
