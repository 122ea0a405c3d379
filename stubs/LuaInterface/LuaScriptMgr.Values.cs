// Stand-in for the ulua LuaInterface runtime, written over KeraLua (native Lua 5.4).
// The static helpers the *Wrap.cs bindings call: publishing a type, checking arguments, and moving
// values between the Lua stack and C#. Numbers, strings and booleans travel as Lua values, a
// LuaFunction or LuaTable as the Lua value itself, null as nil, and every other object (enums and
// structs included) as a userdata.
using System;
using System.Reflection;
using LuaInterface;
using UnityEngine;
using Lua = KeraLua.Lua;
using LuaType = KeraLua.LuaType;

public partial class LuaScriptMgr
{
    static readonly string[] vectorFields = { "x", "y", "z", "w" };

    /// <summary>
    /// Publishes a type to Lua: the global table libName holds the methods, static fields are
    /// read and assigned through it, and the type's userdata serve the methods and fields, then
    /// those registered for baseType and its own base types.
    /// </summary>
    public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
    {
        LuaState.Of(L).Register(LuaState.LuaOf(L), libName, t, regs, fields, baseType);
    }

    /// <summary>
    /// Raises a Lua error unless exactly count arguments were passed.
    /// </summary>
    public static void CheckArgsCount(IntPtr L, int count)
    {
        int top = LuaState.LuaOf(L).GetTop();
        if (top != count)
        {
            throw new LuaErrorException("no overload for method takes '" + top + "' arguments (expected " + count + ")");
        }
    }

    /// <summary>
    /// Pushes any C# value: null (or a destroyed UnityEngine.Object) as nil, numbers, strings
    /// and booleans as Lua values, a LuaFunction or LuaTable as itself, anything else as
    /// userdata. Whole numbers push as Lua integers.
    /// </summary>
    public static void Push(IntPtr L, object o)
    {
        Lua lua = LuaState.LuaOf(L);
        if (IsNull(o))
        {
            lua.PushNil();
            return;
        }
        if (o is Enum)
        {
            PushObject(L, o);
            return;
        }
        switch (Type.GetTypeCode(o.GetType()))
        {
            case TypeCode.String:
                lua.PushString((string)o);
                return;
            case TypeCode.Boolean:
                lua.PushBoolean((bool)o);
                return;
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
                lua.PushInteger(Convert.ToInt64(o));
                return;
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                double d = Convert.ToDouble(o);
                if (Math.Floor(d) == d && Math.Abs(d) < 9007199254740992.0)
                {
                    lua.PushInteger((long)d);
                }
                else
                {
                    lua.PushNumber(d);
                }
                return;
        }
        LuaBase value = o as LuaBase;
        if (value != null)
        {
            if (value.state == LuaState.Of(L))
            {
                value.PushTo(lua);
            }
            else
            {
                lua.PushNil();
            }
            return;
        }
        PushObject(L, o);
    }

    /// <summary>
    /// Pushes an object as userdata (nil for null or a destroyed UnityEngine.Object).
    /// </summary>
    public static void PushObject(IntPtr L, object o)
    {
        if (IsNull(o))
        {
            LuaState.LuaOf(L).PushNil();
            return;
        }
        LuaState.Of(L).PushObject(LuaState.LuaOf(L), o);
    }

    /// <summary>
    /// Pushes a value whose type is known only at run time; the same as Push.
    /// </summary>
    public static void PushVarObject(IntPtr L, object o)
    {
        Push(L, o);
    }

    /// <summary>
    /// Pushes a struct (DateTime, Vector4 ...) as userdata; numbers and strings as with Push.
    /// </summary>
    public static void PushValue(IntPtr L, object o)
    {
        Push(L, o);
    }

    /// <summary>
    /// Pushes a C# array as userdata; Lua reads arr.Length, arr[i] (0-based) and #arr.
    /// </summary>
    public static void PushArray(IntPtr L, Array array)
    {
        PushObject(L, array);
    }

    /// <summary>
    /// A number argument (a numeric string converts); anything else raises a Lua error.
    /// </summary>
    public static double GetNumber(IntPtr L, int index)
    {
        Lua lua = LuaState.LuaOf(L);
        if (!lua.IsNumber(index))
        {
            throw TypeError(lua, index, "number");
        }
        return lua.ToNumber(index);
    }

