/// <summary>
/// 场景动作: ActionTween 每帧调用 PlayAction, Stop 为真时调用 DestroyAction。
/// </summary>
public interface ISceneAction
{
    void PlayAction();
    void DestroyAction();
    bool Stop { get; set; }
}

/// <summary>
/// 单个动作结束时的回调
/// </summary>
public delegate void ActionHandler();

/// <summary>
/// 一组并行动作全部结束时的回调
/// </summary>
public delegate void AnimationHandler();
