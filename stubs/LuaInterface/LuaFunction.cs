// Stand-in for the ulua LuaInterface runtime, written over KeraLua (native Lua 5.4).
// C# handles on Lua values: a function C# can call, and a table C# only carries back to Lua.
using System;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// A Lua value held in the registry for as long as C# keeps it; pushed back to Lua it is the
    /// same value. Dispose frees it; one dropped without Dispose is freed at a later call.
    /// </summary>
    public abstract class LuaBase : IDisposable
    {
        internal readonly LuaState state;
        int reference;

        internal LuaBase(LuaState state, Lua lua, int index)
        {
            this.state = state;
            lua.PushCopy(index);
            reference = lua.Ref(LuaRegistry.Index);
        }

        ~LuaBase()
        {
            if (reference != 0)
            {
                state.ReleaseLater(reference);
            }
        }

        public void Dispose()
        {
            if (reference != 0 && !state.IsClosed)
            {
                state.Native.Unref(LuaRegistry.Index, reference);
            }
            reference = 0;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Pushes the value onto lua's stack (a thread of the same state); nil once disposed.
        /// </summary>
        internal void PushTo(Lua lua)
        {
            if (reference == 0 || state.IsClosed)
            {
                lua.PushNil();
            }
            else
            {
                lua.RawGetInteger(LuaRegistry.Index, reference);
            }
        }
    }

    /// <summary>
    /// A Lua table received by C# (GetVarObject, GetParamsObject, results of a call).
    /// </summary>
    public class LuaTable : LuaBase
    {
        internal LuaTable(LuaState state, Lua lua, int index) : base(state, lua, index)
        {
        }
    }

    /// <summary>
    /// A Lua function C# can call. Call runs it at once; BeginPCall, Push, PCall and EndPCall do the
    /// same in steps. A Lua error in it throws LuaScriptException.
    /// </summary>
    public class LuaFunction : LuaBase
    {
        // Index of the message handler of the call BeginPCall opened; 0 when none is open.
        int handler;

        internal LuaFunction(LuaState state, Lua lua, int index) : base(state, lua, index)
        {
        }

        /// <summary>
        /// Calls the function with these arguments and returns its results.
        /// </summary>
        public object[] Call(params object[] args)
        {
            int top = state.BeginCall();
            try
            {
                PushTo(state.Native);
                int count = args == null ? 0 : args.Length;
                state.Native.CheckStack(count + 1);
                for (int i = 0; i < count; i++)
                {
                    LuaScriptMgr.Push(state.L, args[i]);
                }
                return state.PCall(top, count);
            }
            finally
            {
                state.Native.SetTop(top - 1);
            }
        }

        public void BeginPCall()
        {
            handler = state.BeginCall();
            PushTo(state.Native);
        }

        /// <summary>
        /// Pushes one argument of the call BeginPCall opened.
        /// </summary>
        public void Push(object o)
        {
            state.Native.CheckStack(1);
            LuaScriptMgr.Push(state.L, o);
        }

        /// <summary>
        /// Calls with the pushed arguments and returns the results.
        /// </summary>
        public object[] PCall()
        {
            int top = handler;
            handler = 0;
            return state.PCall(top, state.Native.GetTop() - top - 1);
        }

        /// <summary>
        /// Closes the call: whatever is left of it on the stack is removed.
        /// </summary>
        public void EndPCall()
        {
            if (handler != 0)
            {
                state.Native.SetTop(handler - 1);
                handler = 0;
            }
        }
    }
}
