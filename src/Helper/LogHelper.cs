/*
 * Info and Error each pass a level tag to Write, which holds one shared lock while it builds the
 * logs path from the program's base directory and appends a timestamped line to the file named
 * after today's date.
 */
using System;
using System.IO;

namespace HandyTool.Helper
{
    /// <summary>
    /// 按天写入 logs 目录下的日志文件；扫描任务也会调用，所以加锁
    /// </summary>
    public static class LogHelper
    {
        private static readonly object Locker = new object();

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            lock (Locker)
            {
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                Directory.CreateDirectory(dir);
                // One DateTime.Now feeds both the file name and the line's timestamp, so the two
                // always agree.
                var now = DateTime.Now;
                var file = Path.Combine(dir, now.ToString("yyyy-MM-dd") + ".log");
                File.AppendAllText(file, $"{now:yyyy-MM-dd HH:mm:ss} [{level}] {message}{Environment.NewLine}");
            }
        }
    }
}
