/*
 * Static helpers for platform file paths, calls into Lua by module and function name, MD5 hex
 * digests, and conversion between DateTime and Unix seconds. Lua calls go through LuaMgr's single
 * LuaScriptMgr and return null when it does not exist yet.
 */
using UnityEngine;
using LuaInterface;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;

public class LuaHelp
{
    /// <summary>
    /// Mobile uses persistentDataPath plus the lowercase app name. The Windows player uses
    /// streamingAssets, and the editor uses a fixed c: folder when DebugHotFix is set, otherwise
    /// dataPath. Any other platform logs an error and gets an empty string.
    /// </summary>
    public static string AppRunPath()
    {
        string pathHead = GameDefine.AppName.ToLower();
        if (Application.isMobilePlatform)
        {
            return Application.persistentDataPath + "/" + pathHead + "/";
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return Application.streamingAssetsPath + "/";
        }
        else if (Application.isEditor)
        {
            if (GameDefine.DebugHotFix)
            {
                return "c:/" + pathHead + "/";
            }
            else
            {
                return Application.dataPath + "/";
            }
        }
        Utils.Output.Error(" AppRunPath Error !");
        return string.Empty;
    }
    public static string AppResPath()
    {
        string url = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:   
                {
                                            url = "jar:file://" + Application.dataPath + "!/assets/";
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                {
                    url = Application.dataPath + "/Raw/";
                }
                break;
            default:
                url = Application.dataPath + "/StreamingAssets/";
                break;
        }
        return url;
    }

    public static string AppLogPath()
    {
        string path = string.Empty;
        if (Application.isMobilePlatform)
        {
            path = Application.persistentDataPath + "/dragonball.log";
        }
        else
        {
            path = Application.dataPath + "/dragonball.log";
        }
        return path;
    }

    public static object[] CallMethod(string module, string func, params object[] args)
    {
        string funcName = module + "." + func;
        // For example, "Bag(Clone)" and "Open" become "Bag.Open"; every "(Clone)" in the name is
        // removed.
        funcName = funcName.Replace("(Clone)", string.Empty);
        return CallGlobalFunc(funcName, args);
    }

    public static object[] CallCacheMethod(string module, string func)
    {
        string funcName = module + "." + func;
        funcName = funcName.Replace("(Clone)", string.Empty);
        return CallGlobalCacheFunc(funcName);
    }

    public static object[] CallGlobalFunc(string funcName, params object[] args)
    {
        LuaScriptMgr sMgr = LuaMgr.Instance.GetLua();

        if (sMgr != null)
        {
            return sMgr.CallLuaFunction(funcName, args);
        }
        return null;
    }
    public static object[] CallGlobalCacheFunc(string funcName)
    {
        LuaScriptMgr sMgr = LuaMgr.Instance.GetLua();
        if (sMgr != null)
        {
            return sMgr.GetLuaCacheFunction(funcName);
        }
        return null;
    }

    //<计算字符串的MD5值
    public static string md5(string source)
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] data = Encoding.UTF8.GetBytes(source);
        byte[] md5Data = md5.ComputeHash(data, 0, data.Length);
        md5.Clear();
        string destString = string.Empty;
        for (int i = 0; i < md5Data.Length; i++)
        {
            // PadLeft(2) keeps leading zeros, so byte 0x0A becomes "0a". The 16 MD5 bytes always
            // give 32 characters, so the final PadLeft changes nothing.
            destString += System.Convert.ToString(md5Data[i], 16).PadLeft(2, '0');
        }
        destString = destString.PadLeft(32, '0');
        return destString;
    }
    public static string md5file(string file)
    {
        try
        {
            FileStream fs = new FileStream(file, FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // "x2" gives the same lowercase two-digit format as md5, so string and file
                // digests can be compared directly.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // Any open, read or hash failure is rethrown as a plain Exception whose message starts
            // with "md5file() fail".
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

    public static int DateTime2Int(DateTime time)
    {
        // An Unspecified DateTime is treated as UTC here, so startTime is the epoch on the local
        // clock and a local time gives Unix seconds. In UTC+8, local 1970-01-01 08:01 gives 60;
        // the int cast truncates fractional seconds.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (int)(time - startTime).TotalSeconds;
    }

    public static DateTime Int2DateTime(int d)//通过解析unix时间戳来获得可识别的时间
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // This is the inverse: in UTC+8, 60 gives local 1970-01-01 08:01.
        return dtStart.AddSeconds(d);
    }
}
