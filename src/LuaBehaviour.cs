/*
 * Forwards Unity lifecycle and 3D trigger callbacks to Lua functions named luaName plus "." plus
 * the callback name, using LuaHelp.CallMethod. On Awake it publishes its transform, GameObject and
 * itself into Lua under luaName before calling Lua Awake. Lua click handlers are bound to buttons
 * and kept by button name, so RemoveClick or OnDestroy can dispose them.
 */
using UnityEngine;
using LuaInterface;
using System.Collections.Generic;

public class LuaBehaviour : MonoBehaviour
{
    /// <summary>
    /// Static, so a single successful Init on any instance opens CallMethod for every instance.
    /// </summary>
    [HideInInspector]
    protected static bool initialize = false;


    public string luaName = string.Empty;

    private Dictionary<string, LuaFunction> lua_functions = new Dictionary<string, LuaFunction>();

    /// <summary>
    /// An empty luaName falls back to the GameObject's name; CallMethod later strips "(Clone)" from
    /// it.
    /// </summary>
    public void Init()
    {
        if (luaName == string.Empty)
        {
            if (name != null)
            {
                luaName = name;
            }
            else
            {
                Utils.Output.Error("LuaBehaviour obj not name ");
                return;
            }
        }

        initialize = true;
    }

    protected void Awake()
    {
        Init();

        //注册自身，向lua暴露transform接口 全局变量的方式
        LuaScriptMgr luamgr = LuaMgr.Instance.GetLua();

        if (luamgr != null && initialize)
        {
            // The keys are luaName plus a suffix, such as luaName + ".transform"; they are written
            // only when a Lua manager exists.
            luamgr.lua[luaName + ".transform"] = this.transform;
            luamgr.lua[luaName + ".gameObj"] = this.gameObject;
            luamgr.lua[luaName + ".curIns"] = this;
        }
        // Lua Awake is called after the globals are written, so it can use them.
        CallMethod("Awake");
    }

    protected void Start()
    {
        CallMethod("Start");
    }

    private void Update()
    {
        CallMethod("Update");
    }

    public void FixedUpdate()
    {
        CallMethod("FixedUpdate");
    }

    public void OnTriggerExit(Collider other)
    {
        CallMethod("OnTriggerExit", other);
    }

    public void OnTriggerEnter(Collider other)
    {
        CallMethod("OnTriggerEnter", other);
    }

    public void OnGUI()
    {
        CallMethod("OnGUI");
    }

    protected void OnDestroy()
    {
        CallMethod("OnDestroy");
        ClearClick();
    }

    /// <summary>
    /// Returns null and logs an error before initialization; otherwise returns whatever the Lua
    /// function returns.
    /// </summary>
    protected object[] CallMethod(string func, params object[] args)
    {
        if (!initialize)
        {
            Utils.Output.Error("CallMethod  not init name:",luaName);
            return null;
        }

        return LuaHelp.CallMethod(luaName, func, args);
    }

    public void AddClick(GameObject go, LuaFunction luafunc, params object[] args)
    {
        if (go == null || luafunc == null)
        {
            return;
        }

        // Keyed by button name; a name added again keeps the newer function.
        lua_functions[go.name] = luafunc;

        // The argument array is built once, with the button first: AddClick(btn, f, 3, "x") calls
        // f(btn, 3, "x") on every click. The clicked object o is not used.
        object[] callArgs = new object[args.Length + 1];
        callArgs[0] = go;
        args.CopyTo(callArgs, 1);
        UIEventListener.Get(go).onClick = delegate(GameObject o) { luafunc.Call(callArgs); };
    }

    public void RemoveClick(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        LuaFunction func = null;

        // The lookup is by go.name, so buttons that share a name share one entry.
        if (lua_functions.TryGetValue(go.name, out func))
        {
            lua_functions.Remove(go.name);
            UIEventListener.Get(go).onClick = null;
            func.Dispose();
            func = null;
        }
    }

    public void ClearClick()
    {
        foreach (var de in lua_functions)
        {
            if (de.Value != null)
            {
                de.Value.Dispose();
            }
        }

        lua_functions.Clear();
    }

    //binding event refer to dele
    public void BindingEvent(object obj)
    {
        // The cast throws InvalidCastException unless obj is a LuaFunction; the function is called
        // with no arguments.
        LuaFunction func = (LuaFunction)obj;
        func.Call();
    }
}
