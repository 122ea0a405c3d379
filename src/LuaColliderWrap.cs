/*
 * Exposes LuaCollider to Lua under the name "LuaCollider", with MonoBehaviour as its base. Lua
 * calls arrive as LuaCSFunction callbacks that read their arguments from the Lua stack, forward
 * them to the static factories, the delete method or the fields of LuaCollider, and push results
 * back. The value each callback returns is the number of results it left on the stack. Field
 * getters and setters all resolve their instance through GetSelf, so a bad receiver raises a Lua
 * error that names the member.
 */
using System;
using UnityEngine;
using LuaInterface;
using Object = UnityEngine.Object;

public class LuaColliderWrap
{
    static Type classType = typeof(LuaCollider);

    public static void Register(IntPtr L)
    {
        // Each entry binds a Lua-visible name to the static callback below it; "__eq" makes == in
        // Lua use Lua_Eq.
        LuaMethod[] regs = new LuaMethod[]
        {
            new LuaMethod("GetCircleCollider", GetCircleCollider),
            new LuaMethod("GetRectangleCollider", GetRectangleCollider),
            new LuaMethod("DeleteLuaCollider", DeleteLuaCollider),
            new LuaMethod("New", _CreateLuaCollider),
            new LuaMethod("GetClassType", GetClassType),
            new LuaMethod("__eq", Lua_Eq),
        };

        LuaField[] fields = new LuaField[]
        {
            new LuaField("onDiscover", get_onDiscover, set_onDiscover),
            new LuaField("onStay", get_onStay, set_onStay),
            new LuaField("onUpdate", get_onUpdate, set_onUpdate),
            new LuaField("onRoadDiscover", get_onRoadDiscover, set_onRoadDiscover),
            new LuaField("boxCollider", get_boxCollider, set_boxCollider),
            new LuaField("circleCollider", get_circleCollider, set_circleCollider),
        };

        // Registration must run before any script touches LuaCollider; the fields array becomes
        // Lua property access with separate get and set callbacks.
        LuaScriptMgr.RegisterLib(L, "LuaCollider", typeof(LuaCollider), regs, fields, typeof(MonoBehaviour));
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateLuaCollider(IntPtr L)
    {
        // LuaCollider is a component, so Lua must obtain one through GetCircleCollider or
        // GetRectangleCollider; calling New raises a Lua error.
        LuaDLL.luaL_error(L, "LuaCollider class does not have a constructor function");
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
        LuaScriptMgr.Push(L, classType);
        return 1;
    }

    /// <summary>
    /// Stack index 1 holds the instance being indexed. When it yields no object, the error text
    /// depends on its Lua type: a table gives "unknown member name", anything else, such as nil,
    /// gives "attempt to index ... on a nil value".
    /// </summary>
    static LuaCollider GetSelf(IntPtr L, string member)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        LuaCollider obj = (LuaCollider)o;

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
    static int get_onDiscover(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onDiscover");
        LuaScriptMgr.Push(L, obj.onDiscover);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_onStay(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onStay");
        LuaScriptMgr.Push(L, obj.onStay);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_onUpdate(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onUpdate");
        LuaScriptMgr.Push(L, obj.onUpdate);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_onRoadDiscover(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onRoadDiscover");
        LuaScriptMgr.Push(L, obj.onRoadDiscover);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_boxCollider(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "boxCollider");
        // The cast to UnityEngine.Object picks the Push overload for Unity objects.
        LuaScriptMgr.Push(L, (Object)obj.boxCollider);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_circleCollider(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "circleCollider");
        LuaScriptMgr.Push(L, (Object)obj.circleCollider);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_onDiscover(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onDiscover");
        // In a field setter the stack holds the instance at index 1 and the assigned value at
        // index 3, so the value is read from 3.
        obj.onDiscover = LuaScriptMgr.GetLuaFunction(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_onStay(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onStay");
        obj.onStay = LuaScriptMgr.GetLuaFunction(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_onUpdate(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onUpdate");
        obj.onUpdate = LuaScriptMgr.GetLuaFunction(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_onRoadDiscover(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "onRoadDiscover");
        obj.onRoadDiscover = LuaScriptMgr.GetLuaFunction(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_boxCollider(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "boxCollider");
        // Assigning a collider here only changes the reference; it does not add the component to
        // the GameObject or set it as a trigger.
        obj.boxCollider = (BoxCollider2D)LuaScriptMgr.GetUnityObject(L, 3, typeof(BoxCollider2D));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_circleCollider(IntPtr L)
    {
        LuaCollider obj = GetSelf(L, "circleCollider");
        obj.circleCollider = (CircleCollider2D)LuaScriptMgr.GetUnityObject(L, 3, typeof(CircleCollider2D));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetCircleCollider(IntPtr L)
    {
        // Requires exactly three arguments: GameObject, radius and name. The radius arrives as a
        // Lua number and is narrowed to float.
        LuaScriptMgr.CheckArgsCount(L, 3);
        GameObject go = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
        float radius = (float)LuaScriptMgr.GetNumber(L, 2);
        string name = LuaScriptMgr.GetLuaString(L, 3);
        LuaCollider result = LuaCollider.GetCircleCollider(go, radius, name);
        LuaScriptMgr.Push(L, (Object)result);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetRectangleCollider(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 4);
        GameObject go = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
        // The Rect is read as a boxed .NET object, not as a Lua table. For example, Rect(5, 5, 2,
        // 3) with offset (1, 0) produces a box of size (2, 3) centred at (1, 0).
        Rect rect = (Rect)LuaScriptMgr.GetNetObject(L, 2, typeof(Rect));
        Vector2 offset = LuaScriptMgr.GetVector2(L, 3);
        string name = LuaScriptMgr.GetLuaString(L, 4);
        LuaCollider result = LuaCollider.GetRectangleCollider(go, rect, offset, name);
        LuaScriptMgr.Push(L, (Object)result);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int DeleteLuaCollider(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        // The argument is the LuaCollider returned by a factory, not its GameObject.
        LuaCollider coll = (LuaCollider)LuaScriptMgr.GetUnityObject(L, 1, typeof(LuaCollider));
        LuaCollider.DeleteLuaCollider(coll);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Lua_Eq(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        Object left = LuaScriptMgr.GetLuaObject(L, 1) as Object;
        Object right = LuaScriptMgr.GetLuaObject(L, 2) as Object;
        // Values that are not Unity objects become null through the as cast, so two such values
        // compare equal. Unity's == also treats a destroyed object as equal to null.
        bool equal = left == right;
        LuaScriptMgr.Push(L, equal);
        return 1;
    }
}
