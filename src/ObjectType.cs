/// <summary>
/// ObjCache 缓存的对象类型
/// </summary>
public enum ObjectType
{
    GameObject,
    AudioClip,
}

/// <summary>
/// Short: 同时只显示一个; Long: 可以重叠播放
/// </summary>
public enum SoundPlayMode
{
    Short,
    Long,
}