    /// <summary>
    /// A boolean argument; anything else raises a Lua error.
    /// </summary>
    public static bool GetBoolean(IntPtr L, int index)
    {
        Lua lua = LuaState.LuaOf(L);
        if (lua.Type(index) != LuaType.Boolean)
        {
            throw TypeError(lua, index, "boolean");
        }
        return lua.ToBoolean(index);
    }

    /// <summary>
    /// A string argument: a number converts, nil gives null, anything else raises a Lua error.
    /// </summary>
    public static string GetLuaString(IntPtr L, int index)
    {
        Lua lua = LuaState.LuaOf(L);
        switch (lua.Type(index))
        {
            case LuaType.None:
            case LuaType.Nil:
                return null;
            case LuaType.String:
                return lua.ToString(index, false);
            case LuaType.Number:
                lua.PushCopy(index);
                string s = lua.ToString(-1, false);
                lua.Pop(1);
                return s;
        }
        throw TypeError(lua, index, "string");
    }

    public static string GetString(IntPtr L, int index)
    {
        return GetLuaString(L, index);
    }

    /// <summary>
    /// The C# value of any Lua value: a userdata's object (null once a UnityEngine.Object is
    /// destroyed), a string, a number as double, a boolean, a function as LuaFunction; nil and
    /// tables give null (a table is no C# object; GetVarObject keeps it as a LuaTable).
    /// </summary>
    public static object GetLuaObject(IntPtr L, int index)
    {
        return ToObject(L, index, false);
    }

    /// <summary>
    /// Like GetLuaObject, but a table comes as a LuaTable, so it can go back to Lua unchanged.
    /// </summary>
    public static object GetVarObject(IntPtr L, int index)
    {
        return ToObject(L, index, true);
    }

    static object ToObject(IntPtr L, int index, bool tables)
    {
        Lua lua = LuaState.LuaOf(L);
        switch (lua.Type(index))
        {
            case LuaType.String:
                return lua.ToString(index, false);
            case LuaType.Number:
                return lua.ToNumber(index);
            case LuaType.Boolean:
                return lua.ToBoolean(index);
            case LuaType.Function:
                return new LuaFunction(LuaState.Of(L), lua, index);
            case LuaType.Table:
                return tables ? new LuaTable(LuaState.Of(L), lua, index) : null;
            case LuaType.UserData:
                object o;
                LuaState.Of(L).TryGetObject(lua, index, out o);
                return IsNull(o) ? null : o;
        }
        return null;
    }

    /// <summary>
    /// An argument of the given type: nil gives null; a number converts to an enum or numeric
    /// type; a value of another type raises a Lua error.
    /// </summary>
    public static object GetNetObject(IntPtr L, int index, Type type)
    {
        Lua lua = LuaState.LuaOf(L);
        object o = null;
        switch (lua.Type(index))
        {
            case LuaType.None:
            case LuaType.Nil:
                return null;
            case LuaType.Number:
                double d = lua.ToNumber(index);
                if (type.IsEnum)
                {
                    return Enum.ToObject(type, (long)d);
                }
                if (type.IsPrimitive && type != typeof(bool) && type != typeof(char) && type != typeof(IntPtr) && type != typeof(UIntPtr))
                {
                    return ConvertNumber(d, type);
                }
                o = d;
                break;
            case LuaType.Function:
                if (type.IsAssignableFrom(typeof(LuaFunction)))
                {
                    return new LuaFunction(LuaState.Of(L), lua, index);
                }
                break;
            case LuaType.Table:
                if (type.IsAssignableFrom(typeof(LuaTable)))
                {
                    return new LuaTable(LuaState.Of(L), lua, index);
                }
                break;
            case LuaType.UserData:
                if (LuaState.Of(L).TryGetObject(lua, index, out o) && IsNull(o))
                {
                    return null;
                }
                break;
            case LuaType.String:
            case LuaType.Boolean:
                o = ToObject(L, index, false);
                break;
        }
        if (o == null || !type.IsInstanceOfType(o))
        {
            throw TypeError(lua, index, type.Name);
        }
        return o;
    }

    /// <summary>
    /// A UnityEngine.Object argument of the given type; nil or a destroyed object gives null.
    /// </summary>
    public static UnityEngine.Object GetUnityObject(IntPtr L, int index, Type type)
    {
        return (UnityEngine.Object)GetNetObject(L, index, type);
    }

    /// <summary>
    /// The self of a method call (obj:Method()); nil or a destroyed object raises a Lua error.
    /// </summary>
    public static object GetUnityObjectSelf(IntPtr L, int index, string typeName)
    {
        return GetSelf(L, index, typeName);
    }

