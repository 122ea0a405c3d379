/// <summary>
/// Result codes the Joy SDK's Java side sends in its OnResult message ({"code":..,"msg":..}).
/// JoySDKCallback hands them on to JoySDKInterface.OnResult unchanged.
/// </summary>
public class JoyCode
{
    public const int CODE_INIT_SUCCESS = 1;                 //初始化成功
    public const int CODE_INIT_FAIL = 2;                    //初始化失败
    public const int CODE_LOGIN_SUCCESS = 3;                //登录成功
    public const int CODE_LOGIN_FAIL = 4;                   //登录失败
    public const int CODE_LOGOUT_SUCCESS = 5;               //注销成功
    public const int CODE_PAY_SUCCESS = 6;                  //支付成功
    public const int CODE_PAY_FAIL = 7;                     //支付失败
    public const int CODE_SUBMIT_EXTRA_DADA_SUCCESS = 8;    //提交扩展数据成功
}
