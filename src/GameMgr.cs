/*
 * Links a Unity object to a Lua table whose name is given once through Init, and publishes the
 * object's transform, GameObject and the instance itself into the Lua state under that name.
 * CallMethod and CallCacheMethod then forward calls to LuaHelp under the same name, and both
 * refuse to run until Init has happened. Click handlers written in Lua are attached through
 * UIEventListener and stored by GameObject name so they can later be detached and disposed.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class GameMgr : MonoBehaviour
{
    private bool initialize = false;
    private string luaMgrName = string.Empty;

    private Dictionary<string, LuaFunction> lua_functions = new Dictionary<string, LuaFunction>();

    /// <summary>
    /// The name must be set first because InitLuaBaseData builds its Lua keys from it.
    /// </summary>
    protected void Init(string luaMgrName)
    {
        SetLuaMgrName(luaMgrName);

        InitLuaBaseData();
    }

    /// <summary>
    /// Only the first name sticks; a later call logs an error and keeps the existing name.
    /// </summary>
    void SetLuaMgrName(string luaMgrName)
    {
        if (this.luaMgrName == string.Empty)
        {
            this.luaMgrName = luaMgrName;
        }
        else
        {
            Utils.Output.Error("LuaBehaviour obj have name:" + this.luaMgrName);
            return;
        }
    }
    
    void InitLuaBaseData()
    {
        this.initialize = true;

        LuaScriptMgr lua_mgr = LuaMgr.Instance.GetLua();
        if (lua_mgr != null && initialize)
        {
            LuaState lua = lua_mgr.lua;
            // For example, the name "LoadingScene" produces the keys "LoadingScene.transform",
            // "LoadingScene.gameObj" and "LoadingScene.curIns".
            lua[luaMgrName + ".transform"] = transform;
            lua[luaMgrName + ".gameObj"] = gameObject;
            lua[luaMgrName + ".curIns"] = this;
        }
    }

	/// <summary>
	/// Returns null before Init; otherwise returns whatever LuaHelp yields for the Lua function
	/// named func in this object's table.
	/// </summary>
	protected object[] CallMethod(string func, params object[] args)
    {
        if (!initialize)
        {
            Utils.Output.Error("CallMethod  not init name:", luaMgrName);
            return null;
        }

        return LuaHelp.CallMethod(luaMgrName, func, args);
	}

    protected object[] CallCacheMethod(string func)
    {
        if (!initialize)
        {
            Utils.Output.Error("CallMethod  not init name:", luaMgrName);
            return null;
        }

        return LuaHelp.CallCacheMethod(luaMgrName, func);
    }

    public void BindingEvent(object obj)
    {
        // A cast is used, so any argument that is not a LuaFunction throws InvalidCastException.
        LuaFunction func = (LuaFunction)obj;
        func.Call();
    }

    public void AddClick(GameObject go, LuaFunction luafunc, params object[] args)
    {
        if (go == null || luafunc == null)
        {
            return;
        }

        // Keyed by GameObject name, so only one handler per name can be tracked; a name added
        // again keeps the newer function.
        lua_functions[go.name] = luafunc;
        // Assignment replaces any earlier onClick on this object, and the Lua function receives
        // two arguments: the clicked object and the args array.
        UIEventListener.Get(go).onClick = delegate(GameObject o)
        {
            luafunc.Call(new object[] { go, args });
        };
    }

    public void RemoveClick(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        LuaFunction luafunc = null;
        // Removal clears the NGUI onClick delegate and disposes the stored Lua function.
        if (lua_functions.TryGetValue(go.name, out luafunc))
        {
            lua_functions.Remove(go.name);
            UIEventListener.Get(go).onClick = null;
            luafunc.Dispose();
            luafunc = null;
        }
    }

    /// <summary>
    /// Disposes every stored function but leaves the onClick delegates on their GameObjects in
    /// place.
    /// </summary>
    public void ClearClick()
    {
        foreach (var pair in lua_functions)
        {
            if (pair.Value != null)
            {
                pair.Value.Dispose();
            }
        }
        lua_functions.Clear();
    }
}
