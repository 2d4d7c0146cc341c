/*
 * Appends each message as one line, prefixed with a millisecond timestamp, to a log file in the
 * application's base directory.
 */
using System;
using System.IO;

namespace alleto
{
    public class Log
    {
        /// <summary>
        /// 追加一行带时间的日志到程序目录下的日志文件
        /// </summary>
        public static void WriteLog(string msg)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelnovoSDK.log");
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + msg + Environment.NewLine);
        }
    }
}
