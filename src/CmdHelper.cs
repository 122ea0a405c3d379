/*
 * Copies "-Name value" pairs from the process command line into public static, writable GameDefine
 * fields, found by reflection.
 */
using System;
using System.Reflection;

/// <summary>
/// 命令行参数: "-Name value" 设置 GameDefine 中同名的 public static 字段 (string、int、bool 或枚举)。
/// 例如: -LoginIP 127.0.0.1 -LoginPort 9010 -DebugHotFix false
/// </summary>
public class CmdHelper
{
    public static void Init()
    {
        Apply(Environment.GetCommandLineArgs());
    }

    public static void Apply(string[] args)
    {
        // The bound i + 1 < args.Length means a flag in last place, which has no value after it,
        // is ignored.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (!args[i].StartsWith("-"))
            {
                continue;
            }
            FieldInfo field = typeof(GameDefine).GetField(args[i].Substring(1), BindingFlags.Public | BindingFlags.Static);
            // For an unknown name, a const or a readonly field, only the flag is skipped, so the
            // token after it is checked as a name in turn.
            if (field == null || field.IsLiteral || field.IsInitOnly)
            {
                continue;
            }
            string value = args[i + 1];
            Type type = field.FieldType;
            if (type.IsEnum)
            {
                // Enum names match without regard to case; a value that cannot be parsed or
                // converted throws.
                field.SetValue(null, Enum.Parse(type, value, true));
            }
            else
            {
                field.SetValue(null, Convert.ChangeType(value, type));
            }
            Utils.Output.Log("CmdHelper " + field.Name + "=" + value);
            // Skips the value, so "-LoginPort 9010" uses two tokens.
            i++;
        }
    }
}
