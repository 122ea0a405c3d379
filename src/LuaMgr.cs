/*
 * A lazily created singleton owns the single LuaScriptMgr. Init creates and starts it, then runs
 * Game/gamemgr.lua. The update methods forward per-frame ticks and do nothing before Init. GetLua
 * returns null until Init, and LuaHelp checks for that.
 */
using UnityEngine;
using Utils;

public class LuaMgr
{
    private static LuaMgr instance = null;

    private LuaScriptMgr luaIns;

    private LuaMgr()
    {
    }

    public static LuaMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LuaMgr();
            }
            return instance;
        }
    }

    public void Init()
    {
        luaIns = new LuaScriptMgr();
        luaIns.Start();
        luaIns.DoFile("Game/gamemgr.lua");
    }

    public void Destroy()
    {
        luaIns.Destroy();
    }

    public void DoUpdate()
    {
        if (luaIns != null)
        {
            luaIns.Update();
        }
    }

    public void DoFixUpdate()
    {
        if (luaIns != null)
        {
            luaIns.FixedUpdate();
        }
    }

    public void DoLateUpdate()
    {
        if (luaIns != null)
        {
            luaIns.LateUpate();
        }
    }

    public LuaScriptMgr GetLua()
    {
        return luaIns;
    }
}
