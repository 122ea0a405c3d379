/// <summary>
/// 传给 Lua SceneMgr.SwitchScene 的切换方式
/// </summary>
public enum SceneEnum
{
    LOAD_SCENE,
}
