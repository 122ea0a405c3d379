/*
 * Forwards Unity lifecycle and 2D trigger callbacks to Lua functions named luaName plus "." plus
 * the callback name, always passing this GameObject as the first argument. Unlike LuaBehaviour, it
 * publishes no Lua globals and does not fall back to the object's name. With an empty luaName,
 * callbacks return null without logging. Click handlers are stored and disposed as in
 * LuaBehaviour.
 */
using UnityEngine;
using LuaInterface;
using System.Collections.Generic;

public partial class LuaComponent : MonoBehaviour
{
    /// <summary>
    /// Static and shared by every instance; any Init sets it and nothing shown resets it.
    /// </summary>
    [HideInInspector]
    protected static bool initialize = false;

    public string luaName = string.Empty;

    private Dictionary<string, LuaFunction> lua_functions = new Dictionary<string, LuaFunction>();

    public void Init()
    {
        initialize = true;
    }

    protected void Awake()
    {
        Init();

        // Lua receives the GameObject first, for example Module.Awake(go).
        CallMethod("Awake", gameObject);
    }

    protected void Start()
    {
        CallMethod("Start", gameObject);
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        CallMethod("OnTriggerExit2D", gameObject, other);
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        CallMethod("OnTriggerEnter2D", gameObject, other);
        // DiscoverEnter2D runs after the Lua handler has returned.
        DiscoverEnter2D(other);
    }

    protected void OnDestroy()
    {
        CallMethod("OnDestroy", gameObject);
        ClearClick();
    }

    protected object[] CallMethod(string func, params object[] args)
    {

        // An empty name means no Lua module, so the call is skipped quietly instead of logging.
        if (luaName == string.Empty)
        {
            return null;
        }

        if (!initialize)
        {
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

        // A repeated button name keeps the newer function, as in LuaBehaviour.
        lua_functions[go.name] = luafunc;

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
}
