// Stand-in for the outside library nav.logging: the service's log files. One file a day,
// <LogBasePath>/<app>_yyyyMMdd.log, written at once; files older than the days to keep are deleted
// when logging is switched on.
using System;
using System.IO;

namespace nav.logging
{
    /// <summary>
    /// In the order of the settings' LOGLEVEL (0 none, 1 Fatal ... 6 Debug): a message is written
    /// when its level is not above the level set.
    /// </summary>
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warn = 3, Info = 4, Verbose = 5, Debug = 6 }

    public static class Logger
    {
        private static readonly object _lock = new object();
        internal static string AppName = "log";

        public static bool EnableLogSystem { get; set; }
        public static bool ThreadsActive { get; set; }
        public static string LogBasePath { get; set; }
        public static LogLevel LogLevel { get; set; }

        public static void Write(LogLevel level, string message, Exception exception = null)
        {
            if (!EnableLogSystem || level == LogLevel.None || level > LogLevel || string.IsNullOrWhiteSpace(LogBasePath)) return;
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + (exception != null ? Environment.NewLine + exception : "") + Environment.NewLine;
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(LogBasePath);
                    File.AppendAllText(Path.Combine(LogBasePath, AppName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), line);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }

    public static class LogManager
    {
        public static LogLevel IntToLogLevel(int level)
        {
            return (LogLevel)Math.Max(0, Math.Min(6, level));
        }

        public static void EnableLogSystem(string name, string path, LogLevel level)
        {
            EnableLogSystem(name, "", path, level, 0);
        }

        public static void EnableLogSystem(string name, string appName, string path, LogLevel level, int maxLogDays)
        {
            if (!string.IsNullOrWhiteSpace(appName)) Logger.AppName = appName;
            Logger.LogBasePath = path;
            Logger.LogLevel = level;
            Logger.EnableLogSystem = true;
            if (maxLogDays > 0 && Directory.Exists(path))
            {
                foreach (var file in Directory.GetFiles(path, Logger.AppName + "_*.log"))
                {
                    try { if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-maxLogDays)) File.Delete(file); }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>
        /// Every line is written when it is logged, so nothing is left to flush.
        /// </summary>
        public static void ShutDownLogSystem()
        {
        }
    }
}
