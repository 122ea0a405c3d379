-- gamemgr.lua: the Lua side's entry (LuaMgr.Init runs it). It holds the tables and functions
-- that the C# side calls; each prints what it receives.

gamemgr = {}

-- NetSocket: every received message
function gamemgr.lua_msg_recv(msgid, msg)
    print("gamemgr.lua_msg_recv", msgid, msg)
end

-- NetSocket: the connection dropped
function gamemgr.OnDisConnect(kind, code)
    print("gamemgr.OnDisConnect", kind, code)
end

CommonCtl = {}

function CommonCtl.ShowErrorTxt(kind, text)
    print("CommonCtl.ShowErrorTxt", kind, text)
end

SceneMgr = {}

-- LuaReg.ResetGame
function SceneMgr.SwitchScene(kind, name)
    print("SceneMgr.SwitchScene", kind, name)
end

-- LoadingSceneMgr
LoadingScene = {}

function LoadingScene.Start()
    print("LoadingScene.Start")
end

function LoadingScene.Update()
end

-- MainSceneMgr
MainSceneMgr = {}

function MainSceneMgr.Awake()
    print("MainSceneMgr.Awake", MainSceneMgr.gameObj)
end

function MainSceneMgr.Start()
    print("MainSceneMgr.Start")
end

function MainSceneMgr.Update()
end

function MainSceneMgr.OnDestroy()
    print("MainSceneMgr.OnDestroy")
end

-- BattleSceneMgr
BattleSceneMgr = {}

function BattleSceneMgr.Awake()
    print("BattleSceneMgr.Awake", BattleSceneMgr.gameObj)
end

function BattleSceneMgr.Start()
    print("BattleSceneMgr.Start")
end

function BattleSceneMgr.Update()
end

function BattleSceneMgr.OnDestroy()
    print("BattleSceneMgr.OnDestroy")
end

print("gamemgr.lua loaded")
