/// <summary>
/// 路径工具
/// </summary>
public class Util
{
    /// <summary>
    /// Lua 脚本的完整路径: 运行目录下的 Lua/ 文件夹 (LuaReg.GetFileModTv 读取、PackRes 拷贝的同一目录)。
    /// </summary>
    public static string LuaPath(string name)
    {
        return LuaHelp.AppRunPath() + "Lua/" + name;
    }
}
