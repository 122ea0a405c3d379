// Stand-in for the ulua LuaInterface runtime, written over KeraLua (native Lua 5.4).
// The script manager: one Lua state with the project's bindings, running the game's Lua files and
// calling its Lua functions by name. Global namespace, as its callers have it (src/LuaMgr.cs names
// LuaScriptMgr without using LuaInterface).
using System.Collections.Generic;
using System.IO;
using System.Text;
using LuaInterface;

public partial class LuaScriptMgr
{
    /// <summary>
    /// The Lua state, with Lua's standard libraries open.
    /// </summary>
    public LuaState lua;

    readonly Dictionary<string, LuaFunction> cachedFunctions = new Dictionary<string, LuaFunction>();

    public LuaScriptMgr()
    {
        lua = new LuaState();
    }

    /// <summary>
    /// Publishes the project's bindings (LuaBinder.Bind) and lets require find modules where
    /// Util.LuaPath puts the scripts ("a.b" is the file a/b.lua).
    /// </summary>
    public void Start()
    {
        lua["package.path"] = Util.LuaPath("?.lua") + ";" + lua["package.path"];
        lua.CallProtected(L =>
        {
            LuaBinder.Bind(L);
            return 0;
        });
    }

    /// <summary>
    /// Runs the Lua file at Util.LuaPath(name) and returns its results.
    /// </summary>
    public object[] DoFile(string name)
    {
        string path = Util.LuaPath(name);
        if (!File.Exists(path))
        {
            throw new LuaScriptException("cannot open " + name + " (" + path + ")");
        }
        return lua.DoBuffer(File.ReadAllBytes(path), "@" + name);
    }

    /// <summary>
    /// Runs a chunk of Lua source and returns its results.
    /// </summary>
    public object[] DoString(string chunk)
    {
        return lua.DoBuffer(Encoding.UTF8.GetBytes(chunk), "=chunk");
    }

    /// <summary>
    /// Calls the global Lua function Update, when there is one.
    /// </summary>
    public void Update()
    {
        lua.Call("Update", null);
    }

    /// <summary>
    /// Calls the global Lua function LateUpdate, when there is one.
    /// </summary>
    public void LateUpate()
    {
        lua.Call("LateUpdate", null);
    }

    /// <summary>
    /// Calls the global Lua function FixedUpdate, when there is one.
    /// </summary>
    public void FixedUpdate()
    {
        lua.Call("FixedUpdate", null);
    }

    /// <summary>
    /// Calls the function at a dotted name ("Module.Func") and returns its results; null when
    /// there is no function there. A Lua error throws LuaScriptException.
    /// </summary>
    public object[] CallLuaFunction(string name, params object[] args)
    {
        return lua.Call(name, args);
    }

    /// <summary>
    /// Like CallLuaFunction without arguments, but the function found is kept and called again
    /// on later calls of the same name.
    /// </summary>
    public object[] GetLuaCacheFunction(string name)
    {
        LuaFunction function;
        if (!cachedFunctions.TryGetValue(name, out function))
        {
            function = lua.GetFunction(name);
            if (function == null)
            {
                return null;
            }
            cachedFunctions[name] = function;
        }
        return function.Call();
    }

    /// <summary>
    /// Closes the Lua state.
    /// </summary>
    public void Destroy()
    {
        foreach (LuaFunction function in cachedFunctions.Values)
        {
            function.Dispose();
        }
        cachedFunctions.Clear();
        lua.Close();
    }
}
