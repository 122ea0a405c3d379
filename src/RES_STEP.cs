/// <summary>
/// 资源更新的步骤, 按更新顺序排列 (PackRes.loadStep)
/// </summary>
public enum RES_STEP
{
    RES_STEP_NONE = 0,
    RES_STEP_UNZIP,
    RES_STEP_CHECKUPDATE,
    RES_STEP_ASSETBUNDLE,
    RES_STEP_LOADLUA,
    RES_STEP_COMPLETE,
}

/// <summary>
/// 资源检查更新结束后的回调
/// </summary>
public delegate void OnPackageResHandle();
