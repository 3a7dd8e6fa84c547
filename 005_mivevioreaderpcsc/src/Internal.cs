namespace mivevio.reader.pcsc
{
    using System;

    /// <summary>
    /// The service's log: lines go to the console while SConfigurator.DisplayMessagesToConsole is
    /// set (console mode, -consolelog 1), with the time in front when withTime is set.
    /// </summary>
    internal static class Internal
    {
        internal static void LogDebugMessage(string message, bool withTime = true) { Write("DEBUG", message, null, withTime); }
        internal static void LogInfoMessage(string message, bool withTime = true) { Write("INFO", message, null, withTime); }
        internal static void LogWarnMessage(string message, bool withTime = true) { Write("WARN", message, null, withTime); }
        internal static void LogErrorMessage(string message, Exception ex = null, bool withTime = true) { Write("ERROR", message, ex, withTime); }
        internal static void LogFatalMessage(string message, Exception ex = null, bool withTime = true) { Write("FATAL", message, ex, withTime); }

        private static void Write(string level, string message, Exception ex, bool withTime)
        {
            if (!mivevio.reader.api.App.DataManager.SConfigurator.DisplayMessagesToConsole)
                return;
            string line = (withTime ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " : "") + "[" + level + "] " + message;
            if (ex != null)
                line += Environment.NewLine + ex;
            Console.WriteLine(line);
        }
    }
}
