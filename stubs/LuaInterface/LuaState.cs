// Stand-in for the ulua LuaInterface runtime, written over KeraLua (native Lua 5.4).
// One Lua state: the native state with Lua's standard libraries, the table of C# objects that
// userdata stand for, the types RegisterLib published with their metatables, the bridge that runs
// C# functions for Lua, and protected calls from C# into Lua.
//
// Lua errors never long-jump over C# frames: on this runtime, a lua_error that skips managed frames
// leaves the thread's frame chain stale, and the next C# exception aborts the process. So a C#
// function returns an error mark and its message instead, and a small Lua wrapper raises the error.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public class LuaState
    {
        // Every metatable made here holds Marker = true, so a userdata of ours is told from others.
        const string Marker = "__luainterface";
        // Metatable of objects whose type (and its base types) no RegisterLib published.
        const string ObjectMeta = "LuaInterface.object";

        // Returned first by a C# function that failed; its message follows.
        static readonly IntPtr ErrorMark = new IntPtr(0x4C7545);

        // get/set read and write a dotted path ("a.b.c") with Lua's own indexing, run under pcall;
        // wrap turns a C function into a Lua function that raises the error such a function returns.
        const string HelperChunk = @"
local ERR = ...
local type, gmatch, match, rawequal, error, G = type, string.gmatch, string.match, rawequal, error, _G
local function check(first, ...)
    if rawequal(first, ERR) then error((...), 2) end
    return first, ...
end
local function wrap(f)
    return function(...) return check(f(...)) end
end
local function get(path)
    local v = G
    for name in gmatch(path, '[^%.]+') do
        local t = type(v)
        if t ~= 'table' and t ~= 'userdata' then return nil end
        v = v[name]
    end
    return v
end
local function set(path, value)
    local parent, key = match(path, '^(.*)%.([^%.]+)$')
    if not parent then G[path] = value return end
    local t = get(parent)
    if type(t) == 'table' or type(t) == 'userdata' then t[key] = value end
end
return get, set, wrap";

        static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();

        // The bridges every state shares; these static fields keep the delegates alive.
        static readonly KeraLua.LuaFunction messageHandler = MessageHandler;
        static readonly KeraLua.LuaFunction gc = L => Invoke(L, CollectObject);
        static readonly KeraLua.LuaFunction toString = L => Invoke(L, ObjectToString);
        static readonly KeraLua.LuaFunction equals = L => Invoke(L, ObjectEquals);
        static readonly KeraLua.LuaFunction objectIndex = L => Invoke(L, ObjectIndex);
        static readonly KeraLua.LuaFunction length = L => Invoke(L, ObjectLength);

        readonly IntPtr handle;
        // This state's bridges (one per registered C# function), kept alive with the state.
        readonly List<KeraLua.LuaFunction> bridges = new List<KeraLua.LuaFunction>();
        readonly List<object> objects = new List<object>();
        readonly Stack<int> freeHandles = new Stack<int>();
        readonly Dictionary<Type, ClassReg> classes = new Dictionary<Type, ClassReg>();
        readonly Dictionary<Type, ClassReg> classOfType = new Dictionary<Type, ClassReg>();
        // References of LuaFunction / LuaTable objects finalized without Dispose, freed on the next call.
        readonly ConcurrentQueue<int> deadRefs = new ConcurrentQueue<int>();
        readonly int getPathRef;
        readonly int setPathRef;
        readonly int wrapRef;

        sealed class ClassReg
        {
            public Type Type;
            public Type BaseType;
            public string LibName;
            public string MetaName;
            public int LibRef;
            public Dictionary<string, LuaField> Fields = new Dictionary<string, LuaField>();
        }

        public LuaState()
        {
            Native = new Lua(true);
            Native.Encoding = Encoding.UTF8;
            handle = Native.Handle;
            states[handle] = this;

            ThrowIfError(Native.LoadString(HelperChunk, "=LuaInterface"), 0);
            Native.PushLightUserData(ErrorMark);
            ThrowIfError(Native.PCall(1, 3, 0), 0);
            wrapRef = Native.Ref(LuaRegistry.Index);
            setPathRef = Native.Ref(LuaRegistry.Index);
            getPathRef = Native.Ref(LuaRegistry.Index);

            NewMetaTable(Native, ObjectMeta, objectIndex, null, equals);
            PushWrapped(Native, length);
            Native.SetField(-2, "__len");
            Native.Pop(1);
        }

        /// <summary>
        /// The native state (lua_State*) that C functions receive as L.
        /// </summary>
        public IntPtr L
        {
            get { return handle; }
        }

        public bool IsClosed { get; private set; }

        internal Lua Native { get; private set; }

        /// <summary>
        /// The value at a dotted path of globals, read and written with Lua's indexing (metamethods
        /// included). Reading a missing path gives null; setting creates no table: when a table along
        /// the path is missing, nothing is set.
        /// </summary>
        public object this[string path]
        {
            get
            {
                int handler = BeginCall();
                Native.RawGetInteger(LuaRegistry.Index, getPathRef);
                Native.PushString(path);
                object[] results = PCall(handler, 1);
                return results.Length > 0 ? results[0] : null;
            }
            set
            {
                int handler = BeginCall();
                Native.RawGetInteger(LuaRegistry.Index, setPathRef);
                Native.PushString(path);
                LuaScriptMgr.Push(handle, value);
                PCall(handler, 2);
            }
        }

        /// <summary>
        /// Closes the native state; Lua's collector frees every userdata's object handle first.
        /// </summary>
        public void Close()
        {
            if (IsClosed)
            {
                return;
            }
            Native.Close();
            IsClosed = true;
            states.Remove(handle);
            objects.Clear();
            freeHandles.Clear();
        }

        /// <summary>
        /// The KeraLua wrapper of L (the main state or a coroutine), with UTF-8 strings.
        /// </summary>
        internal static Lua LuaOf(IntPtr L)
        {
            Lua lua = Lua.FromIntPtr(L);
            if (lua == null)
            {
                throw new InvalidOperationException("not a live Lua state");
            }
            lua.Encoding = Encoding.UTF8;
            return lua;
        }

        internal static LuaState Of(IntPtr L)
        {
            LuaState state;
            if (!states.TryGetValue(LuaOf(L).MainThread.Handle, out state))
            {
                throw new InvalidOperationException("this Lua state belongs to no LuaScriptMgr");
            }
            return state;
        }

        /// <summary>
        /// Runs a C# function called from Lua. A luaL_error, a failed check or any exception comes
        /// back as two results, the error mark and the message, which the Lua wrapper raises.
        /// </summary>
        internal static int Invoke(IntPtr L, LuaCSFunction function)
        {
            string error;
            try
            {
                return function(L);
            }
            catch (LuaErrorException e)
            {
                error = e.Message;
            }
            catch (LuaScriptException e)
            {
                error = e.Message;
            }
            catch (Exception e)
            {
                error = e.ToString();
            }
            Lua lua = LuaOf(L);
            lua.CheckStack(2);
            lua.PushLightUserData(ErrorMark);
            lua.PushString(error);
            return 2;
        }

        /// <summary>
        /// Pushes a Lua function that runs the C# function through Invoke and raises the errors it
        /// returns; the bridge lives as long as this state.
        /// </summary>
        internal void PushFunction(Lua lua, LuaCSFunction function)
        {
            KeraLua.LuaFunction bridge = L => Invoke(L, function);
            bridges.Add(bridge);
            PushWrapped(lua, bridge);
        }

        // Pushes wrap(bridge): a Lua function raising the error a bridge returns.
        void PushWrapped(Lua lua, KeraLua.LuaFunction bridge)
        {
            lua.RawGetInteger(LuaRegistry.Index, wrapRef);
            lua.PushCFunction(bridge);
            lua.Call(1, 1);
        }

        // Adds a traceback to an error message; the handler of every protected call made here.
        static int MessageHandler(IntPtr L)
        {
            try
            {
                Lua lua = LuaOf(L);
                LuaType type = lua.Type(1);
                string message = type == LuaType.String || type == LuaType.Number
                    ? lua.ToString(1, false) : "(error object is a " + lua.TypeName(type) + " value)";
                lua.Traceback(lua, message, 1);
            }
            catch (Exception)
            {
            }
            return 1;
        }

        /// <summary>
        /// Starts a protected call on the main stack: frees dead references and pushes the message
        /// handler, whose index it returns. Push the function and its arguments, then call PCall.
        /// </summary>
        internal int BeginCall()
        {
            if (IsClosed)
            {
                throw new LuaScriptException("the Lua state is closed");
            }
            int reference;
            while (deadRefs.TryDequeue(out reference))
            {
                Native.Unref(LuaRegistry.Index, reference);
            }
            Native.CheckStack(8);
            Native.PushCFunction(messageHandler);
            return Native.GetTop();
        }

        /// <summary>
        /// Calls the function under the top nargs values; its results come back as C# values, and
        /// the stack is left as it was before BeginCall. A Lua error throws LuaScriptException.
        /// </summary>
        internal object[] PCall(int handler, int nargs)
        {
            ThrowIfError(Native.PCall(nargs, -1, handler), handler - 1);
            object[] results = new object[Native.GetTop() - handler];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = LuaScriptMgr.GetVarObject(handle, handler + 1 + i);
            }
            Native.SetTop(handler - 1);
            return results;
        }

        void ThrowIfError(LuaStatus status, int top)
        {
            if (status != LuaStatus.OK)
            {
                string message = Native.ToString(-1, false) ?? "Lua error " + status;
                Native.SetTop(top);
                throw new LuaScriptException(message);
            }
        }

        /// <summary>
        /// Runs a chunk of Lua source or bytecode (a UTF-8 byte order mark is skipped) and returns
        /// its results.
        /// </summary>
        internal object[] DoBuffer(byte[] chunk, string chunkName)
        {
            if (chunk.Length >= 3 && chunk[0] == 0xEF && chunk[1] == 0xBB && chunk[2] == 0xBF)
            {
                chunk = chunk.AsSpan(3).ToArray();
            }
            int handler = BeginCall();
            ThrowIfError(Native.LoadBuffer(chunk, chunkName), handler - 1);
            return PCall(handler, 0);
        }

        /// <summary>
        /// Runs a C# function as a protected Lua call, so Lua errors it raises become a
        /// LuaScriptException.
        /// </summary>
        internal void CallProtected(LuaCSFunction function)
        {
            int handler = BeginCall();
            PushFunction(Native, function);
            PCall(handler, 0);
        }

        /// <summary>
        /// Calls the function at a dotted path; null when there is no function there.
        /// </summary>
        internal object[] Call(string path, object[] args)
        {
            int handler = BeginCall();
            if (!PushPath(path, handler))
            {
                return null;
            }
            int count = args == null ? 0 : args.Length;
            Native.CheckStack(count + 1);
            for (int i = 0; i < count; i++)
            {
                LuaScriptMgr.Push(handle, args[i]);
            }
            return PCall(handler, count);
        }

        /// <summary>
        /// The function at a dotted path, kept as a LuaFunction; null when there is none.
        /// </summary>
        internal LuaFunction GetFunction(string path)
        {
            int handler = BeginCall();
            if (!PushPath(path, handler))
            {
                return null;
            }
            LuaFunction function = new LuaFunction(this, Native, -1);
            Native.SetTop(handler - 1);
            return function;
        }

        // Leaves the function at path above the handler and returns true, or restores the stack.
        bool PushPath(string path, int handler)
        {
            Native.RawGetInteger(LuaRegistry.Index, getPathRef);
            Native.PushString(path);
            ThrowIfError(Native.PCall(1, 1, handler), handler - 1);
            if (Native.Type(-1) == LuaType.Function)
            {
                return true;
            }
            Native.SetTop(handler - 1);
            return false;
        }

        internal void ReleaseLater(int reference)
        {
            if (!IsClosed)
            {
                deadRefs.Enqueue(reference);
            }
        }

        /// <summary>
        /// Publishes a C# type: the global table libName holds its methods, and static fields go
        /// through that table's metatable; userdata of the type (or a subclass) get a metatable that
        /// serves its methods and fields, then those of the baseType chain.
        /// </summary>
        internal void Register(Lua lua, string libName, Type type, LuaMethod[] methods, LuaField[] fields, Type baseType)
        {
            ClassReg reg = new ClassReg();
            reg.Type = type;
            reg.BaseType = baseType;
            reg.LibName = libName;
            reg.MetaName = "LuaInterface." + type.FullName;
            foreach (LuaField field in fields ?? new LuaField[0])
            {
                reg.Fields[field.name] = field;
            }
            LuaCSFunction eq = null;

            lua.NewTable();
            foreach (LuaMethod method in methods ?? new LuaMethod[0])
            {
                if (method.name == "__eq")
                {
                    eq = method.func;
                    continue;
                }
                PushFunction(lua, method.func);
                lua.SetField(-2, method.name);
            }
            KeraLua.LuaFunction index = L => Invoke(L, l => Index(l, reg));
            KeraLua.LuaFunction newIndex = L => Invoke(L, l => NewIndex(l, reg));
            bridges.Add(index);
            bridges.Add(newIndex);
            lua.NewTable();
            PushWrapped(lua, index);
            lua.SetField(-2, "__index");
            PushWrapped(lua, newIndex);
            lua.SetField(-2, "__newindex");
            lua.SetMetaTable(-2);
            lua.PushCopy(-1);
            reg.LibRef = lua.Ref(LuaRegistry.Index);
            lua.PushGlobalTable();
            lua.Insert(-2);
            lua.PushString(libName);
            lua.Insert(-2);
            lua.RawSet(-3);
            lua.Pop(1);

            KeraLua.LuaFunction eqBridge = equals;
            if (eq != null)
            {
                eqBridge = L => Invoke(L, eq);
                bridges.Add(eqBridge);
            }
            NewMetaTable(lua, reg.MetaName, index, newIndex, eqBridge);
            lua.Pop(1);

            classes[type] = reg;
            classOfType.Clear();
        }

        // Pushes the named metatable of a userdata kind, filled with the shared entries. (__gc is
        // the bare bridge: it raises nothing.)
        void NewMetaTable(Lua lua, string name, KeraLua.LuaFunction index, KeraLua.LuaFunction newIndex, KeraLua.LuaFunction eq)
        {
            lua.NewMetaTable(name);
            lua.PushBoolean(true);
            lua.SetField(-2, Marker);
            lua.PushCFunction(gc);
            lua.SetField(-2, "__gc");
            PushWrapped(lua, toString);
            lua.SetField(-2, "__tostring");
            PushWrapped(lua, eq);
            lua.SetField(-2, "__eq");
            PushWrapped(lua, index);
            lua.SetField(-2, "__index");
            if (newIndex != null)
            {
                PushWrapped(lua, newIndex);
                lua.SetField(-2, "__newindex");
            }
        }

        // The registration serving a type: its own, or that of its nearest registered base class.
        ClassReg ClassOf(Type type)
        {
            ClassReg reg;
            if (!classOfType.TryGetValue(type, out reg))
            {
                for (Type t = type; t != null && reg == null; t = t.BaseType)
                {
                    classes.TryGetValue(t, out reg);
                }
                classOfType[type] = reg;
            }
            return reg;
        }

        ClassReg BaseOf(ClassReg reg)
        {
            if (reg.BaseType == null || reg.BaseType == reg.Type)
            {
                return null;
            }
            ClassReg next = ClassOf(reg.BaseType);
            return next == reg ? null : next;
        }

        // __index of a registered type's userdata and of its library table: (self, key).
        int Index(IntPtr L, ClassReg reg)
        {
            Lua lua = LuaOf(L);
            if (lua.Type(2) != LuaType.String)
            {
                return 0;
            }
            string key = lua.ToString(2, false);
            for (ClassReg r = reg; r != null; r = BaseOf(r))
            {
                lua.RawGetInteger(LuaRegistry.Index, r.LibRef);
                lua.PushString(key);
                if (lua.RawGet(-2) != LuaType.Nil)
                {
                    return 1;
                }
                lua.SetTop(2);
                LuaField field;
                if (r.Fields.TryGetValue(key, out field) && field.getter != null)
                {
                    return field.getter(L);
                }
            }
            return 0;
        }

        // __newindex of a registered type's userdata and of its library table: (self, key, value).
        // A library table takes unknown keys as plain entries; a userdata refuses them.
        int NewIndex(IntPtr L, ClassReg reg)
        {
            Lua lua = LuaOf(L);
            string key = lua.Type(2) == LuaType.String ? lua.ToString(2, false) : null;
            for (ClassReg r = reg; r != null && key != null; r = BaseOf(r))
            {
                LuaField field;
                if (r.Fields.TryGetValue(key, out field))
                {
                    if (field.setter == null)
                    {
                        throw new LuaErrorException("field '" + key + "' of " + reg.LibName + " is read-only");
                    }
                    return field.setter(L);
                }
            }
            if (lua.Type(1) != LuaType.Table)
            {
                throw new LuaErrorException(reg.LibName + " has no field '" + key + "' to set");
            }
            lua.SetTop(3);
            lua.RawSet(1);
            return 0;
        }

        /// <summary>
        /// Pushes a C# object as a new userdata holding a handle into the object table.
        /// </summary>
        internal void PushObject(Lua lua, object o)
        {
            int h;
            if (freeHandles.Count > 0)
            {
                h = freeHandles.Pop();
                objects[h] = o;
            }
            else
            {
                h = objects.Count;
                objects.Add(o);
            }
            Marshal.WriteInt32(lua.NewUserData(sizeof(int)), h);
            ClassReg reg = ClassOf(o.GetType());
            lua.GetMetaTable(reg != null ? reg.MetaName : ObjectMeta);
            lua.SetMetaTable(-2);
        }

        /// <summary>
        /// The C# object behind a userdata of ours at index; false for any other value.
        /// </summary>
        internal bool TryGetObject(Lua lua, int index, out object o)
        {
            o = null;
            if (lua.Type(index) != LuaType.UserData || !lua.GetMetaTable(index))
            {
                return false;
            }
            lua.PushString(Marker);
            bool ours = lua.RawGet(-2) == LuaType.Boolean;
            lua.Pop(2);
            if (ours)
            {
                o = objects[Marshal.ReadInt32(lua.ToUserData(index))];
            }
            return ours;
        }

        static int CollectObject(IntPtr L)
        {
            LuaState state = Of(L);
            int h = Marshal.ReadInt32(LuaOf(L).ToUserData(1));
            if (h >= 0 && h < state.objects.Count)
            {
                state.objects[h] = null;
                state.freeHandles.Push(h);
            }
            return 0;
        }

        static int ObjectToString(IntPtr L)
        {
            object o = LuaScriptMgr.GetLuaObject(L, 1);
            LuaOf(L).PushString(o == null ? "null" : o.ToString());
            return 1;
        }

        static int ObjectEquals(IntPtr L)
        {
            LuaOf(L).PushBoolean(object.Equals(LuaScriptMgr.GetLuaObject(L, 1), LuaScriptMgr.GetLuaObject(L, 2)));
            return 1;
        }

        // __index of unregistered objects: a C# array answers Length and its 0-based elements; any
        // other object its public fields and properties, read-only (v.x of a Vector4, d.Year ...).
        static int ObjectIndex(IntPtr L)
        {
            Lua lua = LuaOf(L);
            object o = LuaScriptMgr.GetLuaObject(L, 1);
            Array array = o as Array;
            if (array != null && lua.Type(2) == LuaType.Number)
            {
                long i = (long)lua.ToNumber(2);
                if (i < 0 || i >= array.Length)
                {
                    return 0;
                }
                LuaScriptMgr.Push(L, array.GetValue(i));
                return 1;
            }
            if (o == null || lua.Type(2) != LuaType.String)
            {
                return 0;
            }
            string key = lua.ToString(2, false);
            System.Reflection.FieldInfo field = o.GetType().GetField(key);
            if (field != null)
            {
                LuaScriptMgr.Push(L, field.GetValue(o));
                return 1;
            }
            System.Reflection.PropertyInfo property = o.GetType().GetProperty(key);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                LuaScriptMgr.Push(L, property.GetValue(o));
                return 1;
            }
            return 0;
        }

        static int ObjectLength(IntPtr L)
        {
            System.Collections.ICollection c = LuaScriptMgr.GetLuaObject(L, 1) as System.Collections.ICollection;
            LuaOf(L).PushInteger(c == null ? 0 : c.Count);
            return 1;
        }
    }
}
