/// <summary>
/// Carrier for Pay. price is whole yuan as an int, so 100 means 100 yuan and fractions cannot be
/// expressed. orderID and extension are filled by reqOrder.
/// </summary>
public class JoyPayParams
{
    public JoyPayParams()
    { }
    /// <summary>
    /// 道具id
    /// </summary>
    public string productId { get; set; }
    /// <summary>
    /// 道具名称
    /// </summary>
    public string productName { get; set; }
    /// <summary>
    /// 道具介绍
    /// </summary>
    public string productDesc { get; set; }
    /// <summary>
    /// 购买的价格，单位元，不可为0，否则支付失败
    /// </summary>
    public int price { get; set; }
    /// <summary>
    /// 购买数量
    /// </summary>
    public int buyNum { get; set; }
    /// <summary>
    /// 购买商品获得的虚拟游戏币数量，华为渠道要求有此字段，其他渠道可酌情使用
    /// </summary>
    public int coinNum { get; set; }
    /// <summary>
    /// 当前游戏的服务器id
    /// </summary>
    public string serverId { get; set; }
    /// <summary>
    /// 当前游戏的服务器名称
    /// </summary>
    public string serverName { get; set; }
    /// <summary>
    /// 当前用户的角色id
    /// </summary>
    public string roleId { get; set; }
    /// <summary>
    /// 当前用户的角色名称
    /// </summary>
    public string roleName { get; set; }
    /// <summary>
    /// 角色等级
    /// </summary>
    public int roleLevel { get; set; }
    /// <summary>
    /// 当前vip等级，如火牛渠道要求传入
    /// </summary>
    public string vip { get; set; }
    /// <summary>
    /// 订单id
    /// </summary>
    public string orderID { get; set; }
    /// <summary>
    /// 额外信息
    /// </summary>
    public string extension { get; set; }
}

/// <summary>
/// dataType takes one of the TYPE_ constants, 1 to 5. roleID and serverID must be numeric, and
/// serverID non-zero. roleLevel is text here, while JoyPayParams.roleLevel is an int.
/// </summary>
public class JoyExtraGameData
{
    /////扩展数据类型，选择服务器
    public const  int TYPE_SELECT_SERVER = 1;
    /////扩展数据类型，创建角色
    public const int TYPE_CREATE_ROLE = 2;
    /////扩展数据类型，进入游戏
    public const int TYPE_ENTER_GAME = 3;
    /////扩展数据类型，等级提升
    public const int TYPE_LEVEL_UP = 4;
    /////扩展数据类型，退出游戏
    public const int TYPE_EXIT_GAME = 5;

    public JoyExtraGameData()
    { }
    /// <summary>
    /// 数据类型 创建角色，进入游戏，等级提升，退出游戏
    /// </summary>
    public int dataType { get; set; }
    /// <summary>
    /// 当前登录的玩家角色ID，必须为数字
    /// </summary>
    public string roleID { get; set; }
    /// <summary>
    /// 当前登录的玩家角色名
    /// </summary>
    public string roleName { get; set; }
    /// <summary>
    /// 当前登录的玩家角色名等级 可以设置级别 之类的
    /// </summary>
    public string roleLevel { get; set; }
    /// <summary>
    /// 当前登录的游戏区服ID，必须为数字，且不能为0
    /// </summary>
    public int serverID { get; set; }
    /// <summary>
    /// 当前登录的游戏区服名称
    /// </summary>
    public string serverName { get; set; }
    /// <summary>
    /// 用户游戏币余额，整数，如果没有或者未知，设置为0
    /// </summary>
    public int moneyNum { get; set; }
};

/// <summary>
/// JoySdk reads only isSuc, isSwitchAccount, userID and token. When isSuc is false, none of the
/// rest is read.
/// </summary>
public class JoyLoginResult
{
    public JoyLoginResult()
    { }
    /// <summary>
    /// False means the login failed. JoySdk stops there and shows an error.
    /// </summary>
    public bool isSuc { get; set; }
    /// <summary>
    /// True when the result comes from an account switch rather than a fresh login. It only changes
    /// the message.
    /// </summary>
    public bool isSwitchAccount { get; set; }
    /// <summary>
    /// SDK的用户ID，用于登录游戏服务器登入验证等
    /// </summary>
    public string userID { get; set; }
    /// <summary>
    /// 渠道的用户ID
    /// </summary>
    public string sdkUserID { get; set; }
    /// <summary>
    /// SDK登录的用户名，可能为空
    /// </summary>
    public string username { get; set; }
    /// <summary>
    /// 渠道的登录用户名，可能为空
    /// </summary>
    public string sdkUsername { get; set; }
    /// <summary>
    /// SDK登录返回的token
    /// </summary>
    public string token { get; set; }
}