    public static object GetNetObjectSelf(IntPtr L, int index, string typeName)
    {
        return GetSelf(L, index, typeName);
    }

    static object GetSelf(IntPtr L, int index, string typeName)
    {
        Lua lua = LuaState.LuaOf(L);
        if (lua.Type(index) != LuaType.UserData)
        {
            throw new LuaErrorException("method of " + typeName + " called on a " + lua.TypeName(index) + " value (use obj:Method())");
        }
        object o = GetLuaObject(L, index);
        if (o == null)
        {
            throw new LuaErrorException("attempt to call a method of a destroyed " + typeName);
        }
        return o;
    }

    /// <summary>
    /// A function argument; nil gives null, anything else raises a Lua error.
    /// </summary>
    public static LuaFunction GetLuaFunction(IntPtr L, int index)
    {
        return (LuaFunction)GetNetObject(L, index, typeof(LuaFunction));
    }

    /// <summary>
    /// The count arguments from start on, as GetVarObject reads them.
    /// </summary>
    public static object[] GetParamsObject(IntPtr L, int start, int count)
    {
        object[] list = new object[Math.Max(count, 0)];
        for (int i = 0; i < list.Length; i++)
        {
            list[i] = GetVarObject(L, start + i);
        }
        return list;
    }

    public static Vector2 GetVector2(IntPtr L, int index)
    {
        float[] v = GetVectorFields(L, index);
        return new Vector2(v[0], v[1]);
    }

    public static Vector4 GetVector4(IntPtr L, int index)
    {
        float[] v = GetVectorFields(L, index);
        return new Vector4(v[0], v[1], v[2], v[3]);
    }

    // x, y, z, w of a Lua table or of a userdata struct (missing ones are 0).
    static float[] GetVectorFields(IntPtr L, int index)
    {
        Lua lua = LuaState.LuaOf(L);
        index = lua.AbsIndex(index);
        float[] v = new float[4];
        if (lua.Type(index) == LuaType.Table)
        {
            for (int i = 0; i < 4; i++)
            {
                lua.PushString(vectorFields[i]);
                lua.RawGet(index);
                v[i] = (float)lua.ToNumber(-1);
                lua.Pop(1);
            }
            return v;
        }
        object o = GetLuaObject(L, index);
        if (o == null || o.GetType().GetField("x") == null)
        {
            throw TypeError(lua, index, "vector");
        }
        for (int i = 0; i < 4; i++)
        {
            FieldInfo field = o.GetType().GetField(vectorFields[i]);
            if (field != null)
            {
                v[i] = Convert.ToSingle(field.GetValue(o));
            }
        }
        return v;
    }

    /// <summary>
    /// A Lua table of numbers as a T[] (or a T[] userdata as it is); nil gives null.
    /// </summary>
    public static T[] GetArrayNumber<T>(IntPtr L, int index)
    {
        return GetArray<T>(L, index);
    }

    /// <summary>
    /// A Lua table as a T[], each element read as GetNetObject reads T (or a T[] userdata).
    /// </summary>
    public static T[] GetArrayObject<T>(IntPtr L, int index)
    {
        return GetArray<T>(L, index);
    }

    static T[] GetArray<T>(IntPtr L, int index)
    {
        Lua lua = LuaState.LuaOf(L);
        index = lua.AbsIndex(index);
        if (lua.Type(index) != LuaType.Table)
        {
            return (T[])GetNetObject(L, index, typeof(T[]));
        }
        T[] array = new T[lua.RawLen(index)];
        for (int i = 0; i < array.Length; i++)
        {
            lua.RawGetInteger(index, i + 1);
            array[i] = (T)GetNetObject(L, lua.GetTop(), typeof(T));
            lua.Pop(1);
        }
        return array;
    }

    static object ConvertNumber(double d, Type type)
    {
        if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
        {
            return Convert.ChangeType(d, type);
        }
        return Convert.ChangeType(Math.Truncate(d), type);
    }

    // True for null and for a destroyed UnityEngine.Object (its == says null).
    static bool IsNull(object o)
    {
        return o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null);
    }

    static LuaErrorException TypeError(Lua lua, int index, string expected)
    {
        return new LuaErrorException("bad argument #" + index + " (" + expected + " expected, got " + lua.TypeName(index) + ")");
    }
}
