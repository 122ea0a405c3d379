using System;

/// <summary>
/// Publishes every Lua binding of the project to a Lua state; LuaScriptMgr.Start calls Bind.
/// </summary>
public static class LuaBinder
{
    public static void Bind(IntPtr L)
    {
        LuaRegWrap.Register(L);
        GameDefineWrap.Register(L);
        GameMgrWrap.Register(L);
        LuaColliderWrap.Register(L);
        LuaComponentWrap.Register(L);
        Net_MsgPackWrap.Register(L);
        AudioHelperWrap.Register(L);
    }
}
