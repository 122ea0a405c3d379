/*
 * Provides a static logger that writes to the Unity console and, after Init has opened a file,
 * also to that file, flushing after each line. Log does nothing on mobile platforms, while Error
 * always reaches the console. Every entry starts with a timestamp.
 */
namespace Utils
{
	using System.IO;
	using System;

    public class Output
    {
        static bool isInit = false;
        /// <summary>
        /// This writer is shared by all calls and stays null until Init runs.
        /// </summary>
        static StreamWriter sWriter = null;

        /// <summary>
        /// 文件
        /// </summary>
        public static bool Init(string logPath)
        {
            // Any old log file is deleted, so each Init starts an empty file.
            if (File.Exists(logPath))
            {
                File.Delete(logPath);
            }

            sWriter = File.CreateText(logPath);
            isInit = true;

            return true;
        }

        public static bool IsInit()
        {
            // Before Init, every Log or Error call also produces this extra console error.
            if (!isInit)
            {
                UnityEngine.Debug.LogError("Output Not Init");
            }

            return isInit;
        }

        /// <summary>
        /// 控制台Log输出接口
        /// </summary>
        public static void Log(string content, params object[] objs)
        {
            if (UnityEngine.Application.isMobilePlatform)
            {
                return;
            }

            string writeStr = logFormat(content, objs);
            UnityEngine.Debug.Log(writeStr);

            if (!IsInit())
            {
                return;
            }

            sWriter.WriteLine(writeStr);
            sWriter.Flush();
        }

        public static void Error(string content, params object[] objs)
        {
            string writeStr = logFormat(content, objs);
            UnityEngine.Debug.LogError(writeStr);

            if (!IsInit())
            {
                return;
            }

            sWriter.WriteLine(writeStr);
            sWriter.Flush();
        }

        /// <summary>
        /// The extra arguments are joined with commas right after str, with no separator before the
        /// first one. For example, ("a:", 1, 2) gives the timestamp followed by "a:1,2".
        /// </summary>
        private static string logFormat(string str, params object[] objs)
        {
            string log = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + str;

            for (int i = 0; i < objs.Length; ++i)
            {
                log += objs[i];
                if (i < (objs.Length - 1))
                {
                    log += ",";
                }
            }

            return log;
        }
    }
}
