namespace Net
{
    /// <summary>
    /// 消息处理函数, 参数为收到的消息
    /// </summary>
    public delegate void MsgHandlerDelegate(MsgPack msg);
}
