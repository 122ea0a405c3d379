/*
 * Exposes LuaComponent to Lua under the name "LuaComponent", with MonoBehaviour as its base. It
 * has one field, luaName, and methods that forward to the component's Init, trigger, and click
 * handlers. Method callbacks read the instance through GetUnityObjectSelf at stack index 1 and
 * their arguments from index 2 upward. Field accessors go through GetSelf, which raises a Lua
 * error naming the member instead of returning an unusable instance.
 */
using System;
using UnityEngine;
using LuaInterface;
using Object = UnityEngine.Object;

public class LuaComponentWrap
{
    static Type classType = typeof(LuaComponent);

    public static void Register(IntPtr L)
    {
        LuaMethod[] regs = new LuaMethod[]
        {
            new LuaMethod("Init", Init),
            new LuaMethod("OnTriggerExit2D", OnTriggerExit2D),
            new LuaMethod("OnTriggerEnter2D", OnTriggerEnter2D),
            new LuaMethod("AddClick", AddClick),
            new LuaMethod("RemoveClick", RemoveClick),
            new LuaMethod("ClearClick", ClearClick),
            new LuaMethod("New", _CreateLuaComponent),
            new LuaMethod("GetClassType", GetClassType),
            new LuaMethod("__eq", Lua_Eq),
        };

        LuaField[] fields = new LuaField[]
        {
            new LuaField("luaName", get_luaName, set_luaName),
        };

        // Registration must run before Lua scripts index LuaComponent.
        LuaScriptMgr.RegisterLib(L, "LuaComponent", typeof(LuaComponent), regs, fields, typeof(MonoBehaviour));
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateLuaComponent(IntPtr L)
    {
        // LuaComponent has no Lua constructor; Lua must use an instance that already exists on a
        // GameObject.
        LuaDLL.luaL_error(L, "LuaComponent class does not have a constructor function");
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
        LuaScriptMgr.Push(L, classType);
        return 1;
    }

    /// <summary>
    /// Resolves the instance at index 1 and reports a table receiver as an unknown member, and any
    /// other missing receiver as indexing nil.
    /// </summary>
    static LuaComponent GetSelf(IntPtr L, string member)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        LuaComponent obj = (LuaComponent)o;

        if (obj == null)
        {
            LuaTypes types = LuaDLL.lua_type(L, 1);

            if (types == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name " + member);
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index " + member + " on a nil value");
            }
        }

        return obj;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_luaName(IntPtr L)
    {
        LuaComponent obj = GetSelf(L, "luaName");
        LuaScriptMgr.Push(L, obj.luaName);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_luaName(IntPtr L)
    {
        LuaComponent obj = GetSelf(L, "luaName");
        // The assigned value sits at stack index 3, after the instance and the key.
        obj.luaName = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Init(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        LuaComponent obj = (LuaComponent)LuaScriptMgr.GetUnityObjectSelf(L, 1, "LuaComponent");
        obj.Init();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int OnTriggerExit2D(IntPtr L)
    {
        // Lua can fire the trigger handlers by hand; exactly two arguments are required, the
        // component and a Collider2D.
        LuaScriptMgr.CheckArgsCount(L, 2);
        LuaComponent obj = (LuaComponent)LuaScriptMgr.GetUnityObjectSelf(L, 1, "LuaComponent");
        Collider2D collision = (Collider2D)LuaScriptMgr.GetUnityObject(L, 2, typeof(Collider2D));
        obj.OnTriggerExit2D(collision);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int OnTriggerEnter2D(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        LuaComponent obj = (LuaComponent)LuaScriptMgr.GetUnityObjectSelf(L, 1, "LuaComponent");
        Collider2D collision = (Collider2D)LuaScriptMgr.GetUnityObject(L, 2, typeof(Collider2D));
        obj.OnTriggerEnter2D(collision);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AddClick(IntPtr L)
    {
        // AddClick takes a variable number of arguments, so it reads the stack size instead of
        // checking for a fixed count.
        int count = LuaDLL.lua_gettop(L);
        LuaComponent obj = (LuaComponent)LuaScriptMgr.GetUnityObjectSelf(L, 1, "LuaComponent");
        GameObject go = (GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(GameObject));
        LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 3);
        // Arguments after the function become extra parameters: with 5 values on the stack, count
        // - 3 = 2 objects are taken from indexes 4 and 5. With only 3 values, none are taken.
        object[] args = LuaScriptMgr.GetParamsObject(L, 4, count - 3);
        obj.AddClick(go, func, args);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int RemoveClick(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        LuaComponent obj = (LuaComponent)LuaScriptMgr.GetUnityObjectSelf(L, 1, "LuaComponent");
        GameObject go = (GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(GameObject));
        obj.RemoveClick(go);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int ClearClick(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        LuaComponent obj = (LuaComponent)LuaScriptMgr.GetUnityObjectSelf(L, 1, "LuaComponent");
        obj.ClearClick();
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Lua_Eq(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        Object left = LuaScriptMgr.GetLuaObject(L, 1) as Object;
        Object right = LuaScriptMgr.GetLuaObject(L, 2) as Object;
        // As in the LuaCollider binding, non-Unity values become null and compare equal, while
        // destroyed objects compare equal to null.
        bool equal = left == right;
        LuaScriptMgr.Push(L, equal);
        return 1;
    }
}
