/// <summary>
/// Result codes the Joy SDK's Java side sends in its OnResult message ({"code":..,"msg":..}).
/// JoySDKCallback hands them on to JoySDKInterface.OnResult unchanged.
/// </summary>
public class JoyCode
{
    public const int CODE_SUBMIT_EXTRA_DADA_SUCCESS = 8;    //提交扩展数据成功
}
